/*
 * Builds a new data-list template XML from field definitions posted as JSON in data.
 * ProcessRequest loads a template named by turl, defaulting to template/DataListTemplate.xml,
 * which must exist inside the handler's template folder. It fills the template's single fields
 * element with one field per posted entry and puts one sample item into a dataset element. The
 * result is saved as a new timestamped file in the template folder. The reply is a single-quoted
 * JSON-like object whose info holds the new relative path or an error message.
 */
using System;
using System.Web;
using System.Text;
using System.Xml;
using VALRELIO.Runtime.Common;
using Ext.Net;
using System.IO;

namespace VALRELIO.Portal.Web.Manage.PortalpageManage
{
    /// <summary>
    /// CreateTempate 的摘要说明
    /// </summary>
    public class CreateTempate : IHttpHandler
    {
        private void WriteOutputInfo(HttpContext context, string isSucess, string info)
        {
            string strJson = "{'success':'" + isSucess + "','info':'" + info.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "'}";
            context.Response.Write(strJson);
        }

        private  XmlDocument loadXml(string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, external resources referenced by the template, such as
            // a DTD, are not resolved while loading.
            doc.XmlResolver = null;
            doc.Load(fs);
            fs.Close();
            return doc;
        }

        private void saveXml(string fileName, XmlDocument doc)
        {
            // FileMode.Create truncates any existing file of that name.
            FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            doc.Save(fs);
            fs.Close();
        }
        private string CreateFileName()
        {

            // Names carry local time to the second, so saves within the same second share a name
            // and saveXml replaces the earlier file.
            string filedate = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            return "schema_" + filedate + "_.xml";
        }

        public void ProcessRequest(HttpContext context)
        {
            object oTurl = context.Request["turl"];
            if (oTurl == null) {
                oTurl = "template/DataListTemplate.xml";
            }

            System.Text.StringBuilder sbItem = new System.Text.StringBuilder();
            System.Text.StringBuilder sbValue = new System.Text.StringBuilder();

            try
            {
                // The posted data must be a JSON array of Field objects.
                object dataObj = Ext.Net.JSON.Deserialize(context.Request["data"], typeof(VALRELIO.Portal.Biz.DTO.Field[]));
                if (dataObj == null)
                {
                    WriteOutputInfo(context, "false", "没有数据");
                    return;
                }
                if (dataObj != null)
                {
                    //打开模板xml文件

                    string fileName = Path.GetFullPath(context.Server.MapPath(".")+"/"+oTurl);
                    // GetFullPath collapses .. segments, and the prefix check with a trailing
                    // separator accepts only files inside the template folder;
                    // template/../web.config, for instance, resolves outside it and is refused.
                    if (!File.Exists(fileName) || !fileName.StartsWith(Path.GetFullPath(context.Server.MapPath("template")) + Path.DirectorySeparatorChar)) {
                        WriteOutputInfo(context, "false", "模板文件"+oTurl + "不存在或者路径不正确！");
                        return;
                    }
                    XmlDocument doc = loadXml(fileName);
                    XmlNodeList fieldsNodes = doc.GetElementsByTagName("fields");
                    // The template must contain exactly one fields element; zero or several are
                    // rejected.
                    if (fieldsNodes==null || fieldsNodes.Count !=1) {
                        WriteOutputInfo(context, "false", "模板节点格式不正确fields节点不唯一");
                        return;
                    }
                    //获取数据
                    VALRELIO.Portal.Biz.DTO.Field[] fields = (dataObj as VALRELIO.Portal.Biz.DTO.Field[]); 
                    if (fields.Length < 1)
                    {
                        WriteOutputInfo(context, "false", "字段信息不能为空！");
                        return;
                    }
                    // i numbers the fields from 1 in posted order and becomes each field's code.
                    int i = 0;
                    sbValue.Append("<item>");
                    foreach (VALRELIO.Portal.Biz.DTO.Field field in fields)
                    {
                        i++;
                        sbItem.Append("<field>");
                        sbItem.Append("<code>" + i + "</code>");
                        // Field values are concatenated as raw text, so they must already be valid
                        // XML content; otherwise the InnerXml assignment below throws and the
                        // catch reports the error.
                        sbItem.Append("<name>" + field.name + "</name>");
                        sbItem.Append("<showName>" + field.showName + "</showName>");
                        sbItem.Append("<type>" + field.type + "</type>");
                        sbItem.Append("<width>" + field.width + "</width>");
                        sbItem.Append("<isUsed>" + (field.isUsed?1:0) + "</isUsed>");
                        sbItem.Append("</field>");
                        // Each field name becomes an element name in the sample item, so fields a
                        // and b give <item><a>value</a><b>value</b></item>.
                        sbValue.Append("<"+field.name+">value</"+field.name+">");
                    }
                    sbValue.Append("</item>");
                    fieldsNodes[0].InnerXml = sbItem.ToString();
                    //填写字段下的样例数据
                    //格式为<item><column1>value</column1><column2>value</column2></item>
                    XmlNodeList datanodes = doc.GetElementsByTagName("dataset");
                    // A template without a dataset element gets one appended to its root; the
                    // lookup is then repeated, and only the first dataset receives the sample
                    // item.
                    if (datanodes == null || datanodes.Count == 0)
                    {
                        XmlElement xmldata=doc.CreateElement("dataset");
                        doc.DocumentElement.AppendChild(xmldata);
                    }

                   datanodes = doc.GetElementsByTagName("dataset");
                   datanodes[0].InnerXml =sbValue.ToString();

                    string newFileName = CreateFileName();
                    // pathName and writeName point to the same file, one physical and one relative
                    // to the handler; the reply carries the relative form.
                    string pathName = context.Server.MapPath(".") + "/template/"+newFileName;
                   string writeName = "template/" + newFileName;
                    saveXml(pathName, doc);
                    WriteOutputInfo(context, "true", writeName);


                }

            }
            catch (Exception ex)
            {
                WriteOutputInfo(context, "false", "获取设计器字段数据错误"+ ex.Message);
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
