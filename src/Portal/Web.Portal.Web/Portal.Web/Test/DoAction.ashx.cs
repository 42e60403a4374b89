/*
 * Test handler that publishes, unpublishes, disables or enables a portal page on a given server.
 * ProcessRequest deserialises the data parameter into PInfo and copies it into a PageInfo whose
 * name and description are stored for the current culture. It then dispatches on operateType to
 * IPageService. Replies are single-quoted JSON-like objects, and any exception is written to the
 * log and answered with a fixed failure message.
 */
using System;
using System.Web;
using VALRELIO.Portal.Service;
using VALRELIO.Portal;
using VALRELIO.Runtime.Metadata.Model;
using System.Collections.Generic;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Portal.Web.Test
{
    /// <summary>
    /// DoAction 的摘要说明
    /// </summary>
    public class DoAction : IHttpHandler
    {
        private void WriteOutputInfo(HttpContext context, string isSucess, string info)
        {
            // info is inserted as is; every message passed here is a fixed string.
            string strJson = "{'success':'" + isSucess + "','info':'" + info + "'}";
            context.Response.Write(strJson);
        }

        /// <summary>
        /// Shape of the posted data JSON, so property names must match its keys; serverUrl picks
        /// the target server and is not copied into PageInfo.
        /// </summary>
        public class PInfo
        {
            public string serverUrl { set; get; }
            public string BizFullCode { set; get; }
            public string PageCode { set; get; }
            public string PageDescription { set; get; }
            public string PageName { set; get; }
            public string Url { set; get; }
        }

        public void ProcessRequest(HttpContext context)
        {
         
            try
            {
                // Deserialisation runs before operateType is checked, so malformed data ends in
                // the catch even when operateType is missing.
                object dataObj = Ext.Net.JSON.Deserialize(context.Request["data"], typeof(PInfo));
                object operateType = context.Request["operateType"];
                if (operateType == null)
                {
                    WriteOutputInfo(context, "false", "操作类型不正确");
                    return;
                }
                // When data deserialises to null, nothing is done and no reply is written.
                if (dataObj != null)
                {
                    IPageService pageService = PortalServiceFactory.GetService<IPageService>();
                    PInfo pinfo = dataObj as PInfo;
                    List<PageInfo> pageInfoItem = new List<PageInfo>();
                    PageInfo pagInfo=new PageInfo();
                    pagInfo.BizFullCode = pinfo.BizFullCode;
                    pagInfo.PageCode = pinfo.PageCode;
                    MultilingualField pageName = new MultilingualField();
                    // Name and description are set only for the current culture of the request
                    // thread.
                    pageName.SetValue(System.Globalization.CultureInfo.CurrentCulture, pinfo.PageName);
                    pagInfo.PageName = pageName;
                    pagInfo.Url = pinfo.Url;
                    MultilingualField pageDescription = new MultilingualField();
                    pageDescription.SetValue(System.Globalization.CultureInfo.CurrentCulture, pinfo.PageDescription);
                    pagInfo.PageDescription = pageDescription;
                    pageInfoItem.Add(pagInfo);
                    // A non-numeric operateType throws into the catch; numbers other than 0 to 3
                    // match no case, and no reply is written.
                    int type = Convert.ToInt32(operateType);
                    switch (type)
                    {
                        case 0:
                            //取消发布
                            if (pagInfo.PageCode == "")
                            {
                                WriteOutputInfo(context, "false", "页面编码不正确！");
                                return;
                            }
                            pageService.UnRegisterPage(pinfo.serverUrl, new string[] { pagInfo.PageCode });
                            WriteOutputInfo(context, "true", "取消页面发布成功！");
                            break;
                        case 1:
                            //注册
                            pageService.RegisterPage(pinfo.serverUrl, pageInfoItem, true);
                            WriteOutputInfo(context, "true", "发布页面成功！");
                            break;
                        case 2:
                            //停用
                            if (pagInfo.PageCode == "")
                            {
                                WriteOutputInfo(context, "false", "页面编码不正确！");
                                return;
                            }
                            pageService.ChangePagestatus(pinfo.serverUrl, new string[] { pagInfo.PageCode }, EnumPagestus.Disabled);
                            WriteOutputInfo(context, "true", "页面已停用！");
                            break;
                        case 3:
                            //启用
                            if (pagInfo.PageCode == "")
                            {
                                WriteOutputInfo(context, "false", "页面编码不正确！");
                                return;
                            }
                            pageService.ChangePagestatus(pinfo.serverUrl, new string[] { pagInfo.PageCode }, EnumPagestus.Enabled);
                            WriteOutputInfo(context, "true", "页面已启用！");
                            break;

                    }

                }

            }
            catch (Exception ex)
            {
                // Exception details go only to the log; the client sees the fixed message below.
                IGTPLog logger = VALRELIOLogManager.GetLogger<IGTPLog>();
                logger.WriteExceptionLog(ex);
                WriteOutputInfo(context, "false", "发布页面内部发生错误，具体错误看错误日志！");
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
