/*
 * Exposes portal page modules through an ASMX web service that script callers can also reach as
 * JSON. The read methods build a Criteria filter, fetch Module entities through the module service
 * obtained from ServiceFactory, and pass each entity through ConvertModuleMeta to get ModuleMeta
 * DTOs. GetModuleByCode and GetScriptPagesByBizcode serialize their result to a JSON string
 * themselves, while GetPagesByBizcode returns a list that the web service framework serializes.
 * The write methods register, delete or enable modules by handing the work straight to the same
 * service, and the batch variants loop over single-item calls. Each method resolves its own
 * service instance, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using VALRELIO.Portal.Biz.Service;
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.Services;
using Ext.Net;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Portal.Entities;
using VALRELIO.Services.Common.Services;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Services.Common.Entities;

namespace VALRELIO.Portal.Web.WebServices
{
    /// <summary>
    /// ModuleService 
    /// </summary>
    [WebService(Namespace = "http://platform.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    [Serializable]
    [SoapDocumentService(RoutingStyle = SoapServiceRoutingStyle.RequestElement)]
    public class ModuleService : System.Web.Services.WebService
    {
        #region 调用接口，返回数据

        [WebMethod]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public string GetModuleByCode(string moduleCode)
        {
            // The lookup starts from an empty DTO, so when no module matches, the caller receives
            // a serialized empty object rather than null.
            VALRELIO.Portal.Biz.DTO.ModuleMeta tmpModule = new Biz.DTO.ModuleMeta();

            VALRELIO.Portal.Services.IModuleService imodule = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            Criteria ct = new Criteria();

            // Only modules that are neither deleted nor disabled qualify, and if several match,
            // only the first in the returned order is used.
            ct.SetFilter(Filter.Like("ModuleCode", moduleCode) & Filter.Equal("Deleted", false) & Filter.Equal("Enabled", true));

            IList<Module> dataList = imodule.GetEntityList(ct);

            if (dataList != null && dataList.Count > 0)
            {
                tmpModule = ConvertModuleMeta(dataList[0]);
            }

            return JSON.Serialize(tmpModule);
        }



        [WebMethod]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public string GetScriptPagesByBizcode(string fullcode)
        {
            VALRELIO.Portal.Services.IModuleService imodule = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            Criteria ct = new Criteria();

            // Appending % turns the LIKE filter into a prefix match on the business full code, so
            // a fullcode of "01" also picks up pages under "0102". Deleted and disabled modules
            // are excluded.
            ct.SetFilter(Filter.Like("BizFullcode", fullcode + "%") & Filter.Equal("Deleted", false) & Filter.Equal("Enabled", true));

            // The sort on OrderNo keeps the page list in its configured display order.
            ct.AddSort("OrderNo", false);

            IList<Module> dataList = imodule.GetEntityList(ct);

            PageData pd = new PageData();

            // With no matches, Pages stays null and TotalCount stays 0, so the client must handle
            // a null page list.
            if (dataList != null && dataList.Count > 0)
            {
                pd.Pages = new List<Biz.DTO.ModuleMeta>();
                // No paging is applied, so TotalCount always equals the number of converted pages.
                pd.TotalCount = dataList.Count;

                foreach (Module m in dataList)
                {
                    pd.Pages.Add(ConvertModuleMeta(m));
                }
            }

            return JSON.Serialize(pd);
        }

        /// <summary>
        /// Copies a Module entity into the flat ModuleMeta DTO. ModuleCategory is dereferenced
        /// without a check, so every module passed in must have a category. CreateUser and
        /// ModuleType are optional, and their DTO fields keep their defaults when they are null.
        /// </summary>
        private ModuleMeta ConvertModuleMeta(Module m)
        {
            ModuleMeta tmpModule = new Biz.DTO.ModuleMeta();

            tmpModule.BizFullcode = m.BizFullcode;
            tmpModule.ModuleId = m.ModuleId;

            tmpModule.CategoryId = m.ModuleCategory.ID;

            if (m.CreateUser != null)
            {
                tmpModule.CreateUser = m.CreateUser.UserId;
            }

            tmpModule.Deleted = m.Deleted;

            tmpModule.ModuleCode = m.ModuleCode;

            tmpModule.ModuleName = m.ModuleName;

            if (m.ModuleType != null)
            {
                tmpModule.ModuleType = m.ModuleType.ModuleTypeID;
                // Description carries the module type's name, not a description of the module
                // itself.
                tmpModule.Description = m.ModuleType.ModuleTypeName;
            }

            tmpModule.OrderNo = m.OrderNo;
            tmpModule.LinkUrl = m.LinkUrl;
            tmpModule.IsCustom = m.IsCustom;

            tmpModule.Enabled = m.Enabled;

            return tmpModule;
        }


        [WebMethod]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public List<Biz.DTO.ModuleMeta> GetPagesByBizcode(string fullcode)
        {
            VALRELIO.Portal.Services.IModuleService imodule = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            Criteria ct = new Criteria();

            ct.SetFilter(Filter.Like("BizFullcode", fullcode + "%") & Filter.Equal("Deleted", false) & Filter.Equal("Enabled", true));

            ct.AddSort("OrderNo", false);

            IList<Module> dataList = imodule.GetEntityList(ct);

            List<Biz.DTO.ModuleMeta> moduleList = new List<Biz.DTO.ModuleMeta>();

            if (dataList != null && dataList.Count > 0)
            {
                foreach (Module m in dataList)
                {
                    moduleList.Add(ConvertModuleMeta(m));
                }
            }

            return moduleList;
        }


        /// <summary>
        /// Returns the full directory name of the tree node whose FullCode equals the page's
        /// BizFullcode. Unlike the other lookups, this one matches the code exactly and ignores
        /// Deleted and Enabled. A missing page, or a page with no BizFullcode, raises an exception.
        /// A page whose code has no tree node yields an empty string.
        /// </summary>
        [WebMethod]
        public string GetPagePathName(string PageCode)
        {
            try
            {
                string Modulename = "";

                VALRELIO.Portal.Services.IModuleService imodule = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

                IModuleTreeService imodulecategory = ServiceFactory.GetService<IModuleTreeService>();

                Criteria ct = new Criteria();

                ct.SetFilter(Filter.Equal("ModuleCode", PageCode));

                IList<Module> dataList = imodule.GetEntityList(ct);

                if (dataList != null && dataList.Count > 0)
                {

                    if (dataList[0].BizFullcode != null && dataList[0].BizFullcode != "")
                    {

                        IList<VALRELIO.Services.Common.Entities.ModuleTree> moduletreelist = imodulecategory.GetEntityList(new Criteria().SetFilter(Filter.Equal("FullCode", dataList[0].BizFullcode)));

                        if (moduletreelist != null && moduletreelist.Count > 0)
                        {
                            Modulename = moduletreelist[0].FullName;
                        }
                    }
                    else
                    {
                        throw new Exception("pagecode[" + PageCode + "]页面对应的目录信息没有配置");
                    }
                }
                else
                {
                    throw new Exception("没找到pagecode[" + PageCode + "]对应的页面信息");
                }



                return Modulename;
            }
            catch (Exception ex)
            {

                // The two exceptions raised above are caught here too. Callers therefore see this
                // prefix followed by the inner message, with the original kept as InnerException.
                throw new Exception("获取页面编码对应的目录路径时失败" + ex.Message, ex);
            }

        }


        [WebMethod]
        public bool ExistModule(string moduleCode)
        {
            VALRELIO.Portal.Services.IModuleService service = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            var module = service.GetModuleByCode(moduleCode);

            // Existence is decided entirely by whether the service's GetModuleByCode returns
            // non-null.
            return (module != null);
        }

        [WebMethod]
        public bool RegistModules(List<VALRELIO.Portal.Biz.DTO.ModuleMeta> modules)
        {

            // A null or empty list is rejected before any registration happens.
            if (modules == null || modules.Count == 0)
            {
                throw new Exception("传入参数不正确！");
            }

            foreach (var m in modules)
            {
                // Each entry goes through RegistModule, which always passes true as the menu sync
                // flag. The per-item result is ignored, and an exception stops the loop, so later
                // entries are not registered.
                this.RegistModule(m.BizFullcode, m.ModuleCode, m.ModuleName, m.LinkUrl, m.Description);
            }
            // The method returns true whenever the loop finishes, whatever the individual
            // registrations returned.
            return true;
        }

        [WebMethod]
        public bool RegistModuleMenus(List<VALRELIO.Portal.Biz.DTO.ModuleMeta> modules, bool IsSyncMenu)
        {

            if (modules == null || modules.Count == 0)
            {
                throw new Exception("传入参数不正确！");
            }

            foreach (var m in modules)
            {
                // This works like RegistModules, except that the caller's IsSyncMenu is forwarded
                // for every entry.
                this.RegistModuleMenu(m.BizFullcode, m.ModuleCode, m.ModuleName, m.LinkUrl, m.Description, IsSyncMenu);
            }
            return true;
        }

        [WebMethod]
        public bool RegistModule(string bizFullCode, string moduleCode, string moduleName, string url, string description)
        {
            VALRELIO.Portal.Services.IModuleService service = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            // This is equivalent to calling RegistModuleMenu with IsSyncMenu set to true.
            return service.RegistModule(bizFullCode, moduleCode, moduleName, url, description, true);

        }
        [WebMethod]
        public bool RegistModuleMenu(string bizFullCode, string moduleCode, string moduleName, string url, string description, bool IsSyncMenu)
        {
            VALRELIO.Portal.Services.IModuleService service = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            return service.RegistModule(bizFullCode, moduleCode, moduleName, url, description, IsSyncMenu);

        }

        [WebMethod]
        public bool DeleteModule(string moduleCode)
        {
            VALRELIO.Portal.Services.IModuleService service = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();

            // The result is true only when the service reports at least one deleted record, so an
            // unknown code returns false.
            return service.DeleteModuleByCode(moduleCode) > 0;
        }
        [WebMethod]
        public bool DeleteModules(string[] moduleCodes)
        {
            VALRELIO.Portal.Services.IModuleService service = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();
            try
            {
                // Per-code delete counts are discarded, so this returns true even if no code
                // matched. A null array or a failing delete ends up wrapped in the exception
                // below.
                foreach (var item in moduleCodes)
                {
                    service.DeleteModuleByCode(item);
                }

                return true;
            }
            catch (Exception ex)
            {

                throw new Exception("删除页面信息发生错误", ex);
            }
        }

        [WebMethod]
        public bool ChangeModules(string[] moduleCodes, bool isEnable)
        {
            VALRELIO.Portal.Services.IModuleService service = ServiceFactory.GetService<VALRELIO.Portal.Services.IModuleService>();
            try
            {
                // Each code is switched to isEnable in turn. The loop stops at the first failure,
                // which is rethrown wrapped.
                foreach (var item in moduleCodes)
                {
                    service.ChangeModuleStatus(item, isEnable);
                }

                return true;
            }
            catch (Exception ex)
            {

                throw new Exception("删除页面信息发生错误", ex);
            }
        }

        /// <summary>
        /// This is the JSON shape returned by GetScriptPagesByBizcode: the converted pages plus
        /// their count.
        /// </summary>
        public class PageData
        {
            public List<Biz.DTO.ModuleMeta> Pages { get; set; }

            public int TotalCount { get; set; }
        }
        #endregion
    }
}
