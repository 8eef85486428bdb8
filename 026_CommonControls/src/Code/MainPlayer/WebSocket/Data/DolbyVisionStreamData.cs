/*
 * Builds a Dolby Vision payload: one entry for every value of DolbyVisionStreamOutputMode, with
 * its display name, plus the manager's currently selected mode. EnumHelper supplies the name and
 * value pairs, and each value is cast back to the enum.
 */
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Code.MainPlayer.DolbyVisionStream;

using IXVELIO.DataTypeHandle;

using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
	public class DolbyVisionStreamData
	{
		public List<DolbyVisionDisplayManagement> dolbyVisionDisplayManagement { get; set; }
		public DolbyVisionStreamOutputMode selectedOutputMode { get; set; }

		public static DolbyVisionStreamData Create(DolbyVisionStreamManager dolbyVisionStreamMgr)
		{
			DolbyVisionStreamData d = new DolbyVisionStreamData();

			var itemSource = EnumHelper.GetItemsSourceFromEnumType(typeof(DolbyVisionStreamOutputMode));
			d.dolbyVisionDisplayManagement = itemSource.Select(m => new DolbyVisionDisplayManagement() { text = m.DisplayName, outputMode = (DolbyVisionStreamOutputMode)m.Value }).ToList();

			// The selection is read from the manager at creation time. Later changes need a new
			// Create call.
			d.selectedOutputMode = dolbyVisionStreamMgr.SelectedOutputMode;

			return d;
		}

		public class DolbyVisionDisplayManagement
		{
			public string text;
			public DolbyVisionStreamOutputMode outputMode;
		}
	}
}
