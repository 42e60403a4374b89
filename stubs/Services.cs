// Stand-in for the platform's service layer: ServiceFactory creates the class that implements a service
// interface; BizService reads its entities from the App_Data store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.DataObject.Entity;

namespace VALRELIO.Runtime.Biz
{
    public interface IBizService<T>
    {
        IList<T> GetEntityList(Criteria criteria);
    }
}

namespace VALRELIO.Runtime.Biz.Service
{
    public class BizService<T> : VALRELIO.Runtime.Biz.IBizService<T>
    {
        public IList<T> GetEntityList(Criteria criteria)
        {
            return EntityStore<T>.Find(criteria);
        }
    }

    public static class ServiceFactory
    {
        public static T GetService<T>()
        {
            return (T)Activator.CreateInstance(Implementation<T>.Type);
        }

        /// <summary>the class that implements T, found once</summary>
        private static class Implementation<T>
        {
            public static readonly Type Type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .First(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
