/*
 * Lazily flattens a forest in depth-first pre-order, walking child sequences chosen by descendBy.
 */
using System;
using System.Collections.Generic;

namespace fensarex.Backup.GUI.Helper
{
    internal static class LinqExtension
    {
        public static IEnumerable<T> Descendants<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> descendBy)
        {
            foreach (T value in source)
            {
                yield return value;

                // Recursion nests an iterator per level. For roots A(B(D),C) the order is A, B, D,
                // C. descendBy must return a non-null sequence.
                foreach (T child in descendBy(value).Descendants(descendBy))
                {
                    yield return child;
                }
            }
        }
    }
}
