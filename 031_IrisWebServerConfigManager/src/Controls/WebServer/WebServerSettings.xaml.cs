/*
 * Edits the web server's port numbers. The constructor loads configurations through a Manager and
 * copies the nginx HTTP and SSL ports and the PHP FastCGI ports into a Setting. The control keeps
 * a JSON-snapshotted clone of that Setting in setting. The Save routed command is enabled while
 * setting.isChanged is true and runs Save, which rejects duplicate ports, writes the ports back
 * through the Manager, stops and starts the service through ServiceManager.Instance, and then
 * refreshes the snapshot. PromptIfNotSave leads into the same Save path when changes are pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Collections.ObjectModel;
using IrisWebServerLibrary;
using IrisWebServerLibrary.Service;
using IXVELIO.ProgramPattern;
using IrisWebServerConfigManager.Themes;
using IXVELIO.WPF.Commands;
using IXVELIO.DataTypeHandle;

namespace IrisWebServerConfigManager.Controls.WebServer
{
    public partial class WebServerSettings : UserControl, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Pairs the edited Setting (data) with the JSON it was cloned from; Save_CanExecute,
        /// PromptIfNotSave and Save all read it.
        /// </summary>
        private SettingWithInitialSerializeString _setting;
        public SettingWithInitialSerializeString setting
        {
            get { return _setting; }
            set
            {
                if (object.Equals(_setting, value))
                    return;

                _setting = value;
                OnPropertyChanged("setting");
            }
        }

        private Manager _manager;
        /// <summary>
        /// Created once in the constructor; its configurations supply the initial ports and are
        /// also the object Save writes back into.
        /// </summary>
        private Manager manager
        {
            get { return _manager; }
            set
            {
                if (object.Equals(_manager, value))
                    return;

                _manager = value;
                OnPropertyChanged("manager");
            }
        }
        #endregion
        #region Methods
        public WebServerSettings()
        {
            manager = new Manager();
            // Must run before configurations is read below, because the Setting is built from
            // configs.nginx and configs.php.
            manager.LoadConfigurations();
            var configs = manager.configurations;

            var setting = new Setting();
            setting.WebServerPortNo = new Setting.PortNoWrapper() { PortNo = configs.nginx.portNo };
            setting.WebServerPortNoSSL = new Setting.PortNoWrapper() { PortNo = configs.nginx.portNoSSL };
            #region Add php fast cgi port into setting.PhpCGIPortNos
            // Each FastCGI port gets its own wrapper, in the order the configuration lists them.
            setting.PhpCGIPortNos.AddRange((from p in configs.php.cgiPorts select new Setting.PortNoWrapper() { PortNo = p }));
            #endregion
            // The clone's data is a separate object produced by a JSON round-trip, and its
            // serialize string is the JSON of the loaded values.
            this.setting = setting.CloneWithSerializeString();

            // Binds the shared Save routed command to this control, enabled through
            // Save_CanExecute and handled by Save_Executed.
            this.CommandBindings.Add(new CommandBinding(
                GeneralRoutedUICommands.Save,
                new ExecutedRoutedEventHandler(Save_Executed),
                new CanExecuteRoutedEventHandler(Save_CanExecute)));

            InitializeComponent();
        }


        /// <summary>
        /// Returns true when the caller may go on: there are no pending changes, forWinClosing is
        /// set (the changes are left unsaved without asking), or the user answers anything but Yes.
        /// Only a Yes calls Save, so false means a save was tried and failed.
        /// </summary>
        private bool PromptIfNotSave(bool forWinClosing = false)
        {
            if (!setting.isChanged)
                return true;

            if (forWinClosing)
                return true;
            else if (System.Windows.MessageBox.Show("Web server settings changed but not saved, Do you want to save it?", "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != System.Windows.MessageBoxResult.Yes)
                return true;

            return Save();
        }

        /// <summary>
        /// Puts the HTTP, SSL and FastCGI ports into one list and stops if any value repeats. For
        /// example, 80, 443 and FastCGI ports 9000 and 9000 give four entries but three distinct
        /// values, so the message is shown and false is returned before anything is written.
        /// </summary>
        private bool Save()
        {
            var port = setting.data.WebServerPortNo.PortNo;
            var portSSL = setting.data.WebServerPortNoSSL.PortNo;
            // This is a deferred LINQ query over the wrappers; it is enumerated again when it is
            // passed to ApplyNewPortNo.
            var fastCGIPorts = setting.data.PhpCGIPortNos.Select(p => p.PortNo);

            var allPorts = new List<int>();
            allPorts.Add(port);
            allPorts.Add(portSSL);
            allPorts.AddRange(fastCGIPorts);

            if(allPorts.Distinct().Count() != allPorts.Count())
            {
                System.Windows.MessageBox.Show("Some port numbers are duplicated.", "Save web server settings", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            #region Apply Changes
            try
            {
                // The configuration is changed and saved before the service is touched, so if
                // stopping or starting fails, the new ports are already written while the
                // UpdateSerializeString call below is skipped.
                manager.configurations.ApplyNewPortNo(port, portSSL, fastCGIPorts);
                manager.SaveConfigurations();

                var svcMan = ServiceManager.Instance;
                // An ERROR from Stop or Start, or NOT_REGISTERED from Start, becomes an exception
                // that the catch block reports.
                var result = svcMan.Stop();
                if (result.result == ServiceManager.ServiceActionResult.Result.ERROR) { throw new Exception("Service could not be stopped"); }
                result = svcMan.Start();
                if (result.result == ServiceManager.ServiceActionResult.Result.ERROR) { throw new Exception("Service could not be started"); }
                if (result.result == ServiceManager.ServiceActionResult.Result.NOT_REGISTERED) { throw new Exception("Service not registered"); }

                // Reached only when every step above succeeded; the saved data is passed to
                // UpdateSerializeString.
                setting.UpdateSerializeString(setting.data);
                System.Windows.MessageBox.Show("Saved succesfully", "Save Web Server Settings", MessageBoxButton.OK);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including those thrown above, shows only its message and falls
                // through to return false.
                System.Windows.MessageBox.Show(ex.Message);
            }
            #endregion

            return false;
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = setting.isChanged;
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The bool result is discarded; Save reports success or failure itself through message
            // boxes.
            Save();
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
        #region Classes
        /// <summary>
        /// The serializable form of the edited ports: one wrapper each for the HTTP and SSL ports,
        /// plus a collection for the FastCGI ports. Each setter notifies only when a different
        /// reference is assigned.
        /// </summary>
        public class Setting : IXVELIO.Object.ObjectWithApplyDefaultValue, IXVELIO.Serialization.ISerializable
        {
            #region Properties
            private PortNoWrapper _WebServerPortNo;
            public PortNoWrapper WebServerPortNo
            {
                get { return _WebServerPortNo; }
                set
                {
                    if (object.Equals(_WebServerPortNo, value))
                        return;

                    _WebServerPortNo = value;
                    OnPropertyChanged("WebServerPortNo");
                }
            }
            private PortNoWrapper _WebServerPortNoSSL;
            public PortNoWrapper WebServerPortNoSSL
            {
                get { return _WebServerPortNoSSL; }
                set
                {
                    if (object.Equals(_WebServerPortNoSSL, value))
                        return;

                    _WebServerPortNoSSL = value;
                    OnPropertyChanged("WebServerPortNoSSL");
                }
            }
            private ObservableCollection<PortNoWrapper> _PhpCGIPortNos;
            public ObservableCollection<PortNoWrapper> PhpCGIPortNos
            {
                get { return _PhpCGIPortNos; }
                set
                {
                    if (object.Equals(_PhpCGIPortNos, value))
                        return;

                    _PhpCGIPortNos = value;
                    OnPropertyChanged("PhpCGIPortNos");
                }
            }
            #endregion
            #region Constructors
            public Setting()
            {
                // Created up front so the WebServerSettings constructor can AddRange into it
                // directly after new Setting().
                PhpCGIPortNos = new ObservableCollection<PortNoWrapper>();
            } 
            #endregion
            #region Methods
            public static string Serialize(Setting data)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented, jsonSerializerSettings);
            }

            public string Serialize()
            {
                return Setting.Serialize(this);
            }

            public static Setting Deserialize(string json)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<Setting>(json, jsonSerializerSettings);
            }

            /// <summary>
            /// Clone the object with initial serialize string values
            /// <para>This can be used to determine whether the object is has taken changed</para>
            /// </summary>
            /// <returns></returns>
            public SettingWithInitialSerializeString CloneWithSerializeString()
            {
                // Round-trips this instance through JSON: data becomes a separate object with the
                // same values, and serializeString keeps the exact JSON it came from.
                var json = this.Serialize();
                var settingWithJson = new SettingWithInitialSerializeString() { data = Deserialize(json), serializeString = json };
                return settingWithJson;
            }
            #endregion

            /// <summary>
            /// Shared by Serialize and Deserialize. With DefaultValueHandling.Ignore, members that
            /// hold their default value, such as a PortNo of 0 or a null wrapper, are left out of
            /// the JSON, and on reading they keep what the constructor set.
            /// </summary>
            public static Newtonsoft.Json.JsonSerializerSettings jsonSerializerSettings = 
                IXVELIO.Serialization.JsonNet.JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored(
                (js) =>
                {
                    js.DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore;
                });

            /// <summary>
            /// Holds one port number. The 1 to 65535 range is declared only as a data annotation;
            /// the setter just skips unchanged values before notifying.
            /// </summary>
            public class PortNoWrapper : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                private int _PortNo;
                [System.ComponentModel.DataAnnotations.Range(1, 65535)]
                public int PortNo
                {
                    get { return _PortNo; }
                    set
                    {
                        if (_PortNo == value)
                            return;

                        _PortNo = value;
                        OnPropertyChanged("PortNo");
                    }
                }
            }
        }
        /// <summary>
        /// Pairs a Setting with its initial serialize string; this is the type of the setting
        /// property.
        /// </summary>
        public class SettingWithInitialSerializeString : IXVELIO.Serialization.DataWithInitialSerializeString<Setting>
        {

        }
        public class Commands
        {
        }
        #endregion
    }
}
