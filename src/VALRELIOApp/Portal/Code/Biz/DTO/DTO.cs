/*
 * Data shapes for the portal: module metadata sent to the remote module service, list-designer
 * fields, portal frames, banners and menus. A MenuDTO holds one root MenuItemDTO, and the
 * ChildItem lists under it form the menu tree. AllItems flattens that tree depth-first, so a
 * parent always comes before its descendants.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Portal.Entities;

namespace VALRELIO.Portal.Biz.DTO
{
    /// <summary>
    /// 模块（页面）信息，模块服务对外交换用
    /// </summary>
    public class ModuleMeta
    {
        /// <summary>
        /// PageService.RegisterPage fills only BizFullcode, ModuleCode, ModuleName, LinkUrl and
        /// Description; the other members are sent with their default values, such as 0 and false.
        /// </summary>
        public long ModuleId { get; set; }
        public string ModuleCode { get; set; }
        public string ModuleName { get; set; }
        public string BizFullcode { get; set; }
        public long CategoryId { get; set; }
        public long CreateUser { get; set; }
        public long ModuleType { get; set; }
        public string Description { get; set; }
        public int OrderNo { get; set; }
        public string LinkUrl { get; set; }
        public bool IsCustom { get; set; }
        public bool Enabled { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// 数据列表设计器的字段
    /// </summary>
    public class Field
    {
        public string name { get; set; }
        public string showName { get; set; }
        public string type { get; set; }
        public int width { get; set; }
        public bool isUsed { get; set; }
    }

    /// <summary>
    /// 门户主页（框架）
    /// </summary>
    public class FrameInfoDTO
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public int OrderNo { get; set; }
        public string Type { get; set; }
        public bool HideBanner { get; set; }
        public bool Released { get; set; }
        public long Creator { get; set; }
        public long BannerID { get; set; }
        /// <summary>
        /// PageService finds a frame's menu by passing this value to MenuUIController.Load.
        /// </summary>
        public long MenuID { get; set; }
    }

    /// <summary>
    /// Adds no members of its own. BannerUIController fills it by copying each Banner property
    /// through reflection.
    /// </summary>
    public class BannerInfoDTO : Banner
    {
    }

    /// <summary>
    /// 菜单：MenuItem为根节点，其子节点为一级菜单（PID为"0"）
    /// </summary>
    public class MenuDTO
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public long Creator { get; set; }
        /// <summary>
        /// The root is not itself a menu entry. AllItems on it yields only its descendants, so the
        /// root's own fields never reach the generated scripts.
        /// </summary>
        public MenuItemDTO MenuItem { get; set; }
    }

    public class MenuItemDTO
    {
        public string ID { get; set; }
        /// <summary>
        /// Per the summary above, first-level items have PID "0". GetMakeMenuScript writes PID and
        /// ID into SQL without quotes.
        /// </summary>
        public string PID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string FullCode { get; set; }
        public bool IsLeaf { get; set; }
        public int Order { get; set; }
        public int Level { get; set; }
        public bool IsFastMenu { get; set; }
        public bool IsCategory { get; set; }
        /// <summary>菜单项链接的模块编码</summary>
        public string ModuleCode { get; set; }
        /// <summary>
        /// This list starts out empty so that AllItems can recurse without null checks. If it is
        /// set to null, AllItems throws.
        /// </summary>
        public List<MenuItemDTO> ChildItem { get; set; } = new List<MenuItemDTO>();

        /// <summary>全部下级菜单项，父项在子项之前</summary>
        public IEnumerable<MenuItemDTO> AllItems()
        {
            // Pre-order walk: children A (with child A1) and B give A, A1, B. The sequence is
            // lazy, so each enumeration walks the tree as it is at that moment.
            return ChildItem.SelectMany(c => new[] { c }.Concat(c.AllItems()));
        }
    }
}
