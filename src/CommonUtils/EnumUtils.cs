using System;
using System.Collections.Generic;

namespace WPFFormDesigner.CommonUtils
{
    public static class EnumUtils
    {
        /// <summary>
        /// Sorts the names as strings using the current culture, not by underlying value. A
        /// non-enum type throws ArgumentException.
        /// </summary>
        public static List<string> GetSortedEnumNames(this Type t)
        {
            if (t.IsEnum)
            {
                var fonts = Enum.GetNames(t);
                Array.Sort(fonts);
                List<string> collection = new List<string>(fonts);
                return collection;
            }
            throw new ArgumentException("Must be an enum", "t");
        }
    }
}
