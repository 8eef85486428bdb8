using System;
using IXVELIO.Object.PropertyPathHelper;

namespace IXVELIO.Util
{
    public static class ObjectHelper
    {
        /// <summary>
        /// True when child derives, at any depth, from the generic type definition parent (for
        /// example EnumRule&lt;X&gt; from EnumRule&lt;&gt;). The type itself does not count.
        /// </summary>
        public static bool IsSubClassOfGeneric(Type child, Type parent)
        {
            Type current = child?.BaseType;
            while (current != null && current != typeof(object))
            {
                Type definition = current.IsGenericType ? current.GetGenericTypeDefinition() : current;
                if (definition == parent)
                    return true;
                current = current.BaseType;
            }
            return false;
        }

        public static class DataByPropertyPathHelper
        {
            /// <summary>
            /// The value at a dotted property path such as "a.b.c"; null when any step is
            /// missing or null.
            /// </summary>
            public static object GetValue(object source, string propertyPath)
            {
                var result = ObjectPropertyPathHelper.GetPropertyByPath(source, propertyPath);
                if (result == null || result.prop == null || result.parentObj == null)
                    return null;
                return result.prop.GetValue(result.parentObj);
            }
        }
    }
}
