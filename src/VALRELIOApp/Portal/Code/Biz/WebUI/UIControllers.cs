/*
 * Loads a portal frame, menu or banner by numeric ID and gives null when none matches. Frames and
 * menus are read straight from their EntityStore. Banners go through IBannerService and are copied
 * into a new BannerInfoDTO. PageService chains the frame and menu loads to find the menu of a
 * frame.
 */
using System.Linq;
using System.Reflection;
using VALRELIO.Portal.Biz.DTO;
using VALRELIO.Portal.Entities;
using VALRELIO.Portal.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Portal.Biz.WebUI.Manage.FrameManage
{
    public class FrameUIController
    {
        public FrameInfoDTO Load(long id)
        {
            return EntityStore<FrameInfoDTO>.Find(new Criteria().SetFilter(Filter.Equal("ID", id))).FirstOrDefault();
        }
    }
}

namespace VALRELIO.Portal.Biz.WebUI.Manage.MenuManage
{
    public class MenuUIController
    {
        public MenuDTO Load(long id)
        {
            return EntityStore<MenuDTO>.Find(new Criteria().SetFilter(Filter.Equal("ID", id))).FirstOrDefault();
        }
    }
}

namespace VALRELIO.Portal.Biz.WebUI.Manage.BannerManage
{
    public class BannerUIController
    {
        public BannerInfoDTO Load(long id)
        {
            Banner banner = ServiceFactory.GetService<IBannerService>().GetEntityList(new Criteria().SetFilter(Filter.Equal("ID", id))).FirstOrDefault();
            if (banner == null)
            {
                return null;
            }
            BannerInfoDTO dto = new BannerInfoDTO();
            // Copies each public Banner property onto the DTO; the DTO has the same properties
            // because it derives from Banner. All of them are value types or strings, so setting
            // properties on the copy leaves the stored banner unchanged.
            foreach (PropertyInfo property in typeof(Banner).GetProperties())
            {
                property.SetValue(dto, property.GetValue(banner, null), null);
            }
            return dto;
        }
    }
}
