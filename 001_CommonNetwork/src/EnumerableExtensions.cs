/*
 * Byte-sequence equality helpers. The collection overload rejects differing counts up front, then
 * defers to the element-by-element enumerable overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace CommonNetwork
{
    public static class EnumerableExtensions
    {
        public static bool Compare(this ICollection<byte> b1, ICollection<byte> b2)
        {
            if (b1.Count != b2.Count)
                return false;

            return ((IEnumerable<byte>)b1).Compare((IEnumerable<byte>)b2);
        }

        public static bool Compare(this IEnumerable<byte> e1, IEnumerable<byte> e2)
        {
            var iEnum1 = e1.GetEnumerator();
            var iEnum2 = e2.GetEnumerator();

            bool has1, has2;
            // The single & evaluates both MoveNext calls on every pass, so has1 and has2 both show
            // which sequence ran out. Comparing {1,2} with {1,2,3}, the loop ends with has1 false
            // and has2 true, which returns false.
            while ((has1 = iEnum1.MoveNext()) & (has2 = iEnum2.MoveNext()))
            {
                if (iEnum1.Current != iEnum2.Current)
                    return false;
            }

            return has1 == has2;
        }
    }
}
