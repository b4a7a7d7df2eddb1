/*
 * Sorts a list by several keys in turn by grouping items rather than comparing them pairwise.
 * Sort_Part asks the caller's delegate for the key type of the current SSortValue and hands off to
 * the matching typed helper. That helper buckets items by key, orders the distinct keys and calls
 * Sort_Part again on each bucket at the next depth. Buckets are joined in key order, so earlier
 * keys dominate, later ones only break ties, and full ties keep input order.
 */
using System.Collections.Generic;

namespace Sort
{
    public static class SortBase<T> where T : SortDataBase
    {
        /// <summary>
        /// Maps a sort-type byte to the KeyType that picks both the typed helper and the
        /// SortDataBase getter used at that level.
        /// </summary>
        public delegate KeyType DelegateKeyType(byte sortType);

        /// <summary>
        /// Returns a new list, or the input list itself when no keys remain. Example: with RARITY
        /// ascending, then LEVEL descending, and items A(2,5), B(1,3), C(2,7), depth 0 gives
        /// buckets 1:[B] and 2:[A,C]. Depth 1 splits the second bucket into 5:[A] and 7:[C],
        /// reversed to 7,5, so the result is B, C, A.
        /// </summary>
        public static List<T> Sort_Part(DelegateKeyType keyType, List<T> dataList, List<SSortValue> sortValue, int depth = 0)
        {
            // Base case: every key has been applied, so the list comes back unchanged and in input
            // order.
            if (sortValue.Count <= depth) return dataList;

            List<T> result = new List<T>();

            // The delegate is called once per bucket at each depth. A key type with no case here,
            // such as NONE, adds nothing and leaves the result empty.
            switch(keyType(sortValue[depth].sortType))
            {
                case KeyType.BOOL: result.AddRange(Sort_PartBool(keyType, dataList, sortValue, depth)); break;
                case KeyType.INT: result.AddRange(Sort_PartInt(keyType, dataList, sortValue, depth)); break;
                case KeyType.FLOAT: result.AddRange(Sort_PartFloat(keyType, dataList, sortValue, depth)); break;
                case KeyType.DOUBLE: result.AddRange(Sort_PartDouble(keyType, dataList, sortValue, depth)); break;
                case KeyType.STRING: result.AddRange(Sort_PartString(keyType, dataList, sortValue, depth)); break;
            }

            return result;
        }

        static List<T> Sort_PartBool(DelegateKeyType keyType, List<T> dataList, List<SSortValue> sortValue, int depth)
        {
            List<T> result = new List<T>(2);
            // Items go into buckets in input order, which keeps ties stable. The dictionary's own
            // enumeration order is not relied on, because the keys are copied and sorted below.
            var layer = new Dictionary<bool, List<T>>(2);
            for(int i = 0;i<dataList.Count;++i)
            {
                var data = dataList[i];
                var key = data.GetBoolKey(sortValue[depth].sortType);
                if (!layer.ContainsKey(key)) layer.Add(key, new List<T>(2));

                layer[key].Add(dataList[i]);
            }

            var layerKeys = new List<bool>(layer.Keys);
            // Ascending order puts false before true, so reversing for a descending key lists true
            // first.
            layerKeys.Sort();

            if (!sortValue[depth].increase) layerKeys.Reverse();

            // Each bucket is sorted by the remaining keys before it is appended, so bucket order
            // follows the sorted keys.
            for (int i = 0; i < layerKeys.Count; ++i) result.AddRange(Sort_Part(keyType, layer[layerKeys[i]], sortValue, depth + 1));
           
            return result;
        }

        static List<T> Sort_PartInt(DelegateKeyType keyType, List<T> dataList, List<SSortValue> sortValue, int depth)
        {
            List<T> result = new List<T>(2);
            var layer = new Dictionary<int, List<T>>(2);
            for (int i = 0; i < dataList.Count; ++i)
            {
                var data = dataList[i];
                var key = data.GetIntKey(sortValue[depth].sortType);
                if (!layer.ContainsKey(key)) layer.Add(key, new List<T>(2));

                layer[key].Add(dataList[i]);
            }

            var layerKeys = new List<int>(layer.Keys);
            // For example, keys 3, 1, 3 make buckets 3:[first, third] and 1:[second], and the
            // ascending result is second, first, third.
            layerKeys.Sort();

            if (!sortValue[depth].increase) layerKeys.Reverse();

            for (int i = 0; i < layerKeys.Count; ++i) result.AddRange(Sort_Part(keyType, layer[layerKeys[i]], sortValue, depth + 1));

            return result;
        }

