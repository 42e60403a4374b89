/*
 * Serves a script download for one frame. It reads the ID query parameter and loads the frame
 * through FrameUIController to get its name. It asks the page service for the menu-generation
 * script and writes that text back as an attachment named after the frame. A missing or empty ID
 * ends the request with an empty response.
 */
using VALRELIO.Portal.Biz.WebUI.Manage.FrameManage;
using VALRELIO.Portal.Service;
using System;
using System.Text;
using System.Web;

namespace VALRELIO.Portal.Web.Test
{
    /// <summary>
    /// MakeMenuScript 的摘要说明
    /// </summary>
    public class MakeMenuScript : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string id = context.Request.QueryString["ID"];
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            // long.Parse throws on a non-numeric ID; only a missing or empty one is turned away
            // quietly above.
            long frameID = long.Parse(id);
            FrameUIController frameCtr = new FrameUIController();
            var frameDTO= frameCtr.Load(frameID);
            var pageService = PortalServiceFactory.GetService<IPageService>();
            var routineScript = pageService.GetMakeMenuScript(frameID,false);
            this.ResponseFile(context.Response, routineScript, frameDTO.Name + "_菜单生成脚本.gsql");
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        private void ResponseFile(HttpResponse response, String responseContent, string fileName)
        {
            // The name is URL-encoded from its UTF-8 bytes so a non-ASCII frame name can travel in
            // the Content-Disposition header.
            fileName = HttpUtility.UrlEncode(Encoding.UTF8.GetBytes(fileName));
            char[] chars = responseContent.ToCharArray();

            HttpContext.Current.Response.Clear();
            response.Buffer = true;
            response.Charset = "utf-8";

            response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
            response.ContentEncoding = System.Text.Encoding.Default;

            response.Write(chars, 0, chars.Length);
            response.Flush();
            response.End();
        }
    }
}
