// Stand-in for the platform's sign-in: the signed-in user is the one whose id the request cookie UserID holds.
using System.Collections.Generic;
using System.Web;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Runtime.Common.Context
{
    public class DataContextDictionary : Dictionary<string, object>
    {
        public object GetValue(string key)
        {
            return this[key];
        }
    }

    public class SessionContext : DataContextDictionary
    {
        public string UserName { get; set; }
        public long UserID { get; set; }
    }

    public static class DataContextManager
    {
        /// <summary>the signed-in user's context; null when nobody is signed in</summary>
        public static SessionContext SessionContext
        {
            get
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies["UserID"];
                long userId;
                if (cookie == null || !long.TryParse(cookie.Value, out userId))
                    return null;
                User user = ServiceFactory.GetService<IUserService>().GetUserImage(userId);
                if (user == null)
                    return null;
                SessionContext context = new SessionContext { UserName = user.UserName, UserID = user.UserId };
                context["OrgContext"] = new DataContextDictionary { { "DeptName", user.DeptName } };
                return context;
            }
        }
    }
}
