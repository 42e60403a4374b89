// Stand-in for the platform's query objects: filters and sorts evaluated in memory on entity properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VALRELIO.Runtime.Biz.Query
{
    public class Filter
    {
        private readonly Func<object, bool> match;

        private Filter(Func<object, bool> match)
        {
            this.match = match;
        }

        internal static object Read(object entity, string property)
        {
            return entity.GetType().GetProperty(property).GetValue(entity, null);
        }

        /// <summary>SQL LIKE: % stands for any run of characters</summary>
        public static Filter Like(string property, string pattern)
        {
            Regex regex = new Regex("^" + string.Join(".*", pattern.Split('%').Select(Regex.Escape)) + "$", RegexOptions.Singleline);
            return new Filter(e => Read(e, property) is string s && regex.IsMatch(s));
        }

        public static Filter Equal(string property, object value)
        {
            return new Filter(e => Equals(Read(e, property), value));
        }

        public static Filter operator &(Filter left, Filter right)
        {
            return new Filter(e => left.match(e) && right.match(e));
        }

        internal bool Matches(object entity)
        {
            return match(entity);
        }
    }

    public class Criteria
    {
        private Filter filter;
        private readonly List<KeyValuePair<string, bool>> sorts = new List<KeyValuePair<string, bool>>();

        public Criteria SetFilter(Filter filter)
        {
            this.filter = filter;
            return this;
        }

        public void AddSort(string property, bool descending)
        {
            sorts.Add(new KeyValuePair<string, bool>(property, descending));
        }

        /// <summary>the entities that pass the filter, in the sort order; a null criteria passes all</summary>
        internal static List<T> Apply<T>(Criteria criteria, IEnumerable<T> entities)
        {
            if (criteria == null)
                return entities.ToList();
            IEnumerable<T> result = entities.Where(e => criteria.filter == null || criteria.filter.Matches(e));
            foreach (var sort in Enumerable.Reverse(criteria.sorts)) // stable sorts, last key first
            {
                var by = sort;
                result = by.Value ? result.OrderByDescending(e => Filter.Read(e, by.Key)) : result.OrderBy(e => Filter.Read(e, by.Key));
            }
            return result.ToList();
        }
    }
}
