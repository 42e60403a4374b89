/*
 * Checks the export handlers over HTTP and the banner data source in process. The script tests
 * download OutputPortal.ashx and MakeMenuScript.ashx with ID=1 through Download, which also hands
 * back the attachment name. They then search the text for exact SQL statements, so any change in
 * the spacing or quoting of the generated script breaks them.
 */
using System;
using System.Linq;
using System.Net.Http;
using VALRELIO.Portal.Web;
using Xunit;

namespace Portal.Tests
{
    /// <summary>The portal export scripts and the banner data source.</summary>
    [Collection("site")]
    public class ExportTests
    {
        /// <summary>
        /// Blocks on the request and reads the attachment name from Content-Disposition,
        /// percent-decoding it so a Chinese name compares equal; a response without that header
        /// throws here and fails the test.
        /// </summary>
        private static string Download(string path, out string fileName)
        {
            HttpResponseMessage response = Site.Http.GetAsync(path).Result;
            fileName = Uri.UnescapeDataString(response.Content.Headers.ContentDisposition.FileName);
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void OutputPortalExportsTheFrameWithTheInstalledMenus()
        {
            string fileName;
            string script = Download("/InterFaceTest/OutputPortal.ashx?ID=1", out fileName);
            Assert.Equal("默认主页.gsql", fileName);
            // The script is cut at its first "####": the first part is everything before the
            // marker, the second starts at it; without a marker IndexOf gives -1 and Substring
            // throws.
            string first = script.Substring(0, script.IndexOf("####"));
            string second = script.Substring(script.IndexOf("####"));
            Assert.Contains("SET @Banner_NAME ='默认Banner';", first);
            Assert.Contains("SET @Menu_NAME = '主菜单';", first);
            Assert.Contains("SET @MenuItem_NAME ='协同工作';", first);
            Assert.Contains("SET @MenuItem_FULL_CODE =concat('0001','$',@STR_MENU,'0002');", first);
            // A single quote inside a name is doubled, as SQL string literals require.
            Assert.Contains("SET @MenuItem_NAME ='用户''s设置';", first);
            Assert.Contains("SET @Frame_NAME ='默认主页';", first);
            Assert.DoesNotContain("项目管理", first);
            // The second part carries what the first must not: an item named 任务管理 and the
            // delete-then-insert pair for module DOC_LIST.
            Assert.Contains("SET @MenuItem_NAME ='任务管理';", second);
            Assert.Contains("delete from T_PTL_MODULE where F_MODULE_CODE='DOC_LIST';", second);
            Assert.Contains("values(1,'DOC_LIST','公文列表','OA.Doc','/OA/Doc/List.aspx',2,0,1,0);", second);
            Assert.DoesNotContain("个人办公", script);
        }

        [Fact]
        public void MakeMenuScriptInsertsEveryItemParentsFirst()
        {
            string fileName;
            string script = Download("/InterFaceTest/MakeMenuScript.ashx?ID=1", out fileName);
            Assert.Equal("默认主页_菜单生成脚本.gsql", fileName);
            // IndexOf gives -1 for a missing statement, so InRange(parent, 0, child) proves that
            // both rows exist and that the parent comes first; the child's second value, 11, is
            // the parent's first.
            int parent = script.IndexOf("values(11,10,'公文管理','0002','0001.0002',0,1,2,0,1,0,null,1);");
            int child = script.IndexOf("values(12,11,'公文列表','0003','0001.0002.0003',1,1,3,0,0,0,1,1);");
            Assert.InRange(parent, 0, child);
            Assert.Contains("values(21,20,'用户''s设置',", script);
            Assert.Contains("values(42,41,'我的日程',", script);
            // Unlike OutputPortal, the menu script only inserts, so no delete statement may
            // appear.
            Assert.DoesNotContain("delete", script);
        }

        [Fact]
        public void ScriptsWithoutIdAreEmpty()
        {
            // Without ID both handlers answer with an empty body rather than an error page.
            Assert.Equal("", Site.Get("/InterFaceTest/OutputPortal.ashx"));
            Assert.Equal("", Site.Get("/InterFaceTest/MakeMenuScript.ashx"));
        }

        [Fact]
        public void BannerDataSourceListsTheBanners()
        {
            // BannerDataSource is created in the test process itself, not called through the site.
            Assert.Equal(new[] { "VALRELIO 门户" }, new BannerDataSource().GetList().Select(b => b.Title));
        }
    }
}
