/*
 * Keeps named lists of ints and strings in two static dictionaries, so that a list can be filled
 * one element at a time and then taken out in a single call. An Init call creates a list of the
 * given length under a name, filled with null or 0, and replaces any earlier list with that name.
 * Set calls then write single elements by index. A Get call removes the entry and returns its
 * list, or null if the name is unknown. The UInt and Bool getters read through GetIntArray, so
 * they also consume the int entry with that name.
 */
using System;
using System.Collections.Generic;

namespace Garvelix.Services.Api
{
    static class ArrayManager
    {
        #region Accessors
        public static void InitStringArray(string name, int length)
        {
            // The list is built over an array of `length` nulls, so Count equals length at once
            // and the indexer in SetStringArrayItem can write any index from 0 to length-1.
            ms_StringArrays[name] = new List<String>(new String[length]);
        }

        public static void SetStringArrayItem(string name, int index, String item)
        {
            // The name must already be set up by InitStringArray, or the dictionary throws
            // KeyNotFoundException; an index outside 0..length-1 throws
            // ArgumentOutOfRangeException.
            ms_StringArrays[name][index] = item;
        }

        public static void InitIntArray(string name, int length)
        {
            ms_IntArrays[name] = new List<int>(new int[length]);
        }

        public static void SetIntArrayItem(string name, int index, int item)
        {
            ms_IntArrays[name][index] = item;
        }

        public static IEnumerable<String> GetStringArray(string name)
        {
            List<String> array = null;
            if (ms_StringArrays.TryGetValue(name, out array))
            {
                // Taking the list also removes it, so a second call with the same name returns
                // null until the name is initialised again.
                ms_StringArrays.Remove(name);
            }
            return array;
        }

        public static IEnumerable<Int32> GetIntArray(string name)
        {
            List<Int32> array = null;
            if (ms_IntArrays.TryGetValue(name, out array))
            {
                ms_IntArrays.Remove(name);
            }
            return array;
        }

        public static IEnumerable<UInt32> GetUIntArray(string name)
        {
            List<UInt32> uintArray = null;
            List<Int32> array = GetIntArray(name) as List<Int32>;
            if (array != null)
            {
                // Each element is cast to UInt32; in an unchecked context -1 becomes 4294967295.
                uintArray = array.ConvertAll<UInt32>(delegate(Int32 i) { return (UInt32) i; });
                ms_IntArrays.Remove(name);
            }
            return uintArray;
        }

        public static IEnumerable<Boolean> GetBoolArray(string name)
        {
            List<Boolean> boolArray = null;
            List<Int32> array = GetIntArray(name) as List<Int32>;
            if (array != null)
            {
                // Any nonzero value maps to true, so 0 gives false and both 1 and 2 give true.
                boolArray = array.ConvertAll<bool>(delegate(int i) { return i != 0; });
                ms_IntArrays.Remove(name);
            }
            return boolArray;
        }
        #endregion

        #region Member variables

        /// <summary>
        /// Keyed by name, with one list per name; string and int lists live in separate
        /// dictionaries, so the same name can exist in both.
        /// </summary>
        static Dictionary<string, List<String>> ms_StringArrays = new Dictionary<string, List<String>>();
        static Dictionary<string, List<Int32>> ms_IntArrays = new Dictionary<string, List<Int32>>();

        #endregion
    }
}
