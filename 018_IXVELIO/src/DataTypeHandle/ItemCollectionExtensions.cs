/*
 * Returns the index of the first entry that, cast to T, equals item, or -1; an entry that is not a
 * T throws on the cast.
 */
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
	public static class ItemCollectionExtensions
	{

		public static int FindIndex<T>(this ItemCollection self, T item)
		{
			for (int i = 0; i < self.Count; i++)
			{
				if (((T)self[i]).Equals(item)) return i;
			}
			return -1;
		}
	}
}
