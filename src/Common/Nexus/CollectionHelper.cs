/*
 * Builds lookup dictionaries from a sequence using a key selector delegate: one value per key, a
 * list of values per key, or a sorted array per key, optionally skipping values that fail a
 * filter. ExtractAny removes and returns an arbitrary element of a HashSet. Keys follow
 * Dictionary's rules, so a null key throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Nexus
{
    public static class CollectionHelper
    {
        public delegate K KeySelector<K,V>(V val);
        public delegate bool ValueFilter<V>(V val);

        public static Dictionary<K,V> CreateSingleMap<K,V>(IEnumerable<V> values,KeySelector<K,V> KeySelector)
        {
            var ret=new Dictionary<K,V>();
            foreach(var val in values)
            {
                var key=KeySelector(val);
                // A duplicate key throws instead of being overwritten, so each key maps to exactly
                // one input value.
                if(ret.ContainsKey(key))
                    throw new Exception("the map already contains key "+key);
                ret.Add(key,val);
            }
            return ret;
        }

        public static Dictionary<K,List<V>> CreateMultiMap<K,V>(IEnumerable<V> values,KeySelector<K,V> Selector)
        {
            var ret=new Dictionary<K,List<V>>();
            foreach(var val in values)
            {
                List<V> list;
                var key=Selector(val);
                // The first value seen for a key creates its list, and values keep their input
                // order.
                if(!ret.TryGetValue(key,out list))
                    ret.Add(key,list=new List<V>());
                list.Add(val);
            }
            return ret;
        }
        public static Dictionary<K,V[]> CreateMapArray<K,V>(IEnumerable<V> values,KeySelector<K,V> Selector,System.Comparison<V>  SortSelector)
        {
            // This overload keeps every value and only groups and sorts them.
            return CreateMapArray<K,V>(values,Selector,val=>true,SortSelector);
        }
        public static Dictionary<K,V[]> CreateMapArray<K,V>(IEnumerable<V> values,KeySelector<K,V> Selector,ValueFilter<V> Filter,System.Comparison<V> SortSelector)
        {
            var map=new Dictionary<K,List<V>>();
            foreach(var kit in values)
            {
                if(!Filter(kit))
                    continue;

                List<V> stash;
                var key=Selector(kit);
                if(!map.TryGetValue(key,out stash))
                    map.Add(key,stash=new List<V>());
                stash.Add(kit);
            }
            var ret=new Dictionary<K,V[]>();
            foreach(var kit in map)
            {
                // Each group is sorted in place only after all values are collected, then copied
                // to an array; List.Sort is not stable, so equal items may change order.
                kit.Value.Sort(SortSelector);
                ret.Add(kit.Key,kit.Value.ToArray());
            }
            return ret;
        }

        public static V ExtractAny<V>(this HashSet<V> set)
        {
            var itor=set.GetEnumerator();
            // An empty set yields default(V), which for reference types looks the same as a stored
            // null.
            if(!itor.MoveNext())
                return default(V);
            var ret=itor.Current;
            // The element is removed after Current is read, and the enumerator is not advanced
            // again.
            set.Remove(ret);
            return ret;
        }

        /// <summary>
        /// Like the other CreateMultiMap, but values for which Filter returns false are skipped.
        /// </summary>
        public static Dictionary<K,List<V>> CreateMultiMap<K,V>(IEnumerable<V> values,KeySelector<K,V> Selector,ValueFilter<V> Filter)
        {
            var ret=new Dictionary<K,List<V>>();
            foreach(var val in values)
            {
                if(!Filter(val))
                    continue;

                List<V> list;
                var key=Selector(val);
                if(!ret.TryGetValue(key,out list))
                    ret.Add(key,list=new List<V>());
                list.Add(val);
            }
            return ret;
        }
    }
}
