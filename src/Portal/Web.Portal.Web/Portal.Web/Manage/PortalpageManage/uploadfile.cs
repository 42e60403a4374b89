/*
 * Accepts an uploaded XML file and saves it under a fresh timestamped name in a directory looked
 * up by the Key query value in the UpLoadConfig.xml beside the handler. getFilePath maps the key
 * to a TopDir/Directory virtual path. ProcessRequest checks the file, creates the directory when
 * needed, saves the file and replies with the stored file's virtual path. Every reply is one
 * single-quoted JSON-like object with success and data.
 */
using System.Web;
using System.IO;
using System;
using System.Xml;

namespace VALRELIO.Portal.Web.Manage.PortalpageManage
{
	public class uploadfile : IHttpHandler
	{
        /// <summary>
        /// Returns TopDir/Directory from the first Path element whose Key matches, or an empty
        /// string when none does; every Path element is expected to carry a Key attribute.
        /// </summary>
        private string getFilePath( HttpContext context, string key) {
            string strPath = "";
            XmlDocument doc = new XmlDocument();
            doc.Load(context.Server.MapPath("./")+ "UpLoadConfig.xml");
            XmlNodeList paths = doc.GetElementsByTagName("Path");
            foreach (XmlNode node in paths) { 
              if (node.Attributes["Key"].Value==key) {
                  strPath += node.Attributes["TopDir"].Value;
                  strPath +="/";
                  strPath +=node.Attributes["Directory"].Value;
                  break;
              }
            
            }
            return strPath;
        }
        private string CreateFileName()
        {

            // The client's file name is not kept: names are data_ plus local time to the second,
            // so two uploads within one second get the same name and the later replaces the
            // earlier.
            string filedate = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            return "data_" + filedate + ".xml";
        }

		public void ProcessRequest(HttpContext context)
		{
            lock (this)
            {
                string jsonresult = string.Empty;
                if (context.Request.Files.Count <= 0)
                {
                    jsonresult = "{'success':'false','data':'没有选中任何文件！'}";
                    context.Response.Write(jsonresult);
                    return;
                }
                // Only the last file in the request is handled.
                HttpPostedFile file = context.Request.Files[context.Request.Files.Count-1];
                string fileName = file.FileName.ToLower();

                string key = context.Request.QueryString["Key"];
                if (string.IsNullOrEmpty(key))
                {
                    jsonresult = "{'success':'false','data':'文件URL传值不正确'}";
                    context.Response.Write(jsonresult);
                    return;
                }

                string filePath = getFilePath(context, key);
                if (string.IsNullOrEmpty(filePath))
                {
                    jsonresult = "{'success':'false','data':'没有配置该类型文件上传目录'}";
                    context.Response.Write(jsonresult);
                    return;
                }
                string fileExt = fileName.Substring(fileName.LastIndexOf(".") + 1).ToLower();

                // Only the name is checked, lower-cased: any file ending in .xml is accepted,
                // whatever its content.
                if (fileExt=="xml")
                {
                    //文件保存目录路径
                    try
                    {
                        string savePath = context.Server.MapPath(filePath);
                        if (!Directory.Exists(savePath))
                        {
                            Directory.CreateDirectory(savePath);
                        }
                        string newFileName = this.CreateFileName();
                        savePath = savePath + "/" + newFileName;

                        // writepath is the virtual path returned to the client, for example
                        // TopDir/Directory/data_yyyyMMddHHmmss.xml.
                        string writepath = filePath + "/" + newFileName;
                         
                        if (File.Exists(savePath))
                        {
                            File.Delete(savePath);
                        }
                        file.SaveAs(savePath);
                        file.InputStream.Flush();
                        file.InputStream.Close();
                        jsonresult = "{'success':'true','data':'" + writepath + "'}";
                        context.Response.Write(jsonresult);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // The exception text is escaped as in the other handlers so that it fits
                        // inside the single-quoted data value.
                        jsonresult = string.Format("{{'success':'false','data':'{0}'}}", ex.Message.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n"));
                        context.Response.Write(jsonresult);
                        return;
                    }
                }
                else
                {
                    jsonresult = "{'success':'false','data':'错误的文件类型！'}";
                    context.Response.Write(jsonresult);
                    return;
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
