/*
 * Accepts an uploaded image and stores it in a directory chosen by the Key query value from the
 * UpLoadConfig.xml beside the handler, optionally adding an 80x60 thumbnail in a second configured
 * directory. ProcessRequest takes the last file in the request and resolves the matching Path
 * entry. It then checks extension and size, saves the file under its own lower-cased name over any
 * existing copy, and passes both physical paths to createThumbFile. Each outcome is written as one
 * single-quoted JSON-like object with success and data.
 */
using System.Web;
using System.IO;
using System;
using System.Xml;
using System.Drawing;

namespace VALRELIO.Portal.Web.WebUI.Manage.FileManage
{
	public class FileSave : IHttpHandler
	{
        /// <summary>
        /// Canvas size of every thumbnail in pixels; createThumbFile always produces a bitmap of
        /// exactly this size with the scaled image centred on it.
        /// </summary>
        private const int ThumbWidth = 80;
        private const int ThumbHeight = 60;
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
                // Only the last posted file is handled; earlier files in the same request are
                // ignored.
                HttpPostedFile file = context.Request.Files[context.Request.Files.Count-1];
                // Lower-casing here carries into the saved name, so Photo.JPG is stored as
                // photo.jpg.
                string fileName = file.FileName.ToLower();

                string key = context.Request.QueryString["Key"];
                if (string.IsNullOrEmpty(key))
                {
                    jsonresult = "{'success':'false','data':'文件URL传值不正确'}";
                    context.Response.Write(jsonresult);
                    return;
                }
                string filePath = string.Empty;
                string thumbfilePath = string.Empty;
                XmlDocument doc = new XmlDocument();
                doc.Load(context.Server.MapPath("./")+ "UpLoadConfig.xml");
                XmlNodeList paths = doc.GetElementsByTagName("Path");
                // The first Path element whose Key matches wins; its TopDir and Directory form a
                // virtual path such as TopDir/Directory.
                foreach (XmlNode node in paths) { 
                  if (node.Attributes["Key"].Value==key) {
                      filePath += node.Attributes["TopDir"].Value;
                      filePath +="/";
                      filePath += node.Attributes["Directory"].Value;

                      //检查缩略图目录是否存在
                      if (node.Attributes["Thumb"] !=null)
                      {
                          thumbfilePath += node.Attributes["TopDir"].Value;
                          thumbfilePath += "/";
                          thumbfilePath += node.Attributes["Thumb"].Value;

                          if (thumbfilePath == filePath)
                          {
                              jsonresult = "{'success':'false','data':'配置文件中缩略图路径配置不正确！'}";
                              context.Response.Write(jsonresult);
                              return;
                          }
                      }

                      break;
                  }
                  
                }

                // An empty filePath means that no Path element matched the key.
                if (string.IsNullOrEmpty(filePath))
                {
                    jsonresult = "{'success':'false','data':'没有配置该类型文件上传目录'}";
                    context.Response.Write(jsonresult);
                    return;
                }
                // The extension is the text after the last dot; a name without a dot yields the
                // whole name, which then fails the type check.
                string fileExt = fileName.Substring(fileName.LastIndexOf(".") + 1).ToLower();

