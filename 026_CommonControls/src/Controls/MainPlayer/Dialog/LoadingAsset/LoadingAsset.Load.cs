using System;

namespace CommonControls.Controls.MainPlayer.Dialog.LoadingAsset
{
	public partial class LoadingAsset
	{
		/// <summary>
		/// The package this dialog is loading.
		/// </summary>
		public CommonControls.Code.MainPlayer.Data.AssetPackage assetPackage { get; set; }

		/// <summary>
		/// Called with this dialog when Escape is pressed on it.
		/// </summary>
		public Action<LoadingAsset> canceled;

		/// <summary>
		/// Called with this dialog once it has closed.
		/// </summary>
		public Action<LoadingAsset> finished;

		private bool _isCancelEnabled;
		/// <summary>
		/// Whether the load shown may be cancelled; the player sets it for network streams.
		/// </summary>
		public bool isCancelEnabled
		{
			get { return _isCancelEnabled; }
			set
			{
				if (_isCancelEnabled == value) return;
				_isCancelEnabled = value;
				OnPropertyChanged(nameof(isCancelEnabled));
			}
		}
	}
}
