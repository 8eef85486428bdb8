/*
 * Reflection helpers over public properties. One copies values from one object onto another. One
 * walks an object graph depth first and reports each property value and collection item to a
 * callback until the callback answers true. Two small extensions look up a property by name and
 * decide which types the walk treats as leaves. Strings count as leaves, not as character
 * collections.
 */
using System.Collections;
using System.Reflection;
using System;


namespace IXVELIO.Object
{
    public static class ObjectManipulationHelper
    {
        /// <summary>
        /// Copies the property values of objectCopiedFrom to objectCopiedTo.
        /// </summary>
        /// <param name="objectCopiedTo"> copy objectCopiedFrom's values to this object </param>
        /// <param name="objectCopiedFrom"> copy values to objectCopiedTo </param>
        public static void CopyAndSetPropertyValue<T>(this T objectCopiedTo, T objectCopiedFrom, bool useJsonSerializeCompareBeforeSetValue = false)
        {
            // Properties come from the target's runtime type; a property the source's runtime type
            // lacks throws on read and is skipped by the catch.
            var type = objectCopiedTo.GetType();

            var properties = type.GetProperties();

            foreach (var info in properties)
            {
                try
                {
                    var currentVal = info.GetValue(objectCopiedFrom, null);

                    // When the flag is set, equal JSON text skips the set, for example two
                    // separate lists that both serialize as [1,2].
                    if ( useJsonSerializeCompareBeforeSetValue == true ) 
                    {
                        var objCopiedToValue = info.GetValue(objectCopiedTo, null);

                        if ( Newtonsoft.Json.JsonConvert.SerializeObject(currentVal) == Newtonsoft.Json.JsonConvert.SerializeObject(objCopiedToValue ) )
                        {
                            continue;
                        }
                    }

                    // The value is assigned, not cloned, so reference-type values end up shared by
                    // both objects. Read-only properties throw here and fall into the catch.
                    info.SetValue(objectCopiedTo, currentVal);
                }
                catch (System.Exception) { /* properties that cannot be read or set are skipped */ }
            }
        }

        public delegate bool LoopThroughObjectPropertiesCallback(LoopThroughObjectPropertiesEntry entry);
        public class LoopThroughObjectPropertiesEntry
        {
            public object Value { get; set; }
            public EntryParentType ParentType { get; set; }
            
            public object Parent { get; set; }
            public ParentInfo_WhenParentTypeIsObject ParentInfo_ForObject { get; set; }
            public ParentInfo_WhenParentTypeIsArray ParentInfo_ForArray { get; set; }

            public enum EntryParentType { Object, Array } // 此項的 value 是 object 的屬性還是來自 Array item 內的 Value。

            public class ParentInfo_WhenParentTypeIsObject
            {
                public PropertyInfo PropertyInfo { get; set; }
            }

            public class ParentInfo_WhenParentTypeIsArray
            {
                public int ItemIndex { get; set; }
                public PropertyInfo ArrayParentPropertyInfo { get; set; } // 第一層 object 內的 array property.
            }
        }

        /// <summary>
        /// Walks all properties of the object recursively and calls the callback for each value; stops when the callback returns true.
        /// </summary>
        /// <param name="obj"></param>
        public static bool LoopThroughObjectProperties(object obj, LoopThroughObjectPropertiesCallback callback)
        {
            // A null object yields false, including a null nested property or item reached by
            // recursion, so the caller's walk simply continues.
            if (obj == null)
                return false;

            var props = obj.GetType().GetProperties();

            foreach (var property in props)
            {
                // Indexers are skipped because GetValue would need index arguments.
                if (property.GetIndexParameters().Length > 0)
                    continue;

                // Each property is reported before any descent into it, so a parent value reaches
                // the callback before its children. Returning true ends the walk, and true
                // propagates out of every recursive level.
                if (callback(new LoopThroughObjectPropertiesEntry
                {
                    Value = property.GetValue(obj),
                    ParentType = LoopThroughObjectPropertiesEntry.EntryParentType.Object,
                    Parent = obj,
                    ParentInfo_ForObject = new LoopThroughObjectPropertiesEntry.ParentInfo_WhenParentTypeIsObject {
                        PropertyInfo = property
                    }
                })) 
                {
                    return true;
                }

                // Strings implement IEnumerable but count as leaves here, so their characters are
                // never visited. Structs such as DateTime are leaves too.
                if (!property.PropertyType.IsValueType_ForLoopThroughProperties())
                {
                    // check whether property type is a class or not    
                    // check whether property type implements System.Collections.IEnumerable or not.    
                    if (property.PropertyType.IsClass && !typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType))
                    {
                        // A class-typed, non-enumerable property is walked as a nested object.
                        if (LoopThroughObjectProperties(property.GetValue(obj), callback))
                            return true;
                    }
                    else
                    {
                        //otherwise check whether is enumerable or not
                        var list = property.GetValue(obj) as IEnumerable;

                        if (list != null)
                        {
                            // create an enumerator
                            var enumerator = list.GetEnumerator();

                            // ItemIndex counts items in enumeration order from 0. Parent stays the
                            // object that owns the collection, not the collection itself.
                            int itemIndex = -1;
                            while (enumerator.MoveNext())
                            {
                                itemIndex++;

                                if (callback(new LoopThroughObjectPropertiesEntry
                                {
                                    Value = enumerator.Current,
                                    ParentType = LoopThroughObjectPropertiesEntry.EntryParentType.Array,
                                    Parent = obj,
                                    ParentInfo_ForArray = new LoopThroughObjectPropertiesEntry.ParentInfo_WhenParentTypeIsArray
                                    {
                                        ItemIndex = itemIndex,
                                        ArrayParentPropertyInfo = property
                                    }
                                }))
                                    return true;

                                // Each item is reported first and then walked as an object; for a
                                // property holding {a, b}, the callback sees a at index 0 and b at
                                // index 1.
                                if (LoopThroughObjectProperties(enumerator.Current, callback))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for a null object or when the runtime type has no public property with that
        /// name.
        /// </summary>
        public static PropertyInfo GetPropertyInfoByName(this object obj, string propertyName)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.GetType()?.GetProperty(propertyName);
        }

        public static bool IsValueType_ForLoopThroughProperties(this Type self)
        {
            if (self == null) return false;
            // Primitives are already value types; string is added explicitly so the walk does not
            // enumerate it.
            return self.IsPrimitive || self.IsValueType || (self == typeof(string));
        }

    }
}
