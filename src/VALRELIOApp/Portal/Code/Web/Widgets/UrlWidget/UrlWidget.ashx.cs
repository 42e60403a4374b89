/*
 * Serves the URL widget. ProcessRequest parses the instance parameter as
 * prefix_widgetId_instanceId. GetUrlInfo loads that instance's configured address through
 * TWidetController and appends the request's whole query string to it. The address is then written
 * as JSON in a WidgetDisplayInfo with the widget's stylesheet, and malformed input gets a plain
 * error message instead.
 */
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.Biz.Service;
using VALRELIO.Portal.Controllers;
using VALRELIO.Portal.DTO;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using Ext.Net;
using System;
using System.Collections.Generic;
using System.Web;

namespace VALRELIO.Portal.Web.Widgets.UrlWidget
{
    /// <summary>
    /// UrlWidget 的摘要说明
    /// </summary>
    public class UrlWidget : IHttpHandler
    {
        /// <summary>
        /// 暂时放在这里作为示例
        /// </summary>
        public class UrlInfo
        {
            public string UrlAddress { set; get; }

           
        }

        public UrlInfo GetUrlInfo(long  widgetId,long InstanceId,string queryString)
        {
            UrlInfo tmp = new UrlInfo();

            TWidetController twc = new TWidetController();

            //加载组件实例信息
            WidgetInstanceInfo tInstance = twc.GetInstanceSetting(widgetId, InstanceId);

            if (!tInstance.IsError)
            {
                tmp.UrlAddress = tInstance.Settings;
            }
            else
            {
                // If the instance fails to load, the address stays empty and no query string is
                // appended.
                tmp.UrlAddress = "";
            }

            // The separator depends on whether the address already has a query. "page.aspx"
            // becomes "page.aspx?instance=...", while "page.aspx?a=1" becomes
            // "page.aspx?a=1&instance=...".
            if (tmp.UrlAddress != "")
            {
                if (tmp.UrlAddress.IndexOf('?') == -1)
                    tmp.UrlAddress = tmp.UrlAddress + "?" + queryString;
                else
                    tmp.UrlAddress = tmp.UrlAddress + "&" + queryString;
            }

            return tmp;
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            string queryString = "";

            if (context.Request.QueryString["instance"] == null)
            {
                context.Response.Write("参数错误！");
            }
            else
            {
                if (context.Request.QueryString != null)
                {
                    // The full query string, including the instance parameter itself, is forwarded
                    // to the target address.
                    queryString = context.Request.QueryString.ToString();
                }

                long widgetId = 0;
                long instanceId = 0;

                string input = context.Request.QueryString["instance"];

                // The input needs exactly three underscore-separated parts. For "u_7_88", widgetId
                // is 7 and instanceId is 88, and non-numeric parts make Convert.ToInt64 throw.
                if (input.IndexOf('_') > -1 && input.Split('_').Length == 3)
                {
                    widgetId = Convert.ToInt64(input.Split('_')[1]);
                    instanceId = Convert.ToInt64(input.Split('_')[2]);

                    UrlInfo Url = this.GetUrlInfo(widgetId,instanceId,queryString);

                    WidgetDisplayInfo<UrlInfo> data = new WidgetDisplayInfo<UrlInfo>();
                    data.data = new List<UrlInfo>();
                    data.data.Add(Url);
                    data.cssFiles.Add("/portal/Widgets/UrlWidget/css/urlWidget.css");

                    // The client receives the combined address inside the data array and is
                    // expected to load it.
                    context.Response.Write(JSON.Serialize(data));
                }
                else
                {
                    context.Response.Write("参数错误！");
                }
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
