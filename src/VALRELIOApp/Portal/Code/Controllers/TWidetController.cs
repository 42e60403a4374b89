/*
 * Looks up a widget instance's settings by widget id and instance id together. When no pair
 * matches, it returns a placeholder with IsError set instead of null.
 */
using System.Linq;
using VALRELIO.Portal.DTO;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Portal.Controllers
{
    /// <summary>
    /// 组件控制器
    /// </summary>
    public class TWidetController
    {
        /// <summary>组件实例的设置，没有该实例时IsError</summary>
        public WidgetInstanceInfo GetInstanceSetting(long widgetId, long instanceId)
        {
            // The fallback has zero ids and null Settings; only IsError tells it apart from a real
            // record.
            return EntityStore<WidgetInstanceInfo>.Find(new Criteria().SetFilter(Filter.Equal("WidgetId", widgetId) & Filter.Equal("InstanceId", instanceId))).FirstOrDefault()
                ?? new WidgetInstanceInfo { IsError = true };
        }
    }
}
