/*
 * Shapes for widget output and for stored widget-instance settings. TWidetController returns
 * WidgetInstanceInfo and marks a missing instance through IsError.
 */
using System.Collections.Generic;

namespace VALRELIO.Portal.DTO
{
    /// <summary>
    /// 组件输出的数据及其样式文件
    /// </summary>
    public class WidgetDisplayInfo<T>
    {
        public List<T> data { get; set; }
        /// <summary>
        /// cssFiles starts as an empty list, while data has no initializer and stays null until
        /// assigned.
        /// </summary>
        public List<string> cssFiles { get; set; } = new List<string>();
    }

    /// <summary>
    /// 组件实例的设置
    /// </summary>
    public class WidgetInstanceInfo
    {
        public long WidgetId { get; set; }
        public long InstanceId { get; set; }
        public string Settings { get; set; }
        /// <summary>没有该组件实例</summary>
        public bool IsError { get; set; }
    }
}
