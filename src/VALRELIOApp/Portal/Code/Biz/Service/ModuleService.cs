/*
 * Registers, soft-deletes and enables portal modules by editing the shared list
 * EntityStore<Module>.Items while holding a lock on that list. When asked, it also renames the
 * menu items in EntityStore<MenuDTO>.Items that link to a registered module. GetModuleByCode,
 * ChangeModuleStatus and DeleteModuleByCode ignore records already flagged Deleted. RegistModule
 * does not ignore them: it revives such a record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.Entities;
using VALRELIO.Portal.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Services.Common.Entities;
using VALRELIO.Services.Common.Services;

namespace VALRELIO.Portal.Biz.Service
{
    public class ModuleService : BizService<Module>, IModuleService
    {
        public Module GetModuleByCode(string moduleCode)
        {
            // A soft-deleted module is invisible here. If several live modules share a code, the
            // first in list order wins.
            return GetEntityList(new Criteria().SetFilter(Filter.Equal("ModuleCode", moduleCode) & Filter.Equal("Deleted", false))).FirstOrDefault();
        }

        public bool RegistModule(string bizFullCode, string moduleCode, string moduleName, string url, string description, bool isSyncMenu)
        {
            // The category must already exist. An unknown full code throws before the module list
            // is touched.
            ModuleTree category = ServiceFactory.GetService<IModuleTreeService>().GetEntityList(new Criteria().SetFilter(Filter.Equal("FullCode", bizFullCode))).FirstOrDefault();
            if (category == null)
            {
                throw new Exception("业务目录[" + bizFullCode + "]不存在");
            }
            List<Module> modules = EntityStore<Module>.Items;
            lock (modules)
            {
                // This search ignores Deleted, unlike GetModuleByCode. Registering a deleted code
                // therefore revives that same record and keeps its ModuleId, instead of adding a
                // second record.
                Module module = modules.FirstOrDefault(m => m.ModuleCode == moduleCode);
                if (module == null)
                {
                    // The new id is the current maximum plus one: ids 3 and 7 give 8, and an empty
                    // list gives default 0 + 1 = 1. OrderNo is count + 1, which places the module
                    // last. Both values are computed while the lock is held.
                    module = new Module { ModuleId = modules.Select(m => m.ModuleId).DefaultIfEmpty().Max() + 1, ModuleCode = moduleCode, OrderNo = modules.Count + 1 };
                    modules.Add(module);
                }
                module.BizFullcode = bizFullCode;
                module.ModuleName = moduleName;
                module.LinkUrl = url;
                module.ModuleCategory = category;
                module.Enabled = true;
                module.Deleted = false;
            }
            if (isSyncMenu)
            {
                List<MenuDTO> menus = EntityStore<MenuDTO>.Items;
                lock (menus)
                {
                    // Every item in every menu whose ModuleCode matches takes the new name, at any
                    // depth. The menus' root nodes are not searched, because AllItems excludes
                    // them.
                    foreach (MenuItemDTO item in menus.SelectMany(m => m.MenuItem.AllItems()).Where(i => i.ModuleCode == moduleCode))
                    {
                        item.Name = moduleName;
                    }
                }
            }
            // Every path that completes returns true. An unknown category surfaces as an
            // exception, not as false.
            return true;
        }

        public int DeleteModuleByCode(string moduleCode)
        {
            List<Module> modules = EntityStore<Module>.Items;
            lock (modules)
            {
                // Only modules not yet deleted are counted. With one record, deleting the same
                // code twice returns 1 and then 0.
                List<Module> deleted = modules.Where(m => m.ModuleCode == moduleCode && !m.Deleted).ToList();
                deleted.ForEach(m => m.Deleted = true);
                return deleted.Count;
            }
        }

        public void ChangeModuleStatus(string moduleCode, bool isEnable)
        {
            List<Module> modules = EntityStore<Module>.Items;
            lock (modules)
            {
                // Soft-deleted modules keep their old Enabled value. An unknown code changes
                // nothing and reports nothing.
                modules.Where(m => m.ModuleCode == moduleCode && !m.Deleted).ToList().ForEach(m => m.Enabled = isEnable);
            }
        }
    }

    /// <summary>
    /// Adds nothing beyond BizService&lt;Banner&gt;; BannerUIController reaches it through
    /// IBannerService.
    /// </summary>
    public class BannerService : BizService<Banner>, IBannerService
    {
    }
}
