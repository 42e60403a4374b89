/*
 * Holds the portal's shared access points. BannerDataSource returns the banner list from
 * IBannerService. Res, ModulesRes and DbRes each expose a static Str object for localized strings,
 * drawn from this assembly, from a named module assembly, or from a database resource domain.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using VALRELIO.Services.Lang;
using VALRELIO.Portal.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Portal.Entities;


namespace VALRELIO.Portal.Web
{
    public class BannerDataSource
    {

        /// <summary>
        /// 轮播图片服务
        /// </summary>
        private IBannerService service = null;

        public BannerDataSource()
        {
            // The service is resolved once per instance, and GetList reuses it.
            service = ServiceFactory.GetService<IBannerService>();
        }
        /// <summary>
        /// 获取图片列表
        /// </summary>
        /// <returns>图片列表</returns>
        public System.Collections.Generic.IList<Banner> GetList()
        {
            // Passes null to GetEntityList and returns whatever list the service gives back.
            return service.GetEntityList(null);
        }
    }
    /// <summary>
    /// 公共资源类
    /// </summary>
    public class Res
    {        
        public Res()
        {
        }        
        /// <summary>
        /// Strings come from the assembly that contains Res, which is this web assembly.
        /// </summary>
        public static ResxResourceString Str =new ResxResourceString(typeof(Res).Assembly);
    }

    /// <summary>
    /// 模块资源
    /// 
    /// 模块中资源快速使用类：可快速定义资源dll类，通过class.Str进行使用
    /// </summary>
    public class ModulesRes
    {
        public ModulesRes()
        {
        }

        /// <summary>
        /// 模块资源Dll，默认为DemoApp测试模块
        /// </summary> 
        private static string _myAssemblyResourceName = "VALRELIO.DemoApp.ModulesTest";
        /// <summary>
        /// 资源使用对象，用法：Res.Str.资源名【例：Res.Str.StrOK】
        /// </summary>
        public static ResxResourceString Str = new ResxResourceString(_myAssemblyResourceName);
    }

    /// <summary>
    /// 数据库资源
    /// 
    /// 数据库资源类
    /// </summary>
    public class DbRes
    {
        public DbRes()
        {
        }
        /// <summary>
        /// 数据库资源ID值
        /// </summary>
        private static string _myDbResourceDomainID = "DE3FFCF9-740B-4153-B832-40FCF7E52BA0";
        /// <summary>
        /// 可供使用的对象
        /// </summary>
        public static DbResourceString Str = new DbResourceString(_myDbResourceDomainID);
    }
}
