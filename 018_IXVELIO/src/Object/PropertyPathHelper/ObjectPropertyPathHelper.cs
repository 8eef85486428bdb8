/*
 * Uses reflection to resolve dotted property paths against an object graph, and in the other
 * direction builds the dotted path that leads from a root object to a property of a nested object.
 * GetPropertyByPath walks the path one segment at a time and returns the last PropertyInfo with
 * the object that owns it; a callback can supply values for null intermediate properties.
 * GetPropertyPath maps each non-null value reached from the root to the entry that reached it,
 * then climbs from the target's owner back toward the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;

using IXVELIO.DataTypeHandle;
using static IXVELIO.Object.ObjectManipulationHelper;

namespace IXVELIO.Object.PropertyPathHelper
{
    public class ObjectPropertyPathHelper
    {
        #region GetPropertyByPath
        public class PropertyResult
        {
            public object parentObj; // PropertyResult.prop is belong to ths object.
            public PropertyInfo prop;
        }

        public delegate object GetPropertyByPath_GetValueWhenNullCallback(PropertyInfo prop, object parentObj, string propertyPath);

        /// <summary>
        /// Any failure, such as a type with no public parameterless constructor, yields null
        /// instead of throwing.
        /// </summary>
        private static object GetPropertyByPath_CreateInstanceWhenValueIsNullCallback(PropertyInfo prop, object parentObj, string propertyPath)
        {
            try
            {
                return Activator.CreateInstance(prop.PropertyType);
            }
            catch (Exception) { }

            return null;
        }

        public static PropertyResult GetPropertyByPath_CreateInstanceWhenParentValueIsNull(object o, string path)
        {
            return GetPropertyByPath(o, path, GetPropertyByPath_CreateInstanceWhenValueIsNullCallback);
        }

        /// <summary>
        /// Example: for "A.B.C" it reads o.A, then reads B on that value, then looks up C; the
        /// result holds C's PropertyInfo and the value of o.A.B. An unknown segment name gives
        /// null, and so does any exception, such as a null intermediate value when no callback is
        /// supplied.
        /// </summary>
        public static PropertyResult GetPropertyByPath(object o, string path, GetPropertyByPath_GetValueWhenNullCallback getValueWhenNullCallback = null)
        {
            object obj = o;
            object parentObj = obj;
            PropertyInfo prop = null;

            try
            {
                string[] splitedPath = path.Split('.');
                string currentPath = null;

                for ( int i = 0; i < splitedPath.Length; i++ )
                {
                    string propertyName = splitedPath[i];

                    if (currentPath == null)
                    {
                        currentPath = propertyName;
                    }
                    else
                    {
                        currentPath = currentPath + "." + propertyName;
                    }

                    // parentObj is set before the read, so after the last segment it holds the
                    // owner of the returned property.
                    parentObj = obj;
                    prop = obj.GetType().GetProperty(propertyName);

                    if (prop == null)
                    {
                        return null;
                    }

                    obj = prop.GetValue(obj, null);

                    // Only intermediate segments are filled; a null final value is left alone. The
                    // callback's value is written back into the parent, so later lookups see it.
                    // If the callback returns null, the next GetType throws, and that exception
                    // ends in a null result.
                    if (i < splitedPath.Length - 1 && obj == null && getValueWhenNullCallback != null)
                    {
                        object val = getValueWhenNullCallback(prop, obj, currentPath);

                        prop.SetValue(parentObj, val);

                        obj = val;
                    }
                }

                return new PropertyResult
                {
                    parentObj = parentObj,
                    prop = prop
                };
            }
            catch (Exception) { }

            return null;
        }
        #endregion

        #region GetPropertyPath
        // Get Property "Path".
        /// <summary>
        /// 
        /// </summary>
        /// <param name="targetPropertyInfo"></param>
        /// <param name="targetParentObj">targetPropertyInfo 所屬的 Object.</param>
        /// <param name="rootObj">tree 的 top / root</param>
        /// <returns></returns>
        public static string GetPropertyPath(PropertyInfo targetPropertyInfo, object targetParentObj, object rootObj)
        {
            if (targetPropertyInfo == null)
                return null;

            if (targetParentObj == null)
                return null;

            if (rootObj == null)
                return null;

            // Keys use default equality, so a value reached twice keeps the entry recorded last.
            var entries = new Dictionary<object, LoopThroughObjectPropertiesEntry>();

            LoopThroughObjectProperties(rootObj, (entry) =>
            {
                if (entry.Value !=null) 
                {
                    bool useValueTypeObjectParent = false;

                    if (entry.ParentType == LoopThroughObjectPropertiesEntry.EntryParentType.Object)
                    {
                        // Property                        
                        if (entry.ParentInfo_ForObject?.PropertyInfo?.PropertyType?.IsValueType_ForLoopThroughProperties() == true)
                        {
                            useValueTypeObjectParent = true;
                        }
                    }
                    else if (entry.ParentType == LoopThroughObjectPropertiesEntry.EntryParentType.Array)
                    {
                        // Array
                        Type valueType = null;

                        // The element type comes from the first generic argument or the array
                        // element type: List<int> and int[] both give int, so their items are
                        // skipped.
                        var arrType = entry.ParentInfo_ForArray?.ArrayParentPropertyInfo?.PropertyType;


                        if (arrType.IsGenericType)
                        {
                            valueType = arrType.GetGenericArguments().FirstOrDefault();
                        }
                        else
                        {
                            valueType = arrType.GetElementType();
                        }

                        if (valueType != null && valueType.IsValueType_ForLoopThroughProperties()) // 繞過 value type array item.,like: int[] eg: [ 22, 33, 999 ]
                        {
                            useValueTypeObjectParent = true;
                        }
                    }
                    
                    if (useValueTypeObjectParent == false)
                    {
                        entries[entry.Value] = entry;
                    }
                }
                
                return false;
            });

            // A Stack enumerates from the most recent push, so after the climb the root-most
            // segment comes first: leaf "Name", then "Items[2]", then "Child" gives Child,
            // Items[2], Name.
            var items = new Stack<string>();

            items.Push(targetPropertyInfo.Name);

            // The climb is capped at the number of recorded entries. An owner missing from the map
            // leaves parentObj unchanged, so those passes only count down.
            var ct = entries.Count;

            var parentObj = targetParentObj;

            do
            {
                ct--;

                if (entries.ContainsKey(parentObj))
                {
                    var entry = entries[parentObj];
                    if (entry.ParentType == LoopThroughObjectPropertiesEntry.EntryParentType.Object)
                    {
                        items.Push(entry.ParentInfo_ForObject?.PropertyInfo?.Name);
                    }
                    else if (entry.ParentType == LoopThroughObjectPropertiesEntry.EntryParentType.Array)
                    {
                        // Array items become "Name[index]", for example "Items[2]".
                        items.Push($"{entry.ParentInfo_ForArray?.ArrayParentPropertyInfo?.Name}[{entry.ParentInfo_ForArray?.ItemIndex}]");
                    }

                    parentObj = entry.Parent;
                }
            } while (ct > 0 && parentObj != null);

            // Segments are joined in stack order, root-most first.
            return items.sJoin(".");
        }
        #endregion
    }
}
