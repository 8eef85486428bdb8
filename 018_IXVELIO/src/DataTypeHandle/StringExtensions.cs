/*
 * Collects string helpers for comparisons that handle null, prefix and suffix removal, repetition,
 * number parsing that returns null on failure, and named-placeholder formatting. FormatWith
 * rewrites named placeholders into numbered ones and reads their values on the application's
 * dispatcher, so it needs a running WPF Application. AnalyzeStringPatternFormat uses
 * GetFirstDifferentPosition to split two sample names into a shared prefix, a number and a suffix.
 */
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace IXVELIO.DataTypeHandle
{
	public static class StringExtensions
	{
		/// <summary>
		/// With trim set, text made only of whitespace counts as empty; null counts as empty either
		/// way.
		/// </summary>
		public static bool IsNullOrEmpty(this string s, bool trim = false)
		{
			string cs = s;
			if (trim)
			{
				cs = cs?.Trim();
			}

			return string.IsNullOrEmpty(cs);
		}

		public static bool EqualsWithTrimAndIgnoreCase(this string s, string target) => s.Trim().Equals(target.Trim(),StringComparison.OrdinalIgnoreCase);
		/// <summary>
		/// Trimming runs before null is mapped to "", so with both flags set " " and null compare
		/// equal; without emptyStringEqualsToNull, "" and null differ.
		/// </summary>
		public static bool EqualsEx(this string s, string target, StringComparison stringComparision = StringComparison.Ordinal, bool trimBeforeCompare = false, bool emptyStringEqualsToNull = false)
		{
			var ss = s;
			var tt = target;
			if (trimBeforeCompare)
			{
				ss = ss?.Trim();
				tt = tt?.Trim();
			}
			if (emptyStringEqualsToNull)
			{
				if (ss == null)
					ss = "";
				if (tt == null)
					tt = "";
			}
			return string.Equals(ss, tt, stringComparision);
		}
		/// <summary>
		/// Removes one occurrence of prefix only, so "abab".TrimStart("ab") gives "ab".
		/// </summary>
		public static string TrimStart(this string s, string prefix)
		{
			if (s.StartsWith(prefix))
			{
				s = s.Remove(0, prefix.Length);
			}

			return s;
		}

		public static string TrimEnd(this string s, string suffix)
		{
			if (s.EndsWith(suffix))
			{
				s = s.Remove(s.Length - suffix.Length, suffix.Length);
			}

			return s;
		}
		public static string TrimDoubleQuotes(this string s) => TrimQuotes(s, new[] { '"' });

		/// <summary>
		/// Strips every leading and trailing character in the set, double and single quotes by
		/// default; quotes inside the text stay.
		/// </summary>
		public static string TrimQuotes(this string s, char[] quotesCharacters = null)
		{
			if (quotesCharacters == null) quotesCharacters = new[] { '"', '\'' };
			return s.Trim(quotesCharacters);
		}
		public static T ToEnum<T>(this string self, bool ignoreCase = true) => (T)Enum.Parse(typeof(T), self, ignoreCase);

		public static string Repeat(this char self, int repeatCount) => new string(self, repeatCount);

		/// <summary>
		/// A negative repeatCount makes the StringBuilder capacity negative and throws; zero gives
		/// an empty string.
		/// </summary>
		public static string Repeat(this string self, int repeatCount)
		{
			var sb = new StringBuilder(repeatCount * self.Length);
			for (int i = 0; i < repeatCount; i++)
			{
				sb.Append(self);
			}
			return sb.ToString();
		}

		public static string FormatWith(this string format, object source) => FormatWith(format, null, source);
		public static string FormatWith(this string format, IFormatProvider provider, object source)
		{
			if (format == null)
				throw new ArgumentNullException("format");
			// Matches one or more opening braces, a property path of word characters, dots and
			// brackets, an optional :format part and one or more closing braces.
			var r = new Regex(
				@"(?<start>\{)+(?<property>[\w\.\[\]]+)(?<format>:[^}]+)?(?<end>\})+",
				RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Compiled);

			List<object> values = new List<object>();
			var rewrittenFormat = r.Replace(format, m =>
			{
				var startGroup = m.Groups["start"];
				var propertyGroup = m.Groups["property"];
				var formatGroup = m.Groups["format"];
				var endGroup = m.Groups["end"];
				// Values are read synchronously on the UI dispatcher and appended in match order,
				// so values.Count - 1 is the index for this match; a path of 0 stands for the
				// whole source.
				Application.Current.Dispatcher.Invoke(() =>
				{
					values.Add((propertyGroup.Value == "0")
						? source
						: ObjectHelper.DataByPropertyPathHelper.GetValue(source, propertyGroup.Value));
				});

				// For example "{Name:D3}" becomes "{0:D3}" with values[0] = source.Name; brace
				// counts are kept, so doubled braces still act as escapes in string.Format.
				return new string('{', startGroup.Captures.Count) + (values.Count - 1) + formatGroup.Value
					   + new string('}', endGroup.Captures.Count);
			});
			return string.Format(provider, rewrittenFormat, values.ToArray());
		}

		public static bool ContainsOridinalIgnoreCase( this IEnumerable<string> list, string targetValue) => list.ContainsWithStringComparision(targetValue, StringComparison.OrdinalIgnoreCase);

		public static bool ContainsWithStringComparision(this IEnumerable<string> list, string targetValue, StringComparison stringComparision = StringComparison.Ordinal)
		{
			foreach (string path in list)
			{
				if (path.Equals(targetValue, stringComparision))
					return true;
			}
			return false;
		}
		public static string FixSlashesFoWindowPath(this string path)
		{
			return path.Replace("/", "\\");
		}

		/// <summary>
		/// Returns the first mismatch, or the shorter length when one string starts with the other:
		/// "abc" and "abd" give 2, "ab" and "abc" give 2, equal strings give their length.
		/// </summary>
		public static int GetFirstDifferentPosition(this string a, string b)
		{
			string shorter, longer;
			if (a.Length > b.Length)
			{
				shorter = b;
				longer = a;
			}
			else
			{
				shorter = a;
				longer = b;
			}
			for (int i = 0; i < longer.Length; i++)
			{
				if (i == shorter.Length)
					return i;
				if (a[i] != b[i])
					return i;
			}
			return shorter.Length;
		}

		/// <summary>
		/// Each part is appended to the path as given, with no separator added, so parts must carry
		/// their own slashes.
		/// </summary>
		public static string UrlCombine(this string root, params string[] parts)
		{
			var ub = new UriBuilder(root);
			foreach (var part in parts)
			{
				ub.Path += part;
			}

			return ub.ToString();
		}
		public static int? ToInt32(this string self)
		{
			int v;
			if (!int.TryParse(self, out v)) return null;
			return v;
		}
		public static long? ToInt64(this string self)
		{
			long v;
			if (!long.TryParse(self, out v)) return null;
			return v;
		}

		public static double? ToDouble(this string self)
		{
			double v;
			if (!double.TryParse(self, out v)) return null;
			return v;
		}


		public static string FirstLetterToUpperCase(this string self)
		{
			if (self.IsNullOrEmpty()) return self;

			char[] a = self.ToCharArray();
			a[0] = char.ToUpper(a[0]);

			return new string(a);
		}


		/// <summary>
		/// For example "img001.png" and "img002.png": first difference at 5, tail "1.png", digit
		/// run length 1, prefix "img00", suffix ".png", strFormat "img00%01d.png", startNumber 1,
		/// and isValid is true because "2" is left after trimming.
		/// </summary>
		public static AnalyzeStringPatternData AnalyzeStringPatternFormat(this string s1, string s2)
		{

			int firstDifferentIndex = GetFirstDifferentPosition(s1, s2);

			string s2aim = s1;
			string right = s2;

			if (s2.Length < s1.Length)
			{
				s2aim = s2;
				right = s1;
			}

			// s2aim becomes the tail of the shorter string (s1 when the lengths match) from the
			// first difference.
			s2aim = s2aim.Substring(firstDifferentIndex, s2aim.Length - firstDifferentIndex);
			int lastNumberPosition = s2aim.Length;

			for (int i = 0; i < s2aim.Length; i++)
			{
				// Stops at the first non-digit; if the tail is all digits, the position is its length.
				if (!char.IsNumber(s2aim[i]))
				{
					lastNumberPosition = i;
					break;
				}
			}

			string prefix = s1.Substring(0, firstDifferentIndex);
			string suffix = s2aim.Substring(lastNumberPosition, s2aim.Length - lastNumberPosition);


			string numberFormat = "%0{0:D}d"; //%04d
			numberFormat = string.Format(numberFormat, lastNumberPosition);
			string formatString = prefix + numberFormat + suffix;

			bool valid = right.StartsWith(prefix) && right.EndsWith(suffix);
			int startNumber;
			// The char-array Trim overloads strip any characters found in prefix and suffix, not
			// the exact strings, before the middle part is parsed.
			valid = valid && int.TryParse(right.TrimStart(prefix.ToCharArray()).TrimEnd(suffix.ToCharArray()), out startNumber);
			AnalyzeStringPatternData data = new AnalyzeStringPatternData();
			data.isValid = valid;
			data.strFormat = formatString;
			// Throws FormatException when the tail does not start with a digit, for instance when
			// one name is a prefix of the other.
			data.startNumber = int.Parse(s2aim.Substring(0, lastNumberPosition));
			data.suffix = suffix;
			data.prefix = prefix;
			return data;
		}

		public class AnalyzeStringPatternData
		{
			public string strFormat;
			public int startNumber;
			public bool isValid;
			public string suffix;
			public string prefix;
			public string numberingFormat;
		}
	}
}
