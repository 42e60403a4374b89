/* 模块:帮助Main
 */

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Web.Configuration;
using System.Data.Common;
using System.IO;
using System.Security.Principal;
using System.Data.SqlClient;
using VALRELIO.Runtime.WebControls;

namespace VALRELIO.Portal.Web.Help
{
    public partial class Help : System.Web.UI.Page
    {
        /// <summary>
        /// Relative URL of the help index for the first product whose help folder exists;
        /// BindProduct sets it, and it stays empty when no product qualifies.
        /// </summary>
        public String strCode = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // The product list is built only on the first request, not on postbacks.
            if (!IsPostBack)
            {
                //绑定内容
                BindProduct();

            }
        }
        /// <summary>
        /// 加载列表
        /// </summary>
        public void BindProduct()
        {
            //创建XML文档，并加载产品编码檔
            string strINSTALLDIR = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Parent.Parent.FullName;
            string strHelpDIR = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).FullName;

            // ProductMap.config is read from three directory levels above the application base,
            // while help folders are looked up under the base itself; for example, a base of
            // C:\a\b\c\web gives C:\a\ProductMap.config.
            string strKeyConfigfile = Path.Combine(strINSTALLDIR, "ProductMap.config");

            XmlDocument xmldoc = new XmlDocument();
            //加载
            xmldoc.Load(strKeyConfigfile);
            XmlElement root = xmldoc.DocumentElement;
            string strResult = "<ul class='sys_list' id='sys_list' style='display:none'>";
            // flag counts the products found with a help folder so far; while it is zero, the
            // heading reads the no-product text, or the no-help text once an undeployed product
            // has been seen.
            int flag = 0;
            sText.InnerHtml = "未部署产品";
            foreach (XmlNode node in root.ChildNodes)
            {
                // Each child element must carry Code and Name attributes; the entry whose Code is
                // VALRELIO6 is left out of the list entirely.
                if (node.Attributes["Code"].Value != "VALRELIO6")
                {
                    //有部署系统显示
                    if (System.IO.Directory.Exists(strHelpDIR + "/Help/" + node.Attributes["Code"].Value))
                    {
                        if (flag == 0)
                        {
                            sText.InnerHtml = node.Attributes["Name"].Value;
                            // The first deployed product becomes the selected one: its name heads
                            // the page and its index.htm path goes into strCode.
                            strCode = "../../Help/" + node.Attributes["Code"].Value + "/index.htm";
                        }

                        // Only the first deployed product matches strCode, so it alone gets class
                        // on and a check mark; each entry calls ReturnURL with its code and name
                        // when clicked.
                        if (strCode == "../../Help/" + node.Attributes["Code"].Value + "/index.htm")
                        {
                            strResult = strResult + "<li class='on' onclick=\"ReturnURL('"
                        + node.Attributes["Code"].Value + "','"
                        + node.Attributes["Name"].Value + "',this)\" ><span>√</span><a style='padding-left:5px;' >"
                        + node.Attributes["Name"].Value + @"</a></li>";
                        }
                        else
                        {
                            strResult = strResult + "<li onclick=\"ReturnURL('"
                       + node.Attributes["Code"].Value + "','"
                       + node.Attributes["Name"].Value + "',this)\" ><span></span><a style='padding-left:5px;' >"
                       + node.Attributes["Name"].Value + @"</a></li>";
                        }
                        flag++;
                    }
                    //无部署系统显示
                    else
                    {
                        if (flag == 0)
                        {
                            sText.InnerHtml = "未部署帮助系统";
                        }
                        // Products without a help folder are still listed, disabled, with a note
                        // appended to their name.
                        strResult = strResult + "<li disabled='true' ><span></span><a style='padding-left:5px;' >" + node.Attributes["Name"].Value + "(未部署帮助系统)</a></li>";
                    }
                }

            }
            strResult += "</ul>";
            // The list is written as raw HTML through the label and starts hidden through
            // display:none.
            lblShowUL.Text = strResult;
        }
    }
}
