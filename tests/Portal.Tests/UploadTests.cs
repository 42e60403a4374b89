/*
 * Posts multipart and form requests to three handlers: uploadfile.ashx and CreateTempate.ashx
 * under Manage/PortalpageManage, and FileSave.ashx under Manage/FileManage. One test chains two of
 * them, feeding the relative path of an uploaded XML file to CreateTempate.ashx and then loading
 * the schema file it names from the web root. Files the site writes stay on disk, and one test
 * edits UpLoadConfig.xml and restores it in a finally block.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Portal.Tests
{
    /// <summary>uploadfile.ashx, CreateTempate.ashx and FileSave.ashx, with multipart posts as a browser sends them.</summary>
    [Collection("site")]
    public class UploadTests
    {
        /// <summary>
        /// Two designer fields, one used and one not, so the schema test can see isUsed become 1
        /// and 0.
        /// </summary>
        private const string Fields = "[{\"name\":\"Title\",\"showName\":\"标题\",\"type\":\"string\",\"width\":120,\"isUsed\":true},"
            + "{\"name\":\"Author\",\"showName\":\"作者\",\"type\":\"string\",\"width\":80,\"isUsed\":false}]";

        private static string Upload(string path, string fileName, byte[] bytes)
        {
            var form = new MultipartFormDataContent();
            // With no file name the form carries only a text field, which the handlers answer as
            // no file chosen.
            if (fileName != null)
                form.Add(new ByteArrayContent(bytes), "file", fileName);
            else
                form.Add(new StringContent("x"), "field");
            return Site.Post(path, form);
        }

        private static byte[] Png(int width, int height)
        {
            // A blank image of the given size, encoded in memory as PNG bytes.
            using (var image = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static string CreateTemplate(string data, string turl)
        {
            var form = new Dictionary<string, string> { { "data", data } };
            // Without turl the handler falls back to its default template, as
            // CreateTemplateUsesTheDataListTemplateByDefault checks.
            if (turl != null)
                form["turl"] = turl;
            return Site.Post("/Manage/PortalpageManage/CreateTempate.ashx", new FormUrlEncodedContent(form));
        }

        [Fact]
        public void UploadedXmlBecomesTheTemplateOfASchema()
        {
            string answer = Upload("/Manage/PortalpageManage/uploadfile.ashx?Key=DataList", "List.xml", Encoding.UTF8.GetBytes("<list><fields /><dataset /></list>"));
            // The path comes back relative to Manage/PortalpageManage, as ./template/data_
            // followed by fourteen digits and .xml. A non-matching answer yields an empty group,
            // so the File.Exists check fails and prints the answer.
            string uploaded = Regex.Match(answer, "^\\{'success':'true','data':'(\\./template/data_\\d{14}\\.xml)'\\}$").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(Site.WebRoot, "Manage/PortalpageManage", uploaded)), answer);

            // The uploaded XML serves as the template: its root and its empty fields and dataset
            // elements are filled from Fields.
            answer = CreateTemplate(Fields, uploaded);
            // Schema names end in "_.xml" and lack the leading "./" of the upload answer.
            string schema = Regex.Match(answer, "^\\{'success':'true','info':'(template/schema_\\d{14}_\\.xml)'\\}$").Groups[1].Value;
            Assert.NotEqual("", schema);
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Site.WebRoot, "Manage/PortalpageManage", schema));
            Assert.Equal("list", doc.DocumentElement.Name);
            // Fields are numbered from 1 in list order, and the boolean isUsed becomes 1 or 0.
            Assert.Equal("<field><code>1</code><name>Title</name><showName>标题</showName><type>string</type><width>120</width><isUsed>1</isUsed></field>"
                + "<field><code>2</code><name>Author</name><showName>作者</showName><type>string</type><width>80</width><isUsed>0</isUsed></field>",
                doc.SelectSingleNode("/list/fields").InnerXml);
            // The dataset gets one sample item with an element per field, each holding the text
            // value.
            Assert.Equal("<item><Title>value</Title><Author>value</Author></item>", doc.SelectSingleNode("/list/dataset").InnerXml);
        }

        [Fact]
        public void CreateTemplateUsesTheDataListTemplateByDefault()
        {
            string schema = Regex.Match(CreateTemplate(Fields, null), "'info':'(template/schema_\\d{14}_\\.xml)'").Groups[1].Value;
            // The default template's root is datalist, unlike the uploaded one, whose root is
            // list.
            Assert.Contains("<datalist>", File.ReadAllText(Path.Combine(Site.WebRoot, "Manage/PortalpageManage", schema)));
        }

        [Fact]
        public void SavedImageGetsAThumbnail()
        {
            // Key=BannerImage saves under banner/ with the name lower-cased, so Wide.PNG becomes
            // wide.png, and writes an 80 by 60 thumbnail of the 200 by 100 original to
            // banner_thumb/.
            Assert.Equal("{'success':'true','data':'文件上传成功'}", Upload("/Manage/FileManage/FileSave.ashx?Key=BannerImage", "Wide.PNG", Png(200, 100)));
            string upload = Path.Combine(Site.WebRoot, "Manage/FileManage/upload");
            Assert.Equal(new Size(200, 100), Image.FromFile(Path.Combine(upload, "banner/wide.png")).Size);
            Assert.Equal(new Size(80, 60), Image.FromFile(Path.Combine(upload, "banner_thumb/wide.png")).Size);

            // PNG bytes named .gif are accepted, so the image type is judged by the extension;
            // Key=Image saves to images/.
            Assert.Equal("{'success':'true','data':'文件上传成功'}", Upload("/Manage/FileManage/FileSave.ashx?Key=Image", "plain.gif", Png(10, 10)));
            Assert.True(File.Exists(Path.Combine(upload, "images/plain.gif")));
        }

        [Fact]
        public void UploadErrors()
        {
            byte[] xml = Encoding.UTF8.GetBytes("<a/>");
            // The checks come in this order: no file, no Key, a Key missing from the
            // configuration, then a wrong extension for an XML upload.
            Assert.Equal("{'success':'false','data':'没有选中任何文件！'}", Upload("/Manage/PortalpageManage/uploadfile.ashx?Key=DataList", null, null));
            Assert.Equal("{'success':'false','data':'文件URL传值不正确'}", Upload("/Manage/PortalpageManage/uploadfile.ashx", "a.xml", xml));
            Assert.Equal("{'success':'false','data':'没有配置该类型文件上传目录'}", Upload("/Manage/PortalpageManage/uploadfile.ashx?Key=None", "a.xml", xml));
            Assert.Equal("{'success':'false','data':'错误的文件类型！'}", Upload("/Manage/PortalpageManage/uploadfile.ashx?Key=DataList", "a.txt", xml));
        }

        [Fact]
        public void FileSaveErrors()
        {
            byte[] png = Png(10, 10);
            Assert.Equal("{'success':'false','data':'没有选中任何文件！'}", Upload("/Manage/FileManage/FileSave.ashx?Key=Image", null, null));
            Assert.Equal("{'success':'false','data':'文件URL传值不正确'}", Upload("/Manage/FileManage/FileSave.ashx", "a.png", png));
            Assert.Equal("{'success':'false','data':'没有配置该类型文件上传目录'}", Upload("/Manage/FileManage/FileSave.ashx?Key=None", "a.png", png));
            // One byte over 3 MB, 3 * 1024 * 1024 + 1 = 3145729 bytes, is refused.
            Assert.Equal("{'success':'false','data':'文件大小必须小于3M'}", Upload("/Manage/FileManage/FileSave.ashx?Key=Image", "big.png", new byte[3 * 1024 * 1024 + 1]));
            // The same PNG bytes that were accepted as .png are refused only because of the .bmp
            // name.
            Assert.Equal("{'success':'false','data':'错误的文件类型，只能上传GIF,JPG,PNG格式图片！'}", Upload("/Manage/FileManage/FileSave.ashx?Key=Image", "a.bmp", png));

            string config = Path.Combine(Site.WebRoot, "Manage/FileManage/UpLoadConfig.xml");
            string original = File.ReadAllText(config);
            try
            {
                // Adds a path entry whose Directory and Thumb are both x, so thumbnails would
                // share the originals' folder, and the handler refuses that configuration.
                File.WriteAllText(config, original.Replace("</Paths>", "<Path Key=\"Same\" TopDir=\".\" Directory=\"x\" Thumb=\"x\" /></Paths>"));
                Assert.Equal("{'success':'false','data':'配置文件中缩略图路径配置不正确！'}", Upload("/Manage/FileManage/FileSave.ashx?Key=Same", "a.png", png));
            }
            finally
            {
                // Every later upload reads this configuration, so it is written back even when the
                // assertion fails.
                File.WriteAllText(config, original);
            }
        }

        [Fact]
        public void CreateTemplateErrors()
        {
            // A missing template and a path climbing out of the folder get the same not-found
            // answer, with turl echoed back.
            Assert.Equal("{'success':'false','info':'模板文件template/none.xml不存在或者路径不正确！'}", CreateTemplate(Fields, "template/none.xml"));
            Assert.Equal("{'success':'false','info':'模板文件../../Web.config不存在或者路径不正确！'}", CreateTemplate(Fields, "../../Web.config"));
            // A field name with a colon cannot become an XML element, and the answer carries the
            // start of the resulting exception message with its single quotes escaped.
            Assert.StartsWith("{'success':'false','info':'获取设计器字段数据错误\\'a\\' ", CreateTemplate("[{\"name\":\"a:b\"}]", null));
            // An empty field list is refused with its own message.
            Assert.Equal("{'success':'false','info':'字段信息不能为空！'}", CreateTemplate("[]", null));
        }
    }
}
