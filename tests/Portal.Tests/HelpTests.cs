/*
 * Checks Help.aspx's product list against the folders under the web root's Help directory, where a
 * product counts as deployed when its folder exists. One test creates Help/PM for its own duration
 * and removes it afterwards, and the other expects no product to be deployed.
 */
using System.IO;
using Xunit;

namespace Portal.Tests
{
    /// <summary>The help centre lists the products of ProductMap.config, the deployed ones clickable.</summary>
    [Collection("site")]
    public class HelpTests
    {
        [Fact]
        public void DeployedProductIsSelectedAndTheOthersMarked()
        {
            // The empty folder alone is enough. Directory.Delete in finally is non-recursive, so
            // nothing may be written into it, and it must go even on failure, or NoneDeployed
            // would see PM as deployed.
            string help = Path.Combine(Site.WebRoot, "Help/PM");
            Directory.CreateDirectory(help);
            try
            {
                string page = Site.Get("/Help/Help.aspx");
                Assert.Contains("<span id=\"sText\">项目管理</span>", page);
                Assert.Contains("src=\"../../Help/PM/index.htm\"", page);
                Assert.Contains("<li class='on' onclick=\"ReturnURL('PM','项目管理',this)\" ><span>√</span>", page);
                Assert.Contains(">协同办公(未部署帮助系统)</a>", page);
                Assert.DoesNotContain("VALRELIO 平台", page);
            }
            finally
            {
                Directory.Delete(help);
            }
        }

        [Fact]
        public void NoneDeployed()
        {
            string page = Site.Get("/Help/Help.aspx");
            Assert.Contains("<span id=\"sText\">未部署帮助系统</span>", page);
            Assert.Contains(">项目管理(未部署帮助系统)</a>", page);
            // With no product deployed, no entry gets a click handler at all.
            Assert.DoesNotContain("ReturnURL('", page);
        }
    }
}