        static List<T> Sort_PartFloat(DelegateKeyType keyType, List<T> dataList, List<SSortValue> sortValue, int depth)
        {
            List<T> result = new List<T>(2);
            var layer = new Dictionary<float, List<T>>(2);
            for (int i = 0; i < dataList.Count; ++i)
            {
                var data = dataList[i];
                var key = data.GetFloatKey(sortValue[depth].sortType);
                if (!layer.ContainsKey(key)) layer.Add(key, new List<T>(2));

                layer[key].Add(dataList[i]);
            }

            var layerKeys = new List<float>(layer.Keys);
            layerKeys.Sort();

            if (!sortValue[depth].increase) layerKeys.Reverse();

            for (int i = 0; i < layerKeys.Count; ++i) result.AddRange(Sort_Part(keyType, layer[layerKeys[i]], sortValue, depth + 1));

            return result;
        }

        static List<T> Sort_PartDouble(DelegateKeyType keyType, List<T> dataList, List<SSortValue> sortValue, int depth)
        {
            List<T> result = new List<T>(2);
            var layer = new Dictionary<double, List<T>>(2);
            for (int i = 0; i < dataList.Count; ++i)
            {
                var data = dataList[i];
                var key = data.GetDoubleKey(sortValue[depth].sortType);
                if (!layer.ContainsKey(key)) layer.Add(key, new List<T>(2));

                layer[key].Add(dataList[i]);
            }

            var layerKeys = new List<double>(layer.Keys);
            layerKeys.Sort();

            if (!sortValue[depth].increase) layerKeys.Reverse();

            for (int i = 0; i < layerKeys.Count; ++i) result.AddRange(Sort_Part(keyType, layer[layerKeys[i]], sortValue, depth + 1));

            return result;
        }


        static List<T> Sort_PartString(DelegateKeyType keyType, List<T> dataList, List<SSortValue> sortValue, int depth)
        {
            List<T> result = new List<T>(2);
            var layer = new Dictionary<string, List<T>>(2);
            for (int i = 0; i < dataList.Count; ++i)
            {
                var data = dataList[i];
                // Dictionary rejects null keys, so GetStringKey must return a non-null string for
                // every item.
                var key = data.GetStringKey(sortValue[depth].sortType);
                if (!layer.ContainsKey(key)) layer.Add(key, new List<T>(2));

                layer[key].Add(dataList[i]);
            }

            var layerKeys = new List<string>(layer.Keys);
            // The default string comparer is culture-sensitive, so string order can vary with the
            // current culture.
            layerKeys.Sort();

            if (!sortValue[depth].increase) layerKeys.Reverse();

            for (int i = 0; i < layerKeys.Count; ++i) result.AddRange(Sort_Part(keyType, layer[layerKeys[i]], sortValue, depth + 1));

            return result;
        }
    }

    /// <summary>
    /// Each getter's default puts every item into a single bucket, so a level whose getter a
    /// subclass does not override leaves the order unchanged.
    /// </summary>
    public abstract class SortDataBase
    {
        protected SortDataBase() { }
        public virtual bool GetBoolKey(byte sortType) { return false; }
        public virtual int GetIntKey(byte sortType) { return 0; }
        public virtual float GetFloatKey(byte sortType) { return 0; }
        public virtual double GetDoubleKey(byte sortType) { return 0; }
        public virtual string GetStringKey(byte sortType) { return string.Empty; }
    }

    /// <summary>
    /// One sort level: sortType is read through the caller's own enum, and increase true means
    /// ascending while false means descending.
    /// </summary>
    public struct SSortValue
    {
        public byte sortType;
        public bool increase;

        public SSortValue(byte pSortType, bool pIncrease)
        {
            sortType = pSortType;
            increase = pIncrease;
        }
    }
}
