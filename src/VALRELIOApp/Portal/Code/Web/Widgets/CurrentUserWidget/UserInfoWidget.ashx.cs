/*
 * Serves the current-user widget. ProcessRequest calls GetUserInfo, which reads the login name,
 * user id and OrgContext entry from the session context. The single result is wrapped in a
 * WidgetDisplayInfo with the widget's stylesheet and written out as JSON. Missing session data
 * falls back to placeholder names and a default photo path.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Portal.Biz.Service;
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.DTO;
using VALRELIO.Services.Common.Services;
using VALRELIO.Services.Common;
using VALRELIO.Org.Services;
using VALRELIO.Org.Entities;
using Ext.Net;
using VALRELIO.Runtime.Biz;
using VALRELIO.Portal.Services;
using VALRELIO.Portal.Entities;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Portal.Web.Widgets.CurrentUserWidget
{
    /// <summary>
    /// UserInfoWidget 的摘要说明
    /// </summary>
    public class UserInfoWidget : IHttpHandler
    {
        public Userinfo GetUserInfo()
        {
            Userinfo tmpUserInfo = new Userinfo();

            // With no session context at all, the widget shows placeholder text and the default
            // image.
            if (DataContextManager.SessionContext == null)
            {

                tmpUserInfo.UserName = "未知";
                tmpUserInfo.DeptName = "未知";
                tmpUserInfo.UserPhoto = "/Common/images/org/user_default.jpg";

            }
            else
            {

                //登陆名
                if (DataContextManager.SessionContext.UserName != null)
                {

                    // A logged-in user's photo is served by the UserPhoto handler, with the
                    // session's UserID in the query string, for example userid=42.
                    tmpUserInfo.UserName = DataContextManager.SessionContext.UserName;

                    //设置头像地址
                    tmpUserInfo.UserPhoto = "/Portal/widgets/currentUserWidget/UserPhoto.ashx?userid=" + DataContextManager.SessionContext.UserID;

                }
                else
                {
                    tmpUserInfo.UserName = "";

                    tmpUserInfo.UserPhoto = "/Common/images/org/user_default.jpg";
                }

                if (DataContextManager.SessionContext["OrgContext"] != null)
                {

                    // OrgContext is cast to a DataContextDictionary, and its DeptName value is
                    // shown through ToString.
                    DataContextDictionary orgContext = DataContextManager.SessionContext["OrgContext"] as DataContextDictionary;
                    tmpUserInfo.DeptName = orgContext.GetValue("DeptName").ToString();
                }
                else
                {
                    tmpUserInfo.DeptName = "";
                }

            }

            // LoginTime is the server's current time when the request is handled, formatted with
            // the server culture; it is not a recorded sign-in time.
            tmpUserInfo.LoginTime = DateTime.Now.ToString();

            return tmpUserInfo;
        }

        public void ProcessRequest(HttpContext context)
        {
            Userinfo userinfo = this.GetUserInfo();

            // The single Userinfo goes into a one-element list. cssFiles is added to directly, so
            // WidgetDisplayInfo must create that list itself.
            WidgetDisplayInfo<Userinfo> data = new WidgetDisplayInfo<Userinfo>();
            data.data = new List<Userinfo>();
            data.data.Add(userinfo);

            data.cssFiles.Add("/portal/Widgets/CurrentUserWidget/css/UserInfoWidget.css");

            // The JSON payload is sent with a text/plain content type.
            context.Response.ContentType = "text/plain";
            context.Response.Write(JSON.Serialize(data));
        }


        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }

        /// <summary>
        /// These properties are serialized into the widget's data array.
        /// </summary>
        public class Userinfo
        {
            public string UserName
            {
                set;
                get;
            }

            public string LoginTime
            {
                set;
                get;
            }

            public string DeptName
            {
                set;
                get;
            }

            public string UserPhoto
            {
                set;
                get;
            }

        }
    }
}