                if ((fileExt == "gif") || (fileExt == "jpg") || (fileExt == "png") || (fileExt == "jpeg"))
                {
                    //文件保存目录路径
                    try
                    {
                        //检查大小
                        if (file.ContentLength > (3 * 1024 * 1024))
                        {
                            // The limit is 3 * 1024 * 1024 = 3,145,728 bytes; a file of exactly
                            // that size passes.
                            jsonresult = "{'success':'false','data':'文件大小必须小于3M'}";
                            context.Response.Write(jsonresult);
                            return;
                        }
                       
                        // MapPath turns the configured virtual paths into physical ones, and
                        // missing directories for the image and the thumbnail are created before
                        // anything is written.
                        string savePath = context.Server.MapPath(filePath);
                         if (!Directory.Exists(savePath))
                         {
                             Directory.CreateDirectory(savePath);
                         }
                         if (!string.IsNullOrEmpty(thumbfilePath))
                         {
                             thumbfilePath = context.Server.MapPath(thumbfilePath);
                             if (!Directory.Exists(thumbfilePath))
                             {
                                 Directory.CreateDirectory(thumbfilePath);
                             }
                         }

                        // GetFileName strips any directory part that the client sent along with
                        // the name.
                        string saveFileName = Path.GetFileName(fileName);
                        savePath = savePath + "/" + saveFileName;

                        if (!string.IsNullOrEmpty(thumbfilePath))
                        {
                            thumbfilePath = thumbfilePath + "/" + saveFileName;
                        }
                        
                        
                        // An existing file of the same name is deleted first, so a repeated upload
                        // replaces it.
                        if (File.Exists(savePath))
                        {
                            File.Delete(savePath);
                        }
                        file.SaveAs(savePath);
                        file.InputStream.Flush();
                        file.InputStream.Close();

                        //处理缩略图
                        if (!string.IsNullOrEmpty(thumbfilePath))
                        {
                            // The thumbnail is built from the saved file on disk, after the upload
                            // stream has been closed.
                            createThumbFile(savePath, thumbfilePath);
                        }
                        
                        jsonresult = "{'success':'true','data':'文件上传成功'}";
                    }
                    catch (Exception ex)
                    {
                        // The exception message is escaped the same way as in the other handlers
                        // so that it fits inside the single-quoted data value.
                        jsonresult = string.Format("{{'success':'false','data':'{0}'}}", ex.Message.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n"));

                    }
                }
                else
                {
                    jsonresult = "{'success':'false','data':'错误的文件类型，只能上传GIF,JPG,PNG格式图片！'}";

                }
                context.Response.Write(jsonresult);
            }
		}
        /// <summary>
        /// 通过原始路径生成缩略图到另一个指定的文件路径中
        /// </summary>
        /// <param name="filePath">文件的物理全路径 d:\\up\\1.jpg</param>
        /// <param name="thumbFilePath">保存缩略图物理路径 d:\\up\\preview\\1.jpg</param>
        /// <returns>true保存成功，false保存失败</returns>
        private bool createThumbFile(string filePath, string thumbFilePath)
        {
            // Returns false without drawing when the source file is missing; ProcessRequest does
            // not read the result.
            if (!File.Exists(filePath))
            {
                return false;
            }
            //从地址加载图片
            Bitmap img = new Bitmap(filePath);
            int width = 0;
            int height = 0;
            //先等比缩放
            //如果宽高任意一个大小超过要求则处理
            if (img.Width > ThumbWidth || img.Height > ThumbHeight)
            {
                // Scaling keys on the wider dimension, with integer division rounding down:
                // 400x300 gives width 80 and height 80*300/400 = 60, while 300x400 gives height 60
                // and width 60*300/400 = 45.
                if (img.Width > img.Height)
                {
                    width = ThumbWidth;
                    height = width * img.Height / img.Width;
                }
                else
                {
                    height = ThumbHeight;
                    width = height * img.Width / img.Height;
                }
            }
            else
            {
                // Images already within 80x60 keep their own size and are only centred.
                width = img.Width;
                height = img.Height;
            }
            Bitmap outimg = new Bitmap(ThumbWidth, ThumbHeight);
            Graphics g = Graphics.FromImage(outimg);
            Image temp = img.GetThumbnailImage(width, height, null, IntPtr.Zero);
            // The offsets centre the image on the canvas: a 45x60 image is drawn at x = (80-45)/2
            // = 17, y = 0, and the rest of the canvas stays blank.
            g.DrawImage(temp, (ThumbWidth - width) / 2, (ThumbHeight - height) / 2, width, height);
            outimg.Save(thumbFilePath);
            g.Dispose();
            outimg.Dispose();
            img.Dispose();
            return true;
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
