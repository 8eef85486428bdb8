/*
 * Tracks the QC job currently open in the player and a configurable set of buttons that launch
 * external programs. OpenJob records the job, starts listening to the player controller, and opens
 * a 600 by 400 window that hosts the QcJob control. When the controller reports a new current
 * asset package, or CloseJob is called directly, the listener is removed and the job is cleared.
 * Firing a control starts a process for each of its command-line actions. The whole button tree
 * can be written to and read from indented JSON.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.QcJob;
using IrisQCManagerWebAPI.Data;
using IXVELIO.Diagnostics;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Windows;
using IXVELIO.WPF.Windows.RWindow;
using System.Collections.ObjectModel;
using System.Diagnostics;
using IXVELIO.Object;


namespace CommonControls.Code.MainPlayer.QcJobManager
{
    /// <summary>
    /// OpenJob and CloseJob dereference axPlayerController, so they need an instance built with the
    /// constructor that takes a controller; the parameterless constructor leaves every field null.
    /// </summary>
    public class QcJobManager : Singleton<QcJobManager>, INotifyPropertyChanged
    {
        

        /// <summary>
        /// Supplies the current asset package notifications and the main window used as owner; set
        /// only by the constructor.
        /// </summary>
        AXPlayerController axPlayerController
        {
            get
            {
                return _axPlayerController;
            }
            set
            {
                if (Equals(_axPlayerController, value))
                {
                    return;
                }
                _axPlayerController = value;
                OnPropertyChanged(nameof(axPlayerController));
            }
        }
        AXPlayerController _axPlayerController;
        /// <summary>
        /// The job that is open; it is null when no job is open, which is the state CloseJob
        /// returns to.
        /// </summary>
        public AssignedJob currentJob
        {
            get
            {
                return _currentJob;
            }
            set
            {
                if (Equals(_currentJob, value))
                {
                    return;
                }
                _currentJob = value;
                OnPropertyChanged(nameof(currentJob));
            }
        }
        AssignedJob _currentJob;

        /// <summary>
        /// Button set offered to the UI; the Fire methods take their set as an argument rather than
        /// reading this property.
        /// </summary>
        public ActionControls actionControls
        {
            get
            {
                return _actionControls;
            }
            set
            {
                if (Equals(_actionControls, value))
                {
                    return;
                }
                _actionControls = value;
                OnPropertyChanged(nameof(actionControls));
            }
        }
        ActionControls _actionControls;

        public QcJobManager()
        {

        }
        /// <summary>
        /// Seeds two default controls, each with one command-line action and no arguments:
        /// "notepad" launches notepad and "calculator" launches calc. Nothing runs until a control
        /// is passed to ActionControlFire.
        /// </summary>
        public QcJobManager(AXPlayerController inAxPlayerController)
        {
            axPlayerController = inAxPlayerController;
            actionControls = new ActionControls()
            {
                controls =new ObservableCollection<ActionControls.ActionControl>()
                {
                    new ActionControls.ActionControl()
                    {
                        displayText = "notepad",
                        actions = new ObservableCollection<ActionControls.ActionControl.Action>()
                        {
                            new ActionControls.ActionControl.Action()
                            {
                                type=ActionControls.ActionControl.Action.ActionType.COMMAND_LINE,
                                processConfig=new ActionControls.ActionControl.Action.ProcessConfig()
                                {
                                    FileName="notepad",
                                }
                            }
                        }
                    },
                    new ActionControls.ActionControl()
                    {
                        displayText = "calculator",
                        actions = new ObservableCollection<ActionControls.ActionControl.Action>()
                        {
                            new ActionControls.ActionControl.Action()
                            {
                                type=ActionControls.ActionControl.Action.ActionType.COMMAND_LINE,
                                processConfig=new ActionControls.ActionControl.Action.ProcessConfig()
                                {
                                    FileName="calc",
                                }
                            }
                        }
                    }
                },
            };
        }
        /// <summary>
        /// Any notification other than currentAssetPackage is ignored; a change of asset package
        /// ends the open job through CloseJob.
        /// </summary>
        void AxPlayerController_CurrentAssetPackagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(axPlayerController.currentAssetPackage))
            {
                CloseJob();
            }
        }


        public void OpenJob(AssignedJob job)
        {
            // A null job changes nothing: the current job, the subscription and any open window
            // stay as they were.
            if (job == null)
                return;

            // The handler is removed before it is added, so repeated OpenJob calls leave exactly
            // one subscription and CloseJob runs once per asset change, not once per call.
            currentJob = job;
            
            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged -= AxPlayerController_CurrentAssetPackagePropertyChanged;
            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged += AxPlayerController_CurrentAssetPackagePropertyChanged;

            // Each call opens a new non-modal window owned by the main window; a QcJob window
            // opened earlier is not closed here.
            var window=RWindow.WindowWrapper(new QcJob(), axPlayerController.mainWindowAsOwner);
            window.Width = 600;
            window.Height = 400;
            // Manual sizing keeps the explicit 600 by 400 size instead of shrinking or growing to
            // fit the content.
            window.SizeToContent = SizeToContent.Manual;
            window.Show();

        }
        /// <summary>
        /// Removing a handler that is not attached does nothing in C#, so a second CloseJob only
        /// sets currentJob to null again.
        /// </summary>
        public void CloseJob()
        {
            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged -= AxPlayerController_CurrentAssetPackagePropertyChanged;
            currentJob = null;
        }

        /// <summary>
        /// Reads .controls without a check, so a null set throws here.
        /// </summary>
        public void ActionControlsFire(ActionControls actionControls)=>
            ActionControlsFire(actionControls.controls);
        /// <summary>
        /// Controls fire in collection order. Process.Start does not wait for the started program
        /// to exit, so programs from different controls run side by side.
        /// </summary>
        public void ActionControlsFire(IEnumerable<ActionControls.ActionControl> actionControls)
        {
            foreach (var action in actionControls)
            {
                ActionControlFire(action);
            }
        }
        public void ActionControlFire(ActionControls.ActionControl actionControl)
        {
            foreach (var action in actionControl.actions)
            {
                // Only COMMAND_LINE actions do anything here; JOB_QC_PASSED_SUCCESS and
                // JOB_QC_PASSED_FAIL entries are passed over.
                if (action.type == ActionControls.ActionControl.Action.ActionType.COMMAND_LINE)
                {
                    // The pattern binds processConfig and skips any action whose configuration is
                    // null.
                    if (action.processConfig is var processConfig && processConfig != null)
                    {
                        ProcessStartInfo processStartInfo = processConfig.GetProcessStartInfo();
                        // A failed launch, such as an unknown file name, is caught, so the
                        // remaining actions and controls still run.
                        try
                        {
                            Process.Start(processStartInfo);
                        }
                        catch (Exception ex)
                        {
                            // Uses the controller singleton rather than the stored field. Outside
                            // GUI mode the error is dropped without a message.
                            if (AXPlayerController.Instance().isGUIMode())
                            {
                                MessageBox.Show(ex.Message, ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        }
                    }
                }
            }

        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// NonSerialized targets the event's backing field, so subscribers are never written by
        /// binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Serializable tree of button definitions: controls hold actions, and command-line actions
        /// hold a process configuration.
        /// </summary>
        public class ActionControls : INotifyPropertyChanged
        {
            public ObservableCollection<ActionControl> controls
            {
                get
                {
                    return _controls;
                }
                set
                {
                    if (Equals(_controls, value))
                    {
                        return;
                    }
                    _controls = value;
                    OnPropertyChanged(nameof(controls));
                }
            }

            ObservableCollection<ActionControl> _controls;

            /// <summary>
            /// Starts with an empty list so a new instance can be filled without a null check.
            /// </summary>
            public ActionControls()
            {
                controls = new ObservableCollection<ActionControl>();
            }


            #region json serialize and deserialize

            /// <summary>
            /// / return json serializing string
            /// </summary>
            /// <returns></returns>
            public string Serialize()
            {
                //            Formatting    Output formatting.
                //DefaultValueHandling    How null default are handled during serialization and deserialization.
                return Newtonsoft.Json.JsonConvert.SerializeObject(this,
                    new Newtonsoft.Json.JsonSerializerSettings()
                    {
                        Formatting = Newtonsoft.Json.Formatting.Indented,
                        DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore
                    });
            }
            /// <summary>
            /// get an ActionControls object from json string
            /// </summary>
            /// <param name="json">json string</param>
            /// <returns></returns>
            public static ActionControls Deserialize(string json)
            {
                // Replace makes the deserializer build new collections instead of adding JSON
                // entries to the empty ones the constructors create, so a control read back holds
                // exactly the listed actions. Serialize omits default values, so a type of 0 is
                // left out of the JSON; when read back, the missing field defaults to 0 again,
                // which is JOB_QC_PASSED_SUCCESS.
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<ActionControls>
                      (json, new Newtonsoft.Json.JsonSerializerSettings()
                      {
                          ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace,
                      });
                }
                catch (Exception ex)
                {
                }
                // Reached when parsing throws, so malformed JSON yields null and callers must
                // check for it.
                return null;
            }

            #endregion

            #region INotifyPropertyChanged Members

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            /// <summary>
            /// One button: displayText is its label, and its actions are processed in list order
            /// when it is fired.
            /// </summary>
            public class ActionControl : INotifyPropertyChanged
            {
                public string displayText
                {
                    get
                    {
                        return _displayText;
                    }
                    set
                    {
                        if (string.Equals(_displayText, value, StringComparison.Ordinal))
                        {
                            return;
                        }
                        _displayText = value;
                        OnPropertyChanged(nameof(displayText));
                    }
                }
                public ObservableCollection<Action> actions
                {
                    get
                    {
                        return _actions;
                    }
                    set
                    {
                        if (Equals(_actions, value))
                        {
                            return;
                        }
                        _actions = value;
                        OnPropertyChanged(nameof(actions));
                    }
                }

                string _displayText;
                ObservableCollection<Action> _actions;

                /// <summary>
                /// Empty action list by default so ActionControlFire can loop over it without a
                /// null check.
                /// </summary>
                public ActionControl()
                {
                    actions = new ObservableCollection<Action>();
                }

                #region INotifyPropertyChanged Members

                [field: NonSerialized]
                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
                #endregion

                public class Action : INotifyPropertyChanged
                {
                    public ActionType type
                    {
                        get
                        {
                            return _type;
                        }
                        set
                        {
                            if (_type == value)
                            {
                                return;
                            }
                            _type = value;
                            OnPropertyChanged(nameof(type));
                        }
                    }
                    ActionType _type;
                    /// <summary>
                    /// Read only for COMMAND_LINE actions; when it is null, firing skips the
                    /// action.
                    /// </summary>
                    public ProcessConfig processConfig
                    {
                        get
                        {
                            return _processConfig;
                        }
                        set
                        {
                            if (Equals(_processConfig, value))
                            {
                                return;
                            }
                            _processConfig = value;
                            OnPropertyChanged(nameof(processConfig));
                        }
                    }
                    ProcessConfig _processConfig;

                    /// <summary>
                    /// The serializer settings shown add no string converter, so these values are
                    /// written as numbers 0, 1 and 2. Reordering or inserting members changes what
                    /// saved JSON means; COMMAND_LINE is stored as 2.
                    /// </summary>
                    public enum ActionType
                    {
                        JOB_QC_PASSED_SUCCESS,
                        JOB_QC_PASSED_FAIL,
                        COMMAND_LINE,
                    }

                    #region INotifyPropertyChanged Members

                    [field: NonSerialized]
                    public event PropertyChangedEventHandler PropertyChanged;
                    public virtual void OnPropertyChanged(string propertyName)
                    {
                        PropertyChangedEventHandler handler = PropertyChanged;
                        if (handler != null)
                        {
                            handler(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    #endregion

                    /// <summary>
                    /// Holds the two process start settings as bindable strings.
                    /// </summary>
                    public class ProcessConfig : INotifyPropertyChanged
                    {
                        public string FileName
                        {
                            get
                            {
                                return _fileName;
                            }
                            set
                            {
                                if (string.Equals(_fileName, value, StringComparison.Ordinal))
                                {
                                    return;
                                }
                                _fileName = value;
                                OnPropertyChanged(nameof(FileName));
                            }
                        }
                        string _fileName;
                        public string Arguments
                        {
                            get
                            {
                                return _arguments;
                            }
                            set
                            {
                                if (string.Equals(_arguments, value, StringComparison.Ordinal))
                                {
                                    return;
                                }
                                _arguments = value;
                                OnPropertyChanged(nameof(Arguments));
                            }
                        }
                        string _arguments;

                        /// <summary>
                        /// Builds a fresh ProcessStartInfo on each call, copying only FileName and
                        /// Arguments; every other setting keeps its ProcessStartInfo default.
                        /// </summary>
                        public ProcessStartInfo GetProcessStartInfo()
                        {
                            return new ProcessStartInfo()
                            {
                                FileName=FileName,
                                Arguments=Arguments,
                            };
                        }
                        #region INotifyPropertyChanged Members

                        [field: NonSerialized]
                        public event PropertyChangedEventHandler PropertyChanged;
                        public virtual void OnPropertyChanged(string propertyName)
                        {
                            PropertyChangedEventHandler handler = PropertyChanged;
                            if (handler != null)
                            {
                                handler(this, new PropertyChangedEventArgs(propertyName));
                            }
                        }
                        #endregion

                    }
                }
            }


        }
    }
}
