/*
 * Streams a user's photo as JPEG. ProcessRequest reads the userid query value and loads the stored
 * image bytes through the user service in getUserPhoto. If no bytes come back, the default image
 * file is sent instead. A missing or empty userid produces a response with no body.
 */
using System;
using System.Web;
using VALRELIO.Org.Services;
using VALRELIO.Org.Entities;
using VALRELIO.Services.Common;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Portal.Web.Widgets.CurrentUserWidget
{
    /// <summary>
    /// UserPhoto 的摘要说明
    /// </summary>
    public class UserPhoto : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {

            context.Response.ContentType = "image/jpeg";

            object userId = context.Request.QueryString["userid"]; 

            if (userId != null && userId.ToString() != "")
            {
                // A non-numeric userid makes Convert.ToInt64 throw here, outside the logging try
                // block below.
                byte[] b = this.getUserPhoto(Convert.ToInt64(userId));
                if (b != null)
                {
                    context.Response.BinaryWrite(b);
                    context.Response.Flush();
                    // Returning here stops the default image from being appended after the stored
                    // photo.
                    return;
                }

                try
                {
                    // Errors while locating or writing the default file are logged rather than
                    // reported to the client.
                    string defaultPhoto = context.Server.MapPath("/Common/images/org/user_default.jpg");

                    if (defaultPhoto != "")
                    {
                        context.Response.WriteFile(defaultPhoto);
                        context.Response.Flush();
                    }
                }
                catch (Exception ex)
                {
                    IGTPLog logger = VALRELIOLogManager.GetLogger<IGTPLog>();
                    logger.WriteExceptionLog(ex);
                }
            }
        }

        /// <summary>
        /// Returns null when the service finds no user; otherwise it returns whatever UserImage
        /// holds.
        /// </summary>
        public byte[] getUserPhoto(long userId)
        {
          
            IUserService iuser = ServiceFactory.GetService<IUserService>();
            VALRELIO.Org.Entities.User user = iuser.GetUserImage(userId);

            if (user == null)
            {
                return null;
            }
            else
            {
                return user.UserImage;
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
