/*
 * Returns the member names of an enum type as a list sorted with the default string comparer, and
 * throws ArgumentException for any non-enum type.
 */
using System;
using System.Collections.Generic;

namespace WPFFormDesigner.CommonUtils
{
    public static class EnumUtils
    {
        public static List<string> GetSortedEnumNames(this Type t)
        {
            if (t.IsEnum)
            {
                var names = Enum.GetNames(t);
                Array.Sort(names);
                return new List<string>(names);
            }
            throw new ArgumentException("Must be an enum", "t");
        }
    }
}
