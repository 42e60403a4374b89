/*
 * Drives the module registry through raw SOAP calls made with Site.Soap and checks the whole
 * response envelope by substring or regex. Several methods return JSON text inside the SOAP
 * result, so the expectations match JSON fragments. The site keeps registered, deleted and
 * disabled modules for the whole run, so tests use codes of their own, such as T_REG and T_DEL, or
 * set shared ones back afterwards.
 */
using Xunit;

namespace Portal.Tests
{
    /// <summary>The module registry web service, through SOAP.</summary>
    [Collection("site")]
    public class ModuleServiceTests
    {
        /// <summary>
        /// Parameter elements are pasted into the envelope unescaped, so codes and names must
        /// contain no XML special characters.
        /// </summary>
        private static string Code(string code)
        {
            return "<moduleCode>" + code + "</moduleCode>";
        }

        private static string Module(string code, string name)
        {
            // Every module registered this way lands under biz code SYS with URL /Sys/<code>.aspx;
            // for example, T_REG gives /Sys/T_REG.aspx, as checked in
            // RegisterAddsAModuleThenUpdatesIt.
            return "<bizFullCode>SYS</bizFullCode>" + Code(code) + "<moduleName>" + name + "</moduleName><url>/Sys/" + code + ".aspx</url><description>d</description>";
        }

        private static string Codes(string code)
        {
            // A one-element array in the shape the SOAP serializer expects for a string[]
            // parameter.
            return "<moduleCodes><string>" + code + "</string></moduleCodes>";
        }

        [Fact]
        public void QueriesAnswerEnabledModulesInOrder()
        {
            Assert.Contains("\"ModuleCode\":\"DOC_LIST\",\"ModuleName\":\"公文列表\",\"BizFullcode\":\"OA.Doc\",\"CategoryId\":2", Site.Soap("GetModuleByCode", Code("DOC_LIST")));
            // An unknown code is not a fault: the result is a module object whose fields are null.
            Assert.Contains("\"ModuleCode\":null", Site.Soap("GetModuleByCode", Code("NOPE")));

            string pages = Site.Soap("GetScriptPagesByBizcode", "<fullcode>OA</fullcode>");
            // The regex pins order and count: DOC_NEW, with ModuleId 2, comes before DOC_LIST, and
            // TotalCount is 2 for biz code OA.
            Assert.Matches("\\{\"Pages\":\\[\\{\"ModuleId\":2,\"ModuleCode\":\"DOC_NEW\".*\"ModuleCode\":\"DOC_LIST\".*\\],\"TotalCount\":2\\}", pages);
            // The XML-returning variant must list the same pages in the same order.
            Assert.Matches("<ModuleCode>DOC_NEW</ModuleCode>.*<ModuleCode>DOC_LIST</ModuleCode>", Site.Soap("GetPagesByBizcode", "<fullcode>OA</fullcode>"));
        }

        [Fact]
        public void PagePathNameIsTheNameOfTheModuleTreeNode()
        {
            // The answer is the full name of the module tree node the page is filed under, here
            // two levels separated by a slash.
            Assert.Contains("<GetPagePathNameResult>协同工作/公文管理</GetPagePathNameResult>", Site.Soap("GetPagePathName", "<PageCode>DOC_NEW</PageCode>"));
        }

        [Fact]
        public void PagePathNameFaultsForAnUnknownCodeOrNoBizFullcode()
        {
            // Failures come back as fault text that names the page code in brackets: NOPE has no
            // page, and LEGACY has a page with no catalogue configured.
            Assert.Contains("获取页面编码对应的目录路径时失败没找到pagecode[NOPE]对应的页面信息", Site.Soap("GetPagePathName", "<PageCode>NOPE</PageCode>"));
            Assert.Contains("获取页面编码对应的目录路径时失败pagecode[LEGACY]页面对应的目录信息没有配置", Site.Soap("GetPagePathName", "<PageCode>LEGACY</PageCode>"));
        }

        [Fact]
        public void ExistModule()
        {
            Assert.Contains("<ExistModuleResult>true</ExistModuleResult>", Site.Soap("ExistModule", Code("SYS_USER")));
            Assert.Contains("<ExistModuleResult>false</ExistModuleResult>", Site.Soap("ExistModule", Code("NOPE")));
        }

