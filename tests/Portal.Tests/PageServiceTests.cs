/*
 * Exercises Test/DoAction.ashx and Manage/RequestModules.ashx, handlers that call a module service
 * at a URL passed to them. Here that URL is this same site's ModuleService.asmx, so each request
 * loops back into the site, and the effect can be checked with Site.Soap. Answers are compared
 * whole, as single-quoted JSON-like strings.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace Portal.Tests
{
    /// <summary>Publishing pages with DoAction.ashx to this site's module service, and reading them with RequestModules.ashx.</summary>
    [Collection("site")]
    public class PageServiceTests
    {
        /// <summary>
        /// Built from Site.Url, so the handlers call back to the test port.
        /// </summary>
        private static readonly string Service = Site.Url + "/WebServices/ModuleService.asmx";

        /// <summary>
        /// The page JSON is built by concatenation with biz code PM and URL /PM/&lt;code&gt;.aspx;
        /// a single quote in pageCode needs no escaping in a double-quoted JSON string, but a
        /// double quote would break it.
        /// </summary>
        private static string DoAction(string operateType, string pageCode, string serverUrl = null)
        {
            var form = new Dictionary<string, string>
            {
                { "data", "{\"serverUrl\":\"" + (serverUrl ?? Service) + "\",\"BizFullCode\":\"PM\",\"PageCode\":\"" + pageCode
                    + "\",\"PageName\":\"页面" + pageCode + "\",\"Url\":\"/PM/" + pageCode + ".aspx\",\"PageDescription\":\"说明\"}" }
            };
            // Leaving operateType out is how ErrorAnswers provokes the wrong-operation-type
            // answer.
            if (operateType != null)
                form["operateType"] = operateType;
            return Site.Post("/Test/DoAction.ashx", new FormUrlEncodedContent(form));
        }

        private static string Request(string query)
        {
            return Site.Get("/Manage/RequestModules.ashx?" + query);
        }

        [Fact]
        public void DoActionPublishesDisablesEnablesAndUnpublishes()
        {
            // The operation types run 1 to publish, 2 to disable, 3 to enable and 0 to unpublish,
            // and each is checked through the module service before the next.
            Assert.Equal("{'success':'true','info':'发布页面成功！'}", DoAction("1", "PM_PA"));
            Assert.Contains("\"ModuleCode\":\"PM_PA\",\"ModuleName\":\"页面PM_PA\",\"BizFullcode\":\"PM\"", Site.Soap("GetModuleByCode", "<moduleCode>PM_PA</moduleCode>"));
            Assert.Equal("{'success':'true','info':'页面已停用！'}", DoAction("2", "PM_PA"));
            Assert.DoesNotContain("PM_PA", Site.Soap("GetScriptPagesByBizcode", "<fullcode>PM</fullcode>"));
            Assert.Equal("{'success':'true','info':'页面已启用！'}", DoAction("3", "PM_PA"));
            Assert.Contains("PM_PA", Site.Soap("GetScriptPagesByBizcode", "<fullcode>PM</fullcode>"));
            Assert.Equal("{'success':'true','info':'取消页面发布成功！'}", DoAction("0", "PM_PA"));
            Assert.Contains("<ExistModuleResult>false</ExistModuleResult>", Site.Soap("ExistModule", "<moduleCode>PM_PA</moduleCode>"));
        }

        [Fact]
        public void RequestModulesReadsByPageCodeAndByBizCode()
        {
            DoAction("1", "PM_RA");
            // svrtype=0 reads a single page by code, and its JSON is carried inside the info
            // string.
            Assert.StartsWith("{'success':'true','info':'{\"ModuleId\":", Request("svrtype=0&code=PM_RA&serviceurl=" + Service));
            Assert.Contains("\"ModuleName\":\"页面PM_RA\"", Request("svrtype=0&code=PM_RA&serviceurl=" + Service));
            // svrtype=1 lists the pages of biz code PM: PM_TASK must come before the newly
            // published PM_RA, and the anchors make the regex cover the whole answer.
            Assert.Matches("^\\{'success':'true','info':'\\{\"Pages\":\\[.*\"ModuleCode\":\"PM_TASK\".*\"ModuleCode\":\"PM_RA\".*\\}'\\}$", Request("svrtype=1&code=PM&serviceurl=" + Service));
            DoAction("1", "PM_O'K");
            // Because the answer wraps info in single quotes, the quote in the name of PM_O'K
            // comes back escaped as \'.
            Assert.Contains("\"ModuleName\":\"页面PM_O\\'K\"", Request("svrtype=0&code=PM_O'K&serviceurl=" + Service));
        }

        [Fact]
        public void ErrorAnswers()
        {
            Assert.Equal("{'success':'false','info':'操作类型不正确'}", DoAction(null, "PM_X"));
            Assert.Equal("{'success':'false','info':'页面编码不正确！'}", DoAction("2", ""));
            // A service URL that does not exist still gets a success=false message rather than an
            // HTTP error.
            Assert.Equal("{'success':'false','info':'发布页面内部发生错误，具体错误看错误日志！'}", DoAction("1", "PM_X", Site.Url + "/WebServices/Missing.asmx"));
            // RequestModules checks its parameters one at a time: a missing serviceurl, code or
            // svrtype each gives its own message, even when the other two are present.
            Assert.Equal("{'success':'false','info':'服务地址错误不正确!'}", Request("code=PM&svrtype=1"));
            Assert.Equal("{'success':'false','info':'传入Code参数不正确!'}", Request("svrtype=1&serviceurl=" + Service));
            Assert.Equal("{'success':'false','info':'服务类型参数不正确!'}", Request("code=PM&serviceurl=" + Service));
            // The text after the colon is the failure message of the remote call, so only the
            // prefix is fixed.
            Assert.StartsWith("{'success':'false','info':'获取远程服务信息失败：", Request("svrtype=0&code=PM&serviceurl=" + Site.Url + "/WebServices/Missing.asmx"));
        }
    }
}
