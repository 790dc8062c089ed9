// Stand-in for Google Play services' Android.Gms.Common.Data.FreezableUtils: copies the items
// of a data buffer into a list that outlives the buffer.
using System.Collections;
using System.Collections.Generic;

namespace Android.Gms.Common.Data
{
    public static class FreezableUtils
    {
        public static IList FreezeIterable(IEnumerable iterable)
        {
            var frozen = new List<object>();
            foreach (var item in iterable)
                frozen.Add(item);
            return frozen;
        }
    }
}
