// Stand-ins for small platform pieces: the exception log, multilingual text, the page resource control
// and the resource strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Web.UI;

namespace VALRELIO.Runtime.Common.Logging
{
    public interface IGTPLog
    {
        void WriteExceptionLog(Exception ex);
    }

    public class StandardErrorLog : IGTPLog
    {
        public void WriteExceptionLog(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }

    public static class VALRELIOLogManager
    {
        public static T GetLogger<T>() where T : class
        {
            return new StandardErrorLog() as T;
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Model
{
    /// <summary>a text in several languages, one value a culture</summary>
    public class MultilingualField
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void SetValue(CultureInfo culture, string value)
        {
            values[culture.Name] = value;
        }

        public string GetValue(CultureInfo culture)
        {
            string value;
            return values.TryGetValue(culture.Name, out value) ? value : null;
        }
    }
}

namespace VALRELIO.Runtime.WebControls
{
    /// <summary>the platform's script and style manager; renders nothing here</summary>
    public class ResourceManager : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}

namespace VALRELIO.Services.Lang
{
    public class ResxResourceString
    {
        public ResxResourceString(Assembly assembly)
        {
        }

        public ResxResourceString(string assemblyName)
        {
        }
    }

    public class DbResourceString
    {
        public DbResourceString(string domainId)
        {
        }
    }
}
