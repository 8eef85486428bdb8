/*
 * Extension helpers for sequences and trees: string joining, chained DataTable joins, depth-first
 * tree walks, walks along parent links, index-aware loops, duplicate and set checks, and a
 * two-pass sync driven by caller callbacks. Tree and chain walks take a callback that returns the
 * next level or the linked node, so the node types themselves need no shared interface. Most
 * helpers are lazy iterators, so they re-enumerate their source each time they are enumerated.
 * SyncTo uses the private CheckTargetIsNotInSelf pass before its own pass over self.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.XPath;

namespace IXVELIO.DataTypeHandle
{
    public static class EnumerableExtensions
    {
        #region 文字列化のjoin
        /// <summary>
        /// Builds the string by index, and ElementAt walks the sequence again each time. Example:
        /// [1,2] with quote "'", prefix "(" and suffix ")" gives "('1','2')"; prefix and suffix
        /// wrap the whole result, unlike sJoin.
        /// </summary>
        public static string iJoin(this IEnumerable<int> self, char separator = ',', string quote = "", string prefix = "", string suffix = "")
        {
            var result = prefix;
            for (var i = 0; i < self.Count(); i++)
            {
                if (i > 0)
                {
                    result += separator;
                }
                result += quote + self.ElementAt(i) + quote;
            }
            result += suffix;

            return result;
        }
        public static string sJoin(this IEnumerable<string> self, char separator = ',', string quote = "", string prefix = "", string suffix = "")
        {
            // separator.ToString() is a string, so this call goes to the string overload below
            // rather than back to this one.
            return self.sJoin(separator.ToString(), quote, prefix, suffix);
        }
        public static string sJoin(this IEnumerable<string> self, string separator = ",", string quote = "", string prefix = "", string suffix = "")
        {
            // Here prefix and suffix wrap each element, not the whole string. Example: ["a","b"]
            // with prefix "[" and suffix "]" gives "[a],[b]". A null element throws on
            // e.ToString().
            return string.Join(separator, self.Select(e => prefix + quote + e.ToString() + quote + suffix).ToArray());
        }
        #endregion

        /// <summary>
        /// Inner-joins targetDt with each table in turn on a long key column, so rows with no match
        /// in a table are dropped. With no tables the loop is skipped and targetDt comes back
        /// unchanged. With exactly one table, that table is returned as is and targetDt is not
        /// used.
        /// </summary>
        public static DataTable dtJoin(this IEnumerable<DataTable> self, string joinColumnName, DataTable targetDt)
        {
            //最後のフィルタ
            if (self.Count() == 1)
            {
                return self.OfType<DataTable>().First();
            }

            // The temporary name keeps the key column of dt from clashing with the same-named
            // column that newDt already has from targetDt.
            var columnNameForDuplicate = joinColumnName + "_COMPARE";

            foreach (var dt in self)
            {
                // Renames the key column inside the caller's table for the join; the original name
                // is put back once the rows are copied.
                dt.Columns[joinColumnName].ColumnName = columnNameForDuplicate;

                // The schema is taken from targetDt's columns followed by dt's columns, which is
                // the same order as the concatenated ItemArray values added below.
                var newDt = targetDt.Clone();

                var colCollection = dt.Columns.OfType<DataColumn>().Select(dc => new DataColumn(dc.ColumnName, dc.DataType, dc.Expression, dc.ColumnMapping));

                newDt.Columns.AddRange(colCollection.ToArray());

                var joinedRows = targetDt.AsEnumerable().Join(dt.AsEnumerable(), row1 => row1.Field<long>(joinColumnName), row2 => row2.Field<long>(columnNameForDuplicate), (row1, row2) => row1.ItemArray.Concat(row2.ItemArray).ToArray());

                foreach (var newRow in joinedRows)
                {
                    newDt.Rows.Add(newRow);
                }

                // The key column is renamed back, so the caller's table keeps its original schema
                // after the join.
                dt.Columns[columnNameForDuplicate].ColumnName = joinColumnName;

                // newDt keeps one copy of the key and drops dt's copy. It then becomes the left
                // side for the next table, so the join results build up across the loop.
                newDt.Columns.Remove(columnNameForDuplicate);
                targetDt = newDt;
            }
            return targetDt;
        }
        public static int FindIndex<T>(this IEnumerable<T> self, Predicate<T> condition)
        {
            // Any stops at the first match, and idx is incremented once for each element it looks
            // at, so at that point idx is the zero-based index of the match. Example: [5,7,9] with
            // x == 7 looks at two elements and returns 1.
            var idx = -1;
            if(self.Any(x => {
                idx++;
                return condition(x);
            })==false)
            {
                return -1;
            }

            return idx;
        }

        public static IEnumerable<T> Flatten<T>(this T rootLevel, Func<T, IEnumerable<T>> nextLevel)
        {
            return rootLevel.ToEnumerable().Flatten(nextLevel);
        }
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> rootLevel, Func<T, IEnumerable<T>> nextLevel)
        {
            List<T> result = new List<T>();
            flattenLevel(result, rootLevel, nextLevel);
            return result;
        }
        /// <summary>
        /// Pre-order depth-first: each item is added before its descendants. nextLevel must return
        /// a non-null sequence, and the structure must be acyclic because there is no visited set.
        /// </summary>
        private static void flattenLevel<T>(List<T> accumulation, IEnumerable<T> currentLevel, Func<T, IEnumerable<T>> nextLevel)
        {
            foreach (T item in currentLevel)
            {
                accumulation.Add(item);
                flattenLevel(accumulation, nextLevel(item), nextLevel);
            }
        }

        public static T GetFirstChildren<T>(this T parent, Func<T, IEnumerable<T>> getChildren, Func<T, bool> predicate)
        {
            foreach(var child in getChildren(parent))
            {
                if (predicate(child))
                {
                    return child;
                }

                // Depth-first search. A match found deeper under this child is returned before the
                // later siblings are checked.
                var result = child.GetFirstChildren(getChildren, predicate);
                // A result equal to default(T) counts as "not found", so the search goes on with
                // the next sibling.
                if (!object.Equals(result, default(T)))
                {
                    return result;
                }
            }

            return default(T);
        }

        public static IEnumerable<T> GetChildren<T>(this T parent, Func<T, IEnumerable<T>> getChildrenCallback,Func<T, bool> predicate=null)
        {
            var childrenNodes = getChildrenCallback(parent);
            foreach (var child in childrenNodes)
            {
                // The predicate only filters what is yielded. The descent below still visits the
                // children of nodes that did not match.
                if(predicate==null || predicate(child))
                {
                    yield return child;
                }

                var nextGenerationNodes = child.GetChildren(getChildrenCallback,predicate);

                foreach(var nextGenerationNode in nextGenerationNodes)
                {
                    yield return nextGenerationNode;
                }
            }

        }

        /// <summary>
        /// 自身より下層で最上位のノードを取得する（メソッド自体ではなく、メソッドの引数であるラムダ式がnullを取れば終了するのでツリー構造に依る）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="self"></param>
        /// <param name="getParent"></param>
        /// <returns></returns>
        public static T GetHierarchicalRoot<T>(this T self, Func<T, T> getParent) where T : class
        {
            //GetHierarchicalParentの第三引数でラムダ式を暗黙的に作成して使う
            return self.GetHierarchicalParent(getParent, (node) => getParent(node) == null);
        }

        /// <summary>
        /// 自身より下層のノードに存在するpredicateの条件に合致するもので、最上位のノードを取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="self"></param>
        /// <param name="getParent"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static T GetHierarchicalParent<T>(this T self, Func<T, T> getParent, Func<T,bool> predicate=null) where T : class
        {
            // Passes the call straight to GetTargetRecursive, with getParent as the link to
            // follow.
            return self.GetTargetRecursive(getParent,predicate);
        }

        /// <summary>
        /// 自身が指定した条件に合致するかを判定するためのラムダ式（関数）と 自身とのかかわりを知るデリゲートを指定して
        /// その類のかかわりのあるノードであって指定した条件に合致するものを取得する。指定していない場合はそのツリー的な関わりの最終ノードを取得する。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="self"></param>
        /// <param name="getTarget"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static T GetTargetRecursive<T>(this T self, Func<T, T> getTarget, Func<T, bool> predicate = null) where T : class
        {
            // The first step is taken before the predicate is checked, so self is never returned.
            // Example for GetHierarchicalRoot with A→B→C: B has a parent and is skipped, then C
            // has none and is returned. If self has no parent, the result is null.
            var target=getTarget(self);
            if (target == null)
            {
                return default(T);
            }

            // With no predicate, the very first linked node is returned, not the end of the chain.
            if(predicate==null || predicate(target))
            {
                return target;
            }

            return target.GetTargetRecursive(getTarget, predicate);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> self)
        {
            if (self == null)
            {
                return true;
            }
            // Count() goes through the whole sequence, and it runs again each time the source is
            // lazy.
            if (self.Count() <= 0)
            {
                return true;
            }
            return false;
        }

        public static void ForEachWithBreak<T>(this IEnumerable<T> self, Func<T, bool> action)
        {
            foreach (T item in self)
            {
                // The loop ends at the first item for which action returns false.
                if (!action(item)) { return; }
            }
        }

        public static void ForEach<T>(this IEnumerable<T> self, Action<T> action)
        {
            foreach (T item in self)
            {
                action(item);
            }
        }

        public static void ForEachWithIndex<T>(this IEnumerable<T> self, Func<T, int, bool> action)
        {
            if (self == null)
            {
                return;
            }
            // Starts at -1 so that the first item gets index 0 after the increment. A false result
            // from action ends the loop.
            var idx = -1;
            foreach (T item in self)
            {
                idx++;
                if (!action(item, idx)) { return; }
            }
        }
        public static void Replace<T>(this IList<T> self, T replacedItem, Func<T, int, bool> predicate)
        {
            // Only the first item that matches is replaced. The length is read once, before the
            // loop.
            for (int i = 0, length = self.Count(); i < length; i++)
            {
                var item = self[i];
                if (predicate(item, i))
                {
                    self[i] = replacedItem;
                    break;
                }
            }
        }

        public static bool IsDuplicated<T, TResult>(this IEnumerable<T> self, Func<T, TResult> predicate)
        {
            // Projects each item to a key and groups by it. Skip(1).Any() is true for a group of
            // two or more. Example: keys [1,2,1] give true.
            return self.Select((c) => predicate(c)).GroupBy((c) => c).Where((g) => g.Skip(1).Any()).Count() > 0;
        }

        public static System.Collections.ObjectModel.ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> self)
        {
            return new System.Collections.ObjectModel.ObservableCollection<T>(self);
        }

        public static IEnumerable<T> GetElementsFromIndexList<T>(this IEnumerable<T> self, IList<int> idxList)
        {
            int length = self.Count();
            foreach (var idx in idxList)
            {
                // Indices outside 0..length-1 are skipped. Order and repeats follow idxList, so
                // [2,0,2] yields items 2, 0 and 2.
                if (idx >= 0 && idx <= length - 1)
                {
                    yield return self.ElementAt(idx);
                }
            }
        }

        /// <summary>
        /// targetでselfのどれにも当てはまらないものに対して何かしらの処理を行う。自分自身には変更を加えない。
        /// </summary>
        private static IList<int> CheckTargetIsNotInSelf<T>(IEnumerable<T> self, IEnumerable<T> target, CheckTargetIsNotInSelfCallback<T> checkTargetIsNotInSelfCallback, ActionTargetIsNotInSelf<T> actionTargetIsNotInSelf)
        {
            // Collects the indices of target elements for which the check returned false. These
            // are the elements that do not take the action.
            var idx = new List<int>();
            for (var i = 0; i < target.Count(); i++)
            {
                var targetElem = target.ElementAt(i);
                if (checkTargetIsNotInSelfCallback(targetElem, self, target))
                {
                    actionTargetIsNotInSelf(targetElem, self, target);
                }
                else
                {
                    idx.Add(i);
                }
            }

            return idx;
        }

        public delegate bool CheckTargetIsNotInSelfCallback<T>(T targetElement, IEnumerable<T> self, IEnumerable<T> target);
        public delegate void ActionTargetIsNotInSelf<T>(T targetElement, IEnumerable<T> self, IEnumerable<T> target);

        /// <summary>
        /// Yields self's elements at the given indices, in the order of the list.
        /// </summary>
        private static IEnumerable<T> get<T>(IEnumerable<T> self, List<int> idx)
        {
            foreach (var i in idx)
            {
                yield return self.ElementAt(i);
            }
        }

        public delegate bool CheckSelfIsNotInTargetCallback<T>(T selfElement, IEnumerable<T> self, IEnumerable<T> filterdTarget, IEnumerable<T> target);
        public delegate void ActionSelfIsNotInTarget<T>(T selfElement, IEnumerable<T> self, IEnumerable<T> filterdTarget, IEnumerable<T> target);

        public static void SyncTo<T>(this IEnumerable<T> self, IEnumerable<T> target, CheckSelfIsNotInTargetCallback<T> checkSelfIsNotInTargetCallback, ActionSelfIsNotInTarget<T> actionSelfIsNotInTarget, CheckTargetIsNotInSelfCallback<T> checkTargetIsNotInSelfCallback, ActionTargetIsNotInSelf<T> actionTargetIsNotInSelf)
        {
            //1.target の中で self に含まれるもの以外（才差分）に対して操作を行う。self に変更は加えない。
            //※これに当てはまるものに対して何かしらの処理が必要
            var idx = CheckTargetIsNotInSelf(self, target, checkTargetIsNotInSelfCallback, actionTargetIsNotInSelf);

            // filteredTarget is the same sequence as target, so both callback arguments below
            // receive target.
            var filteredTarget = target;

            //2.selfでfilteredtarget&targetのどれにも当てはまらないものに対して何かしらの処理を行う。自分自身には変更を加えない。
            //※これに当てはまるものに対して何かしらの処理が必要
            foreach (var selfElem in self)
            {
                // Runs once for each element of self, after the pass over target above is done.
                if (checkSelfIsNotInTargetCallback(selfElem, self,filteredTarget,target))
                {
                    actionSelfIsNotInTarget(selfElem, self,filteredTarget,target);
                }
            }
        }


        public static bool HasMultipleEntries<TKey, TElement>(this IEnumerable<IGrouping<TKey, TElement>> self)
        {

            // True if at least one group has more than one element.
            return self.Count(s => s.Count() > 1) > 0;
        }

        public static IEnumerable<T> FilterContinuousDuplicates<T>(this IEnumerable<T> self) where T: class
        {
            if (self.IsNullOrEmpty())
            {
                yield break;
            }

            // After the empty check above, the first element is yielded at this point.
            if (self.Count() >= 1)
            {
                yield return self.First();
            }

            var prevEntry = self.First();

            foreach (var entry in self)
            {
                // Compares with the most recently yielded element and uses Equals, not reference
                // identity. Example: [a,a,b,a] yields a, b, a.
                if(prevEntry.Equals(entry) == false)
                {
                    prevEntry = entry;
                    yield return entry;
                }
            }
        }

        /// <summary>
        /// 単一の要素をEnumerableとして返すメソッド
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            // Lazy: item is wrapped only when the sequence is enumerated.
            yield return item;
        }

        /// <summary>
        /// Distinctメソッドを拡張して、任意の対象をkeySelectorにして、重複判定をできるようにした
        /// <参考>
        /// https://stackoverflow.com/questions/489258/linq-distinct-on-a-particular-property
        /// </参考>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <returns></returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a key already seen, so only the first element for
                // each key is kept and the source order is preserved.
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static bool SetwiseEquivalentTo<T>(this IEnumerable<T> self, IEnumerable<T> other) where T : IEquatable<T>
        {
            if (self == null && other == null) return true;
            if (self == null || other == null) return false;

            // Except uses set semantics, so duplicates and order are ignored. Example: [1,1,2] and
            // [2,1] are equivalent. Both null gives true; one null gives false.
            if (self.Except(other).Any()) return false;
            if (other.Except(self).Any()) return false;

            return true;
        }
    }
}
