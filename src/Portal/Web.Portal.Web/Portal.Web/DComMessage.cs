/*
 * Answers a request for remote page information. It reads serviceurl, code and svrtype from the
 * request and stops with a failure reply at the first one that is missing. Otherwise it asks
 * WSProxy for a page by code (svrtype 0) or for pages by full code (svrtype 1). Every reply is one
 * single-quoted JSON-like object written by WriteOutputInfo, and exceptions from the lookup or
 * from parsing svrtype become a failure reply that carries the exception message.
 */
using System;
using System.Web;

namespace VALRELIO.Portal.Web
{
    /// <summary>
    /// 获取远程服务中页面信息
    /// </summary>
    public class RequestModules : IHttpHandler {        
        
        /// <summary>
        /// Escapes backslash first, then single quote, carriage return and newline, so info can sit
        /// inside the single-quoted info value; isSucess is inserted as given.
        /// </summary>
        private void WriteOutputInfo(HttpContext context, string isSucess, string info)
        {
            string strJson = "{'success':'" + isSucess + "','info':'" + info.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "'}";
            context.Response.Write(strJson);
        }

        public void ProcessRequest(HttpContext context)
        {
            //接收url参数
            object serviceUrl = context.Request["serviceurl"];
            if (serviceUrl == null)
            {
                WriteOutputInfo(context, "false", "服务地址错误不正确!");
                return; 
            }

            object strbiz = context.Request["code"];
            if (strbiz == null)
            {
                WriteOutputInfo(context, "false", "传入Code参数不正确!");
                return;
            }
            object svrtype = context.Request["svrtype"];
            if (svrtype == null)
            {
                WriteOutputInfo(context, "false", "服务类型参数不正确!");
                return;
            }  

            string strResult = string.Empty;
            try
            {
                // A svrtype other than 0 or 1 skips both calls and still replies success with an
                // empty info; a non-numeric value makes Convert.ToInt32 throw into the catch
                // below.
                if (Convert.ToInt32(svrtype) == 0)
                    strResult = WSProxy.GetPageByCode(serviceUrl.ToString(), strbiz.ToString());
                else if (Convert.ToInt32(svrtype) == 1)
                    strResult = WSProxy.GetPagesByfullCode(serviceUrl.ToString(), strbiz.ToString());
                //输出
                WriteOutputInfo(context, "true", strResult);
            }
            catch (Exception ex)
            {

                WriteOutputInfo(context, "false", "获取远程服务信息失败：" + ex.Message);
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
