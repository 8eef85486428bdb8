/*
 * Shows the player's QC job manager, which the constructor takes from the AXPlayerController
 * singleton, and forwards ActionControlFire command invocations to it. The command carries the
 * action control to fire as its parameter. The handler does nothing when the parameter is missing
 * or of another type; otherwise it calls qcJobManager.ActionControlFire.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.QcJobManager;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using ActionControl = CommonControls.Code.MainPlayer.QcJobManager.QcJobManager.ActionControls.ActionControl;


namespace CommonControls.Controls.MainPlayer.QcJob
{
    /// <summary>
    /// Interaction logic for QcJob.xaml
    /// </summary>
    public partial class QcJob : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Has change notification so bindings can observe it; in this code it is set only once, in
        /// the constructor.
        /// </summary>
        private QcJobManager _qcJobManager;
        public QcJobManager qcJobManager
        {
            get { return _qcJobManager; }
            set
            {
                if (object.Equals(_qcJobManager, value))
                    return;
                _qcJobManager = value;
                OnPropertyChanged("qcJobManager");
            }
        }

        public class Commands
        {
            public Commands()
            { }
            /// <summary>
            /// Static and shared by all instances; whoever invokes it passes the ActionControl as
            /// the command parameter.
            /// </summary>
            public static readonly RoutedUICommand ActionControlFire = new RoutedUICommand("Action Control Fire", "ActionControlFire", typeof(Commands));
        }


        static QcJob()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QcJob), new FrameworkPropertyMetadata(typeof(QcJob)));
        }

        public QcJob()
        {
            // Assigned before InitializeComponent so the manager is already in place when the XAML
            // and its bindings load.
            qcJobManager = AXPlayerController.Instance().qcJobManager;
            CommandBindings.Add(new CommandBinding(Commands.ActionControlFire, ActionControlFire_Executed, ActionControlFire_CanExecute));
            InitializeComponent();
            this.MouseDoubleClick += QcJob_MouseDoubleClick;
        }

        private void QcJob_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void ActionControlFire_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; checking the parameter is left to ActionControlFire_Executed.
            e.CanExecute = true;
        }

        private void ActionControlFire_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The cast with as gives null for a missing or wrong-typed parameter, and in that case
            // nothing fires.
            var actionControl = e.Parameter as ActionControl;
            if (actionControl == null)
                return;

            qcJobManager.ActionControlFire(actionControl);
        }

        #region INotifyPropertyChanged member
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }




    public partial class Generic : ResourceDictionary
    {
        public Generic()
        {
        }
    }
}
