/*
 * Provides Update, an extension that runs an action on every element of a sequence in one
 * enumeration and returns how many it visited, for example three for a three-item list. Value-type
 * elements are refused because the action would only change copies.
 */
using System;
using System.Collections.Generic;

namespace MelneRia
{
    public static class UpdateList
    {
        public delegate void Func<in TArg0>(TArg0 element);

        public static int Update<TSource>(
        this IEnumerable<TSource> source,
        Func<TSource> update)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (update == null) throw new ArgumentNullException("update");
            // Extra check as it's a value type specific method    
            if (typeof(TSource).IsValueType)
            {
                throw new NotSupportedException(
                  "value type elements are not supported by update.");
            }

            int count = 0;
            foreach (var element in source)
            {
                update(element);
                count++;
            }
            return count;
        }
    }
}
