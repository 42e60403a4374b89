/*
 * Connects the portal to a remote module web service and generates SQL scripts for a frame's menu.
 * The publish, query, unregister and status calls each build a new SOAP client for the given
 * server URL. RegisterPage first maps each PageInfo to a ModuleMeta in the current culture. The
 * script methods find the frame's menu through FrameUIController and then MenuUIController, walk
 * its items with AllItems, and resolve module codes through the local IModuleService. Values enter
 * the SQL as text: Literal quotes strings, and Flag writes booleans as 1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.Biz.WebUI.Manage.FrameManage;
using VALRELIO.Portal.Biz.WebUI.Manage.MenuManage;
using VALRELIO.Portal.Entities;
using VALRELIO.Portal.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Portal.Service
{
    /// <summary>
    /// In ChangePagestatus only Enabled maps to true; any other value disables.
    /// </summary>
    public enum EnumPagestus
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// 发布到模块服务的页面
    /// </summary>
    public class PageInfo
    {
        public string BizFullCode { get; set; }
        public string PageCode { get; set; }
        public MultilingualField PageName { get; set; }
        public MultilingualField PageDescription { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// 页面服务：在远程模块服务（ModuleService.asmx）上发布、查询页面，生成门户脚本
    /// </summary>
    public interface IPageService
    {
        string GetPageByCode(string serverUrl, string pageCode);
        string GetPagesByFullcode(string serverUrl, string fullCode);
        bool RegisterPage(string serverUrl, List<PageInfo> pages, bool isSyncMenu);
        bool UnRegisterPage(string serverUrl, string[] pageCodes);
        bool ChangePagestatus(string serverUrl, string[] pageCodes, EnumPagestus status);
        string GetMakeMenuScript(long frameId, bool isDeleteAll);
        string MakePortalPageScript(long frameId, bool isDeleteAll);
    }

    /// <summary>
    /// Forwards to ServiceFactory.GetService and adds nothing.
    /// </summary>
    public static class PortalServiceFactory
    {
        public static T GetService<T>()
        {
            return ServiceFactory.GetService<T>();
        }
    }

    public class PageService : IPageService
    {
        public string GetPageByCode(string serverUrl, string pageCode)
        {
            // Each call builds a new client bound to serverUrl. The result is the string the
            // remote service returns.
            return new ModuleServiceClient(serverUrl).GetModuleByCode(pageCode);
        }

        public string GetPagesByFullcode(string serverUrl, string fullCode)
        {
            return new ModuleServiceClient(serverUrl).GetScriptPagesByBizcode(fullCode);
        }

        public bool RegisterPage(string serverUrl, List<PageInfo> pages, bool isSyncMenu)
        {
            // Names and descriptions are resolved in the current thread's culture at call time. A
            // null pages list throws here, before any request is sent.
            ModuleMeta[] modules = pages.Select(p => new ModuleMeta
            {
                BizFullcode = p.BizFullCode,
                ModuleCode = p.PageCode,
                ModuleName = p.PageName.GetValue(CultureInfo.CurrentCulture),
                LinkUrl = p.Url,
                Description = p.PageDescription.GetValue(CultureInfo.CurrentCulture)
            }).ToArray();
            // All pages go out in one request, and the returned flag is what the remote service
            // reports.
            return new ModuleServiceClient(serverUrl).RegistModuleMenus(modules, isSyncMenu);
        }

        public bool UnRegisterPage(string serverUrl, string[] pageCodes)
        {
            return new ModuleServiceClient(serverUrl).DeleteModules(pageCodes);
        }

        public bool ChangePagestatus(string serverUrl, string[] pageCodes, EnumPagestus status)
        {
            return new ModuleServiceClient(serverUrl).ChangeModules(pageCodes, status == EnumPagestus.Enabled);
        }

        /// <summary>主页菜单的菜单项插入脚本，父项在子项之前</summary>
        public string GetMakeMenuScript(long frameId, bool isDeleteAll)
        {
            // If the frame id is unknown, the frame Load returns null and LoadMenu throws when it
            // reads MenuID. An unknown menu id leaves menu null, and menu.ID or menu.MenuItem
            // below then throws.
            MenuDTO menu = LoadMenu(frameId);
            StringBuilder script = new StringBuilder();
            if (isDeleteAll)
            {
                // A single delete goes before all inserts, so rerunning the script replaces the
                // menu's items instead of duplicating them.
                script.AppendLine("delete from T_PTL_MENU_ITEM where F_MENU=" + menu.ID + ";");
            }
            IModuleService modules = ServiceFactory.GetService<IModuleService>();
            // Parents come before children, so when the script runs in order, each F_PID row has
            // already been inserted. The root node itself is not written.
            foreach (MenuItemDTO item in menu.MenuItem.AllItems())
            {
                // Items without a module code get F_MODULE null without a lookup. A code whose
                // module is missing or soft-deleted also gives null.
                Module module = item.ModuleCode == null ? null : modules.GetModuleByCode(item.ModuleCode);
                script.AppendLine("Insert into T_PTL_MENU_ITEM(F_ID,F_PID,F_NAME,F_CODE,F_FULL_CODE,F_IS_LEAF,F_ORDER_NO,F_LEVEL,F_IS_FASTMENU,F_ISCATEGORY,F_FASTMENU_ORDER,F_MODULE,F_MENU)");
                // ID and PID are written as they are, without quotes, and F_FASTMENU_ORDER is
                // always 0. Example: item 12 under PID 0, named Home, leaf, order 1, level 1,
                // module 5, in menu 3, gives values(12,0,'Home','home','home',1,1,1,0,0,0,5,3);
                script.AppendLine("values(" + string.Join(",", item.ID, item.PID, Literal(item.Name), Literal(item.Code), Literal(item.FullCode),
                    Flag(item.IsLeaf), item.Order, item.Level, Flag(item.IsFastMenu), Flag(item.IsCategory), 0,
                    module == null ? "null" : module.ModuleId.ToString(), menu.ID) + ");");
            }
            return script.ToString();
        }

        /// <summary>主页菜单链接的模块的插入脚本</summary>
        public string MakePortalPageScript(long frameId, bool isDeleteAll)
        {
            StringBuilder script = new StringBuilder();
            IModuleService modules = ServiceFactory.GetService<IModuleService>();
            // Each distinct non-null module code is handled once, in order of first appearance,
            // even if several items link to it. Codes are compared case-sensitively.
            foreach (string code in LoadMenu(frameId).MenuItem.AllItems().Select(i => i.ModuleCode).Where(c => c != null).Distinct())
            {
                Module module = modules.GetModuleByCode(code);
                // Codes without a live module are skipped, so neither a delete nor an insert is
                // emitted for them.
                if (module == null)
                {
                    continue;
                }
                if (isDeleteAll)
                {
                    // Each delete targets one module code and sits just before that module's
                    // insert, unlike the menu script's single leading delete.
                    script.AppendLine("delete from T_PTL_MODULE where F_MODULE_CODE=" + Literal(code) + ";");
                }
                script.AppendLine("Insert into T_PTL_MODULE(F_MODULE_ID,F_MODULE_CODE,F_MODULE_NAME,F_BIZ_FULLCODE,F_LINK_URL,F_ORDER_NO,F_IS_CUSTOM,F_ENABLED,F_DELETED)");
                // ModuleId here is the same number GetMakeMenuScript writes into F_MODULE, which
                // links the rows of the two scripts.
                script.AppendLine("values(" + string.Join(",", module.ModuleId, Literal(module.ModuleCode), Literal(module.ModuleName), Literal(module.BizFullcode),
                    Literal(module.LinkUrl), module.OrderNo, Flag(module.IsCustom), Flag(module.Enabled), Flag(module.Deleted)) + ");");
            }
            return script.ToString();
        }

        private static MenuDTO LoadMenu(long frameId)
        {
            // Two chained lookups: the frame by id, then the menu named by that frame's MenuID.
            return new MenuUIController().Load(new FrameUIController().Load(frameId).MenuID);
        }

        private static string Literal(string value)
        {
            // Wraps the value in single quotes and doubles any quote inside it, so it's becomes
            // 'it''s'. Null becomes the unquoted keyword null.
            return value == null ? "null" : "'" + value.Replace("'", "''") + "'";
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }

    /// <summary>
    /// 模块服务（ModuleService.asmx）的SOAP客户端
    /// </summary>
    [WebServiceBinding(Name = "ModuleServiceSoap", Namespace = Ns)]
    public class ModuleServiceClient : SoapHttpClientProtocol
    {
        /// <summary>
        /// This namespace is used for the binding and to build each SOAPAction, for example Ns +
        /// "GetModuleByCode". The service must declare the same namespace, or the calls fail.
        /// </summary>
        private const string Ns = "http://platform.example/";

        public ModuleServiceClient(string url)
        {
            // Url is the endpoint that every Invoke call below is sent to.
            Url = url;
        }

        [SoapDocumentMethod(Ns + "GetModuleByCode", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetModuleByCode(string moduleCode)
        {
            // Invoke returns the response values as an array; element 0 is the method's return
            // value, cast here to string.
            return (string)Invoke("GetModuleByCode", new object[] { moduleCode })[0];
        }

        [SoapDocumentMethod(Ns + "GetScriptPagesByBizcode", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public string GetScriptPagesByBizcode(string fullcode)
        {
            return (string)Invoke("GetScriptPagesByBizcode", new object[] { fullcode })[0];
        }

        [SoapDocumentMethod(Ns + "RegistModuleMenus", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool RegistModuleMenus(ModuleMeta[] modules, bool IsSyncMenu)
        {
            // The XML serializer sends each ModuleMeta as its public read/write properties.
            return (bool)Invoke("RegistModuleMenus", new object[] { modules, IsSyncMenu })[0];
        }

        [SoapDocumentMethod(Ns + "DeleteModules", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool DeleteModules(string[] moduleCodes)
        {
            return (bool)Invoke("DeleteModules", new object[] { moduleCodes })[0];
        }

        [SoapDocumentMethod(Ns + "ChangeModules", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public bool ChangeModules(string[] moduleCodes, bool isEnable)
        {
            return (bool)Invoke("ChangeModules", new object[] { moduleCodes, isEnable })[0];
        }
    }
}
