/*
 * Serves the HTML widget. ProcessRequest parses an instance parameter of the form
 * prefix_widgetId_instanceId. GetHTML loads that instance's settings through TWidetController and
 * HTML-decodes them. The result is written as JSON inside a WidgetDisplayInfo with the widget's
 * stylesheet, and malformed input gets a plain error message instead.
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

namespace VALRELIO.Portal.Web.Widgets.HTMLWidget
{
    /// <summary>
    /// HTMLWidget 的摘要说明
    /// </summary>
    public class HTMLWidget : IHttpHandler
    {
        /// <summary>
        /// 暂时放在这里作为示例
        /// </summary>
        public class HTMLInfo
        {
            public string HtmlData { set; get; }

           
        }

        public HTMLInfo GetHTML(long  widgetId,long InstanceId)
        {
            HTMLInfo tmpHTML = new HTMLInfo();

            TWidetController twc = new TWidetController();

            //加载组件实例信息
            WidgetInstanceInfo tInstance = twc.GetInstanceSetting(widgetId, InstanceId);

            if (!tInstance.IsError)
            {
                // Settings are HTML-decoded before being returned, so encoded markup stored in the
                // settings reaches the client as real markup.
                tmpHTML.HtmlData = HttpContext.Current.Server.HtmlDecode(tInstance.Settings);
            }
            else
            {
                // An error while loading the instance yields empty HTML rather than an error
                // response.
                tmpHTML.HtmlData = "";
            }

            return tmpHTML;
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            if (context.Request.QueryString["instance"] == null)
            {
                // Without an instance parameter, the response is a plain error text, not JSON.
                context.Response.Write("参数错误！");
            }
            else
            {
                long widgetId = 0;
                long instanceId = 0;

                string input = context.Request.QueryString["instance"];

                // The input must split into exactly three underscore-separated parts. For
                // "w_12_345", the first part is ignored, widgetId is 12 and instanceId is 345.
                // Non-numeric parts make Convert.ToInt64 throw.
                if (input.IndexOf('_') > -1 && input.Split('_').Length == 3)
                {
                    widgetId = Convert.ToInt64(input.Split('_')[1]);
                    instanceId = Convert.ToInt64(input.Split('_')[2]);
                        
                    HTMLInfo HTML = this.GetHTML(widgetId,instanceId);

                    WidgetDisplayInfo<HTMLInfo> data = new WidgetDisplayInfo<HTMLInfo>();
                    data.data = new List<HTMLInfo>();
                    data.data.Add(HTML);
                    // Each response names the stylesheet the client should load for this widget.
                    data.cssFiles.Add("/portal/Widgets/HtmlWidget/css/htmlWidget.css");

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
