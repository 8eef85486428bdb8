/*
 * Playback options page that builds the list of deinterlace modes for the view before loading its
 * XAML, leaving out the AUTO mode. The list is held in a property that raises PropertyChanged, so
 * a bound control sees any list assigned later.
 */
using System.Collections.Generic;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for Playback.xaml
    /// </summary>
    public partial class Playback : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        // ##### Public properties #####
        #region - Public properties -----------------------------------------------------------------------------------

        private IEnumerable<IXVELIO.DataTypeHandle.EnumHelper.ValueDisplayNameData> _deinterlaceModeChoices;
        /// <summary>
        /// Entries are ValueDisplayNameData items generated from the DeinterlaceMode enum.
        /// </summary>
        public IEnumerable<IXVELIO.DataTypeHandle.EnumHelper.ValueDisplayNameData> deinterlaceModeChoices
        {
            get { return _deinterlaceModeChoices; }
            set
            {
                // Assigning the same or an equal list is ignored, so no change notification is
                // sent.
                if (object.Equals(_deinterlaceModeChoices, value))
                {
                    return;
                }

                _deinterlaceModeChoices = value;
                OnPropertyChanged("deinterlaceModeChoices");
            }
        }

        #endregion


        // ##### Constructor & Destructor #####
        #region - Constructor & Destructor ----------------------------------------------------------------------------

        public Playback()
        {
            // Built before InitializeComponent so the first binding pass already finds the list.
            // The predicate is false only for AUTO, which keeps AUTO out of the choices.
            deinterlaceModeChoices = IXVELIO.DataTypeHandle.EnumHelper.GetItemsSourceFromEnumType(typeof(Code.MainPlayer.Data.AXPlayerWrapper.DeinterlaceMode),
                                                                                              // AUTO mode is only available at the time of playback.
                                                                                              (obj) => (Code.MainPlayer.Data.AXPlayerWrapper.DeinterlaceMode)obj != Code.MainPlayer.Data.AXPlayerWrapper.DeinterlaceMode.AUTO);

            InitializeComponent();
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
