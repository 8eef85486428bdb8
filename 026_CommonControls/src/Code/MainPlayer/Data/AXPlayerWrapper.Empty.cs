using System.ComponentModel;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
	{
	}
}
