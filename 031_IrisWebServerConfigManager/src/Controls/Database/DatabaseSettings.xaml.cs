/*
 * Lets the user edit, save and test database credentials held by the ConnectionManager singleton.
 * The constructor takes a working copy from CloneWithSerializeString, and the manager's
 * credentials are reassigned only when Save copies credentials.data back and persists it through
 * SaveCredentials. The Save command is enabled only while the working copy reports isChanged. The
 * test-connection command toggles a background process: it starts TestConnection if the process is
 * idle and cancels it if it is running. Closing the hosting window also cancels it, through a
 * Closing handler attached on Loaded.
 */
using IrisWebServerLibrary.Database;
using IXVELIO.Events;
using IXVELIO.Serialization;
using IXVELIO.WPF.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;

namespace IrisWebServerConfigManager.Controls.Database
{
    public partial class DatabaseSettings : UserControl, INotifyPropertyChanged
    {
        CredentialsWithInitialSerializeString _credentials;
        public CredentialsWithInitialSerializeString credentials
        {
            get => _credentials;
            set
            {
                // Returns early on an equal value so PropertyChanged fires only on a real change
                // and bindings are not refreshed needlessly.
                if (Equals(_credentials, value)) { return; }
                _credentials = value;
                OnPropertyChanged();
            }
        }

        TestConnectionProcess _testConnectionProcess;
        public TestConnectionProcess testConnectionProcess 
        { 
            get => _testConnectionProcess; 
            set
            {
                // Same equality guard as credentials: notify only when the process instance
                // actually changes.
                if (Equals(_testConnectionProcess, value)) { return; }
                _testConnectionProcess = value;
                OnPropertyChanged();
            }
        }
        #region constructors

        public DatabaseSettings()
        {
            // The process and credentials are both assigned before InitializeComponent, so they
            // already exist when the XAML is loaded.
            testConnectionProcess = new TestConnectionProcess(TestConnection, TestConnectionResultHandle);
            var connectionManager = Singleton<ConnectionManager>.Instance;
            // Edits go to the object returned here; the manager's own credentials are reassigned
            // only in Save.
            credentials = connectionManager.credentials.CloneWithSerializeString();

            // Binding on the control itself lets Save and ToggleTestConnection raised by any
            // element inside it reach these handlers.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Save, Save_Executed, Save_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ToggleTestConnection, ToggleTestConnection_Executed, ToggleTestConnection_CanExecute));
            Loaded += DatabaseSettings_Loaded;

            InitializeComponent();
        }

        private void DatabaseSettings_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            // Window.GetWindow returns null when the control is not hosted in a window, and then
            // no Closing handler is attached.
            if (win != null) { 
                ExWeakEventManagerHelper.RemoveAndAddHandler<Window, CancelEventArgs>(win, "Closing", Win_Closing);
            }
        }
        #endregion
        #region properties
        public class Commands
        {
            public static RoutedUICommand ToggleTestConnection = new RoutedUICommand(
                "ToggleTestConnection", "ToggleTestConnection", typeof(Commands));
        }

        public class TestConnectionTaskResult : TaskResult
        { }

        public class TestConnectionProcess : TaskProcessWithSingleRun<TestConnectionTaskResult>
        {
            public TestConnectionProcess( 
                Func<CancellationToken, TestConnectionTaskResult> inAction,
                Action<TestConnectionTaskResult> inResultCallback
                ) 
                : base(inAction, inResultCallback)
            { }
        }
        #endregion
        #region event
        private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops a test still in flight when the window closes; e is left untouched, so the
            // close itself goes ahead.
            testConnectionProcess.Cancel();
        }
        #endregion
        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        /// <summary>
        /// Returns true when it is fine to proceed: unchanged credentials give true, forWinClosing
        /// gives true without asking, No gives true, and Yes gives Save's result. Because of the
        /// short-circuit &amp;&amp;, Save runs only after Yes, so a failed save after Yes returns
        /// false.
        /// </summary>
        bool PromptIfNotSave(bool forWinClosing = false)
        {
            if (!credentials.isChanged) { return true; }
            if (!forWinClosing 
                && (System.Windows.MessageBox.Show("Credentials changed not saved, do you want to save it?",
                "",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.Yes
                ) == MessageBoxResult.Yes
                && !Save()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when SaveCredentials completes; an exception is shown and yields
        /// false, but the manager already holds credentials.data because that assignment comes
        /// first.
        /// </summary>
        bool Save()
        {
            var connectionManager = Singleton<ConnectionManager>.Instance;
            try
            {
                connectionManager.credentials = credentials.data;
                connectionManager.SaveCredentials();
                // Runs only after SaveCredentials returns, passing the credentials just persisted
                // back to the working copy.
                credentials.UpdateSerializeString(connectionManager.credentials);
                System.Windows.MessageBox.Show("Saved");
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            return false;
        }
        #region routed command handlers
        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF re-queries this handler, so the Save command's enabled state follows isChanged
            // as the user edits.
            e.CanExecute = credentials.isChanged;
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
        }
        private void ToggleTestConnection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private async void ToggleTestConnection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // One command serves as both start and cancel: a run in progress is cancelled instead
            // of being started again.
            if (testConnectionProcess.isRunning)
            {
                testConnectionProcess.Cancel();
                return;
            }
            // Nothing follows the await, so ConfigureAwait(false) leaves no code here to run off
            // the UI thread; the outcome goes to TestConnectionResultHandle through the callback
            // given in the constructor.
            await testConnectionProcess.ActionTask().ConfigureAwait(false);
        }
        #endregion
        TestConnectionTaskResult TestConnection(CancellationToken cancelToken)
        {
            return TaskHelper.WrapperForTaskResult<TestConnectionTaskResult>((rs) => {
                // The cancel token is checked only after the blocking test returns, so a cancel
                // takes effect once the test call itself completes.
                // TestConnection reports a failed connection as false, not by throwing.
                if (!ConnectionManager.TestConnection(credentials.data)) { throw new Exception("Could not connect to the database"); }
                cancelToken.ThrowIfCancellationRequested();
                // Reached only when the test succeeded and no cancel was requested; failures leave
                // through the thrown exception.
                rs.status = TestConnectionTaskResult.Status.success;
            });
        }

        void TestConnectionResultHandle(TestConnectionTaskResult rs)
        {
            switch (rs.status)
            {
                case TestConnectionTaskResult.Status.success:
                    break;
                case TestConnectionTaskResult.Status.exception:
                    break;
            }
            
        }
    }
}
