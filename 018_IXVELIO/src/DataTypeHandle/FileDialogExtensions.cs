/*
 * Builds a FileDialog filter string from FD_Filter entries and picks the filter the dialog starts
 * on; FD_Filter holds a description, an extension list and a default flag, and raises change
 * notifications when one of them changes.
 */
using Microsoft.Win32;
using IXVELIO.Object;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXVELIO.DataTypeHandle
{

	public static class FileDialogExtensions
	{


		public static void SetFilters(this FileDialog ofd, List<FD_Filter> filters)
		{
			var sl = new List<string>();
			int? fIndex = null;
			for (int i = 0; i < filters.Count; i++)
			{
				var f = filters[i];
				var des = f.description;
				var exts = f.exts.sJoin(";", "", "*", "");
				var deswithext = " (" + exts + ")";
				// Each entry becomes a "description (patterns)|patterns" pair, and the pairs are
				// then joined with "|" into FileDialog.Filter syntax.
				sl.Add(string.Format("{0}{1}|{2}", des, deswithext, exts));
				if (fIndex == null && f.isDefault)
				{
					// FilterIndex is 1-based, hence i + 1; only the first default counts, and when
					// no entry is default the index is left unchanged.
					fIndex = i + 1;
				}
			}
			ofd.Filter = sl.sJoin("|");
			if (fIndex != null) ofd.FilterIndex = fIndex.Value;
		}

		public class FD_Filter : ObjectWithApplyDefaultValue
		{
			private bool _isDefault;

			[DefaultValue(false)]
			public bool isDefault
			{
				get => _isDefault;
				set
				{
					if (_isDefault == value)
						return;

					_isDefault = value;
					OnPropertyChanged(nameof(isDefault));
				}
			}
			private string _description;

			public string description
			{
				get => _description;
				set
				{
					if (string.Equals(_description, value))
						return;

					_description = value;
					OnPropertyChanged(nameof(description));
				}
			}

			private List<string> _exts;

			public List<string> exts
			{
				get => _exts;
				set
				{
					// object.Equals on lists compares references, so editing the list in place
					// raises no notification.
					if (object.Equals(_exts, value))
						return;

					_exts = value;
					OnPropertyChanged(nameof(exts));
				}
			}


			public FD_Filter()
			{
				this.exts = new List<string>();
			}
		}
	}

}
