// Stand-in for the platform's data layer: one XML file per stored type in the web root's App_Data/
// (App_Data/<TypeName>.xml, as XmlSerializer writes a List of that type), read at first use.
// Changes are kept in memory while the site runs; the files are not written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using VALRELIO.Runtime.Biz.Query;

namespace VALRELIO.Runtime.DataObject.Entity
{
    public static class EntityStore<T>
    {
        private static List<T> items;

        /// <summary>the stored entities; lock on it to change them</summary>
        public static List<T> Items
        {
            get
            {
                lock (typeof(EntityStore<T>))
                {
                    if (items == null)
                    {
                        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", typeof(T).Name + ".xml");
                        using (FileStream stream = File.OpenRead(file))
                        {
                            items = (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
                        }
                    }
                    return items;
                }
            }
        }

        public static List<T> Find(Criteria criteria)
        {
            lock (Items)
            {
                return Criteria.Apply(criteria, Items);
            }
        }
    }
}