        [Fact]
        public void RegisterAddsAModuleThenUpdatesIt()
        {
            Assert.Contains("<RegistModuleResult>true</RegistModuleResult>", Site.Soap("RegistModule", Module("T_REG", "登记")));
            Site.Soap("RegistModule", Module("T_REG", "登记二"));
            string module = Site.Soap("GetModuleByCode", Code("T_REG"));
            // Registering an existing code updates it rather than failing: the second name wins,
            // and biz code SYS yields CategoryId 3.
            Assert.Contains("\"ModuleCode\":\"T_REG\",\"ModuleName\":\"登记二\",\"BizFullcode\":\"SYS\",\"CategoryId\":3", module);
            Assert.Contains("\"LinkUrl\":\"/Sys/T_REG.aspx\"", module);
        }

        [Fact]
        public void RegisterWithSyncMenuRenamesTheMenuItems()
        {
            // With IsSyncMenu true the new name is also written into the menu items, which the
            // menu script then prints.
            Site.Soap("RegistModuleMenu", Module("SYS_USER", "用户维护") + "<IsSyncMenu>true</IsSyncMenu>");
            Assert.Contains("'用户维护'", Site.Get("/InterFaceTest/MakeMenuScript.ashx?ID=1"));
            // Renames once more, so SYS_USER is left as 用户管理 for later tests on the shared site.
            Site.Soap("RegistModuleMenu", Module("SYS_USER", "用户管理") + "<IsSyncMenu>true</IsSyncMenu>");
        }

        [Fact]
        public void RegisterListsAddEachModule()
        {
            string list = "<modules><ModuleMeta><ModuleCode>T_L1</ModuleCode><ModuleName>一</ModuleName><BizFullcode>PM</BizFullcode></ModuleMeta>"
                + "<ModuleMeta><ModuleCode>T_L2</ModuleCode><ModuleName>二</ModuleName><BizFullcode>PM</BizFullcode></ModuleMeta></modules>";
            Assert.Contains("<RegistModulesResult>true</RegistModulesResult>", Site.Soap("RegistModules", list));
            Assert.Contains("\"ModuleName\":\"二\"", Site.Soap("GetModuleByCode", Code("T_L2")));
            // An empty modules list is refused with the parameter error, for both the plain
            // variant and the menu-syncing one.
            Assert.Contains("传入参数不正确！", Site.Soap("RegistModules", "<modules />"));
            Assert.Contains("传入参数不正确！", Site.Soap("RegistModuleMenus", "<modules /><IsSyncMenu>true</IsSyncMenu>"));
        }

        [Fact]
        public void DeleteRemovesTheModuleFromTheQueries()
        {
            Site.Soap("RegistModule", Module("T_DEL", "删除"));
            Site.Soap("RegistModule", Module("T_DELS", "删除"));
            Assert.Contains("<DeleteModuleResult>true</DeleteModuleResult>", Site.Soap("DeleteModule", Code("T_DEL")));
            // A second delete of the same code answers false, since nothing is left to remove.
            Assert.Contains("<DeleteModuleResult>false</DeleteModuleResult>", Site.Soap("DeleteModule", Code("T_DEL")));
            Assert.Contains("<DeleteModulesResult>true</DeleteModulesResult>", Site.Soap("DeleteModules", Codes("T_DELS")));
            Assert.Contains("\"ModuleCode\":null", Site.Soap("GetModuleByCode", Code("T_DEL")));
            // T_DEL is a prefix of T_DELS, so a substring check for T_DEL here would also hit
            // T_DELS; the single delete is checked through GetModuleByCode above.
            Assert.DoesNotContain("T_DELS", Site.Soap("GetScriptPagesByBizcode", "<fullcode>SYS</fullcode>"));
        }

        [Fact]
        public void DisabledModulesLeaveTheQueriesUntilEnabled()
        {
            // A disabled module vanishes from both the list and the single lookup; an assertion
            // that fails before the re-enable leaves SYS_USER disabled for every later test in the
            // run.
            Site.Soap("ChangeModules", Codes("SYS_USER") + "<isEnable>false</isEnable>");
            Assert.DoesNotContain("SYS_USER", Site.Soap("GetScriptPagesByBizcode", "<fullcode>SYS</fullcode>"));
            Assert.Contains("\"ModuleCode\":null", Site.Soap("GetModuleByCode", Code("SYS_USER")));
            Site.Soap("ChangeModules", Codes("SYS_USER") + "<isEnable>true</isEnable>");
            Assert.Contains("SYS_USER", Site.Soap("GetScriptPagesByBizcode", "<fullcode>SYS</fullcode>"));
        }
    }
}
