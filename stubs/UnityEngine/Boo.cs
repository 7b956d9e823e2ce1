// Stand-in for the runtime of Unity's script languages (Boo, UnityScript), from the game's callers.
using System;
using System.Collections;

namespace Boo.Lang
{
    /// <summary>The scripts import this namespace; nothing in it is called.</summary>
    internal static class Namespace { }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>Turns a UnityScript Array into a typed array, as UnityScript did; other values are
        /// returned as they are when they already have the type.</summary>
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            if (toType.IsArray && value is ICollection)
            {
                ICollection items = (ICollection)value;
                System.Array a = System.Array.CreateInstance(toType.GetElementType(), items.Count);
                int i = 0;
                foreach (object o in items) a.SetValue(o, i++);
                return a;
            }
            return Convert.ChangeType(value, toType);
        }
    }
}

namespace UnityScript.Lang
{
    /// <summary>UnityScript's dynamic array: a list with Count, length and an indexer. Given one
    /// collection, the constructor takes its items.</summary>
    public class Array : ArrayList
    {
        public Array(params object[] items)
        {
            if (items != null && items.Length == 1 && items[0] is IEnumerable && !(items[0] is string))
                foreach (object o in (IEnumerable)items[0]) Add(o);
            else if (items != null) AddRange(items);
        }

        public int length { get { return Count; } }
    }
}
