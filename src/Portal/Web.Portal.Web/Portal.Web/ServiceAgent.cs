/*
 * Thin static wrappers that resolve IPageService from PortalServiceFactory on each call and
 * forward a server URL and a code. They return the service's string, or an empty string when the
 * factory yields no service.
 */
namespace VALRELIO.Portal.Web
{
    /// <summary>
    /// WebService代理
    /// </summary>
    public class WSProxy
    {
        public static string GetPagesByfullCode(string ServerUrl, string fullCode)
        {
            string strResult = string.Empty;
            VALRELIO.Portal.Service.IPageService ps = VALRELIO.Portal.Service.PortalServiceFactory.GetService<VALRELIO.Portal.Service.IPageService>();
            if (ps != null)
            {
                // The full-code lookup returns pages; GetPageByCode below takes a module code
                // instead.
                strResult = ps.GetPagesByFullcode(ServerUrl, fullCode);
            }
            return strResult;
        }

        

        public static string GetPageByCode(string ServerUrl, string moduleCode)
        {
            string strResult = string.Empty;
            VALRELIO.Portal.Service.IPageService ps = VALRELIO.Portal.Service.PortalServiceFactory.GetService<VALRELIO.Portal.Service.IPageService>();
            if (ps != null)
            {
                strResult = ps.GetPageByCode(ServerUrl, moduleCode);
            }
            return strResult;
        }
    }
}
