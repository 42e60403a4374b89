/*
 * Entities for portal modules, module types and banners. ModuleService keeps Module records in
 * EntityStore<Module>.Items, and PageService turns them into T_PTL_MODULE insert statements.
 * Banner is read through IBannerService and copied property by property into BannerInfoDTO.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Services.Common.Entities;

namespace VALRELIO.Portal.Entities
{
    /// <summary>
    /// 模块（门户页面）
    /// </summary>
    public class Module
    {
        /// <summary>
        /// RegistModule assigns this as the current maximum plus one. PageService writes it both to
        /// F_MODULE_ID and to the F_MODULE column of menu items.
        /// </summary>
        public long ModuleId { get; set; }
        public string ModuleCode { get; set; }
        public string ModuleName { get; set; }
        public string BizFullcode { get; set; }
        public string LinkUrl { get; set; }
        public int OrderNo { get; set; }
        public bool IsCustom { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Soft-delete flag: records stay in the list, GetModuleByCode skips them, and RegistModule
        /// clears the flag again.
        /// </summary>
        public bool Deleted { get; set; }
        /// <summary>模块所属目录</summary>
        public ModuleTree ModuleCategory { get; set; }
        /// <summary>
        /// Here these are objects, whereas ModuleMeta carries CreateUser and ModuleType as long
        /// values.
        /// </summary>
        public User CreateUser { get; set; }
        public ModuleType ModuleType { get; set; }
    }

    /// <summary>
    /// 模块类型
    /// </summary>
    public class ModuleType
    {
        public long ModuleTypeID { get; set; }
        public string ModuleTypeName { get; set; }
    }

    /// <summary>
    /// 轮播图片（门户Banner）
    /// </summary>
    public class Banner
    {
        /// <summary>
        /// BannerUIController copies every property of this class by reflection, so a settable
        /// property added here reaches BannerInfoDTO without further code.
        /// </summary>
        public long ID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public int Height { get; set; }
        public string LogoImgUrl { get; set; }
        public int LogoWidth { get; set; }
        public int LogoHeight { get; set; }
        public int LogoTop { get; set; }
        public int LogoLeft { get; set; }
        public string BgImgUrl { get; set; }
        public string LeftBgImgUrl { get; set; }
        public string RightBgImgUrl { get; set; }
        public int RightBgWidth { get; set; }
        public long Creator { get; set; }
    }
}
