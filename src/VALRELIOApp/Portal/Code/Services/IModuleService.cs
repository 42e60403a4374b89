/*
 * Contract for module registration. ModuleService implements it, and PageService resolves it
 * through ServiceFactory. On top of IBizService<Module> it adds lookup, registration, deletion and
 * enable/disable by module code. IBannerService adds nothing to IBizService<Banner>.
 */
using VALRELIO.Portal.Entities;
using VALRELIO.Runtime.Biz;

namespace VALRELIO.Portal.Services
{
    /// <summary>
    /// 模块注册服务
    /// </summary>
    public interface IModuleService : IBizService<Module>
    {
        /// <summary>未删除的该编码模块，没有时为null</summary>
        Module GetModuleByCode(string moduleCode);

        /// <summary>新增或更新模块；isSyncMenu时链接该模块的菜单项同步名称</summary>
        bool RegistModule(string bizFullCode, string moduleCode, string moduleName, string url, string description, bool isSyncMenu);

        /// <summary>删除该编码的模块，返回删除的个数</summary>
        int DeleteModuleByCode(string moduleCode);

        /// <summary>
        /// Sets Enabled on modules with this code; ModuleService skips soft-deleted ones and
        /// ignores unknown codes.
        /// </summary>
        void ChangeModuleStatus(string moduleCode, bool isEnable);
    }

    /// <summary>
    /// 轮播图片服务
    /// </summary>
    public interface IBannerService : IBizService<Banner>
    {
    }
}
