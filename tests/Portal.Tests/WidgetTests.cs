/*
 * Exercises the portal widget handlers over HTTP through the shared site fixture and checks their
 * JSON answers, each holding a data array and a cssFiles list. Photo tests compare served bytes
 * with the base64 image in App_Data/User.xml or with the default image file under the web root, so
 * they depend on that data on disk.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Portal.Tests
{
    /// <summary>The portal widgets: current user, user photo, HTML and URL.</summary>
    [Collection("site")]
    public class WidgetTests
    {
        private const string Widgets = "/Portal/widgets/";

        /// <summary>
        /// Blocks on the async download through Result, so a failed request surfaces as an
        /// exception in the test.
        /// </summary>
        private static byte[] Bytes(string path)
        {
            return Site.Http.GetByteArrayAsync(path).Result;
        }

        /// <summary>
        /// Finds the User element whose UserId child equals the id and decodes its UserImage text
        /// from base64.
        /// </summary>
        private static byte[] StoredPhoto(long userId)
        {
            var users = new XmlDocument();
            users.Load(Path.Combine(Site.WebRoot, "App_Data/User.xml"));
            return Convert.FromBase64String(users.SelectSingleNode("//User[UserId=" + userId + "]/UserImage").InnerText);
        }

        [Fact]
        public void UserInfoShowsTheSignedInUserAndLinksTheirPhoto()
        {
            string info = Site.Get(Widgets + "currentUserWidget/UserInfoWidget.ashx", "UserID=1");
            // LoginTime only has to be a non-empty value without quotes, because it changes
            // between runs.
            Assert.Matches("^\\{\"data\":\\[\\{\"UserName\":\"张三\",\"LoginTime\":\"[^\"]+\",\"DeptName\":\"办公室\",\"UserPhoto\":\"/Portal/widgets/currentUserWidget/UserPhoto.ashx\\?userid=1\"\\}\\],"
                + "\"cssFiles\":\\[\"/portal/Widgets/CurrentUserWidget/css/UserInfoWidget.css\"\\]\\}$", info);
            // Follows the returned photo link, so the handler must serve the stored image byte for
            // byte.
            string link = Regex.Match(info, "\"UserPhoto\":\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal(StoredPhoto(1), Bytes(link));
        }

        [Fact]
        public void UserInfoWithNobodySignedInIsUnknown()
        {
            Assert.Contains("{\"UserName\":\"未知\",", Site.Get(Widgets + "currentUserWidget/UserInfoWidget.ashx"));
            // A UserID with no matching user gets the same unknown name plus the default photo
            // path.
            Assert.Contains("\"DeptName\":\"未知\",\"UserPhoto\":\"/Common/images/org/user_default.jpg\"", Site.Get(Widgets + "currentUserWidget/UserInfoWidget.ashx", "UserID=99"));
        }

        [Fact]
        public void UserPhotoFallsBackToTheDefaultImage()
        {
            byte[] placeholder = File.ReadAllBytes(Path.Combine(Site.WebRoot, "Common/images/org/user_default.jpg"));
            Assert.Equal(placeholder, Bytes(Widgets + "currentUserWidget/UserPhoto.ashx?userid=2"));
            Assert.Equal(placeholder, Bytes(Widgets + "currentUserWidget/UserPhoto.ashx?userid=99"));
            // Without a userid the handler answers an empty body rather than the placeholder.
            Assert.Empty(Bytes(Widgets + "currentUserWidget/UserPhoto.ashx"));
        }

        [Fact]
        public void HtmlWidgetAnswersTheDecodedSettings()
        {
            Assert.Equal("{\"data\":[{\"HtmlData\":\"<p class=\\\"notice\\\">欢迎访问门户</p>\"}],\"cssFiles\":[\"/portal/Widgets/HtmlWidget/css/htmlWidget.css\"]}",
                Site.Get(Widgets + "HtmlWidget/HTMLWidget.ashx?instance=html_1_1"));
        }

        [Fact]
        public void HtmlWidgetFallbacks()
        {
            // An unknown instance still answers JSON with empty HtmlData, while an instance
            // missing its underscore parts or no instance at all yields the error text.
            Assert.Contains("{\"HtmlData\":\"\"}", Site.Get(Widgets + "HtmlWidget/HTMLWidget.ashx?instance=html_1_9"));
            Assert.Equal("参数错误！", Site.Get(Widgets + "HtmlWidget/HTMLWidget.ashx?instance=html1"));
            Assert.Equal("参数错误！", Site.Get(Widgets + "HtmlWidget/HTMLWidget.ashx"));
        }

        [Fact]
        public void UrlWidgetJoinsTheQueryString()
        {
            Assert.Equal("{\"data\":[{\"UrlAddress\":\"/Portal/Report.aspx?instance=url_2_1&year=2026\"}],\"cssFiles\":[\"/portal/Widgets/UrlWidget/css/urlWidget.css\"]}",
                Site.Get(Widgets + "UrlWidget/UrlWidget.ashx?instance=url_2_1&year=2026"));
            // When the configured address already has a query, the instance is joined with an
            // ampersand.
            Assert.Contains("{\"UrlAddress\":\"/Portal/Report.aspx?mode=view&instance=url_2_2\"}", Site.Get(Widgets + "UrlWidget/UrlWidget.ashx?instance=url_2_2"));
            Assert.Contains("{\"UrlAddress\":\"\"}", Site.Get(Widgets + "UrlWidget/UrlWidget.ashx?instance=url_2_9"));
        }
    }
}
