/*
 * Walks a JSON token tree depth first and calls back for every object property with a path such as
 * order.items[1].sku. The callback's answer steers the walk. Null or no flags continues.
 * skipCurrentLoop keeps the property but skips its value's subtree. breakAll stops everything,
 * because each recursive call then returns false.
 */
using System;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace IXVELIO.Object.PropertyPathHelper
{
    public class JTokenPropertyPathHelper
    {
        public class LoopThroughCallbackReturn
        {
            public bool skipCurrentLoop = false; // 依據目前的情境，略過當下 property 的處理。
            public bool breakAll = false; // 停止此次處理。
        }

        public delegate LoopThroughCallbackReturn LoopThroughCallback(JProperty prop, JToken value, JToken parentObj, string propertyPath);

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="callback"></param>
        /// <param name="parentPropertyPath">尚未有任何轉址值的情況，請勿指定此參數(不可為空白)。</param>
        /// <returns></returns>
        public static bool LoopThrough(JToken obj, LoopThroughCallback callback, string parentPropertyPath = null)
        {
            // An array has no property of its own, so its items get indexed paths: a top-level
            // array yields [0].name, and an array nested in an array yields a[0][1].
            if (obj.Type == JTokenType.Array)
            {
                var idx = 0;
                foreach (var item in (JArray)obj)
                {
                    if (LoopThrough(item, callback, $"{parentPropertyPath}[{idx++}]") == false)
                        return false;
                }
                return true;
            }

            foreach (var o in obj)
            {
                var prop = (JProperty)o;
                // Top-level properties use the bare name; deeper ones get the parent path and a
                // dot prepended.
                var currentPropertyPath = prop.Name;
                if (parentPropertyPath != null)
                {
                    currentPropertyPath = $"{parentPropertyPath}.{prop.Name}";
                }
                var value = prop.Value;

                var loopThroughCallbackReturn = callback(prop, value, obj, currentPropertyPath);

                if (loopThroughCallbackReturn != null)
                {
                    if (loopThroughCallbackReturn.breakAll == true)
                    {
                        return false;
                    }
                    else if (loopThroughCallbackReturn.skipCurrentLoop == true)
                    {
                        continue;
                    }
                }

                // Each item path gets its zero-based index appended, for example tags becomes
                // tags[0], tags[1].
                if (value.Type == JTokenType.Array)
                {
                    var ct = 0;
                    foreach (var item in (JArray)value)
                    {
                        if (LoopThrough(item, callback, $"{currentPropertyPath}[{ct++}]") == false)
                            return false;
                    }
                }
                else
                {
                    // Scalar values have no children to enumerate, so the recursion returns true
                    // at once. Only properties, never array items or scalars, reach the callback.
                    if (LoopThrough(value, callback, currentPropertyPath) == false)
                        return false;
                }
            }

            // True means the walk finished without any callback requesting breakAll.
            return true;
        }
    }
}
