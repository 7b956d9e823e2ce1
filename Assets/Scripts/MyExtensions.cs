/*
 * Adds an in-place random shuffle to any IList, drawing from one Random shared by every caller.
 */
using System.Collections.Generic;

namespace ExtensionMethods
{
    public static class MyExtensions
    {
        private static readonly System.Random rng = new System.Random();

        /// <summary>Fisher-Yates shuffle in place.</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            // The lock keeps threads from using the shared Random at once, since System.Random is
            // not thread-safe.
            lock (rng)
            {
                for (int i = list.Count - 1; i > 0; i--)
                {
                    int j = rng.Next(i + 1);
                    T tmp = list[i];
                    list[i] = list[j];
                    list[j] = tmp;
                }
            }
        }
    }
}
