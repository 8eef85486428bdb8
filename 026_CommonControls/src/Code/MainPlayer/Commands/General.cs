/*
 * Defines the main player's general commands for opening media, closing, options, file properties,
 * licensing, help, about and exit, and sends each one to an AXPlayerController call or a license
 * call. Each command exists in two forms: a static RoutedUICommand that holds its text, name and
 * any default key gesture, and an instance property that the constructor fills from CmdCopy of
 * that static. InitCommandBinding then pairs each instance command with its Executed handler and,
 * for most, a CanExecute handler, and passes the list to RegisterCommandBinding. Most CanExecute
 * handlers disable the file-opening commands while the annotation project manager reports an open
 * project. Close, properties and Dolby Vision metadata depend on the controller's isLoaded flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;


using System.Diagnostics;

using CommonClass.Applications;
using CommonControls.Controls.MainPlayer;
using CommonControls.Controls.MainPlayer.OpenAsset;

using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;

using static CommonControls.Controls.MainPlayer.Options.Options;

using CommonControls.resources;

using IXVELIO.ProgramPattern;


namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// Command set for the general menu. It fills in the CommandBase contract (InitCommandBinding
    /// and GetShortcutKeysEditableCommands are overrides) and implements INotifyPropertyChanged, so
    /// bindings to the command properties update when a property is given a new command object.
    /// </summary>
    public class General: CommandBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Controller used by every Executed handler except ImportLicense_Executed and
        /// PurchaseLicense_Executed. Several CanExecute handlers also read its isLoaded and
        /// annotations state. It is assigned only in the constructor.
        /// </summary>
        private AXPlayerController axPlayerController;

        /// <summary>
        /// Backing fields of the instance command properties. They start null and are filled by the
        /// constructor through the property setters, so each change to them goes through the
        /// equality check and the PropertyChanged notification.
        /// </summary>
        private RoutedUICommand cmd_OpenFile_;
        private RoutedUICommand cmd_OpenNetworkStream_;
        private RoutedUICommand cmd_OpenTestPattern_;
        private RoutedUICommand cmd_OpenImageSequenceFolder_;
        private RoutedUICommand cmd_OpenDolbyVisionMetadataFile_;
        private RoutedUICommand cmd_OpenQCReportFile_;
        private RoutedUICommand cmd_OpenRecentFile_;
        private RoutedUICommand cmd_CloseFile_;
        private RoutedUICommand cmd_Option_;
        private RoutedUICommand cmd_FileProperties_;
        private RoutedUICommand cmd_LicenseInformation_;
        private RoutedUICommand cmd_ImportLicense_;
        private RoutedUICommand cmd_PurchaseLicense_;
        private RoutedUICommand cmd_Activation_;
        private RoutedUICommand cmd_Help_;
        private RoutedUICommand cmd_About_;
        private RoutedUICommand cmd_Exit_;

        //////////////////////////////////////////////////////////////////////////
        // 命令定义区：
        // OpenFile
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// 命令：OpenFile
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenFile = new RoutedUICommand(Strings.CommandFullName_General_OpenFile, "OpenAsset", typeof(General),
            new InputGestureCollection(new List<InputGesture>()
                    {
                        new KeyGesture(Key.O, ModifierKeys.Control)
                    })
        );

        /// <summary>
        /// The attribute links the property to a key in the Strings resources. OpenRecentFile,
        /// CloseFile, LicenseInformation, ImportLicense, PurchaseLicense, Activation, Help, About
        /// and Exit have no such attribute.
        /// </summary>
        [CommandFullName("CommandFullName_General_OpenFile", typeof(Strings))]
        public RoutedUICommand OpenFile
        {
            get
            {
                return cmd_OpenFile_;
            }
            set
            {
                // Returns early when the new command equals the current one, so assigning the same
                // object again raises no PropertyChanged. object.Equals also treats two nulls as
                // equal, so null to null is a no-op. Every command setter below follows this same
                // pattern.
                if (object.Equals(this.cmd_OpenFile_, value))
                {
                    return;
                }
                this.cmd_OpenFile_ = value;
                // The property name is passed as a literal string. It must match the property's
                // real name, or bindings listening for it will not refresh. This applies to every
                // setter in the class.
                this.OnPropertyChanged("OpenFile");
            }
        }

        /// <summary>
        /// 命令：OpenNetworkStream
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenNetworkStream = new RoutedUICommand(Strings.ContextMenuItem_OpenNetworkStream, "OpenNetworkStream", typeof(General),
            new InputGestureCollection(new List<InputGesture>()
                    {
                        new KeyGesture(Key.U, ModifierKeys.Control)
                    })
        );

        /// <summary>
        /// The static OpenNetworkStream command carries Ctrl+U as its default gesture, just as the
        /// static OpenFile carries Ctrl+O.
        /// </summary>
        [CommandFullName("CommandFullName_General_OpenNetworkStream", typeof(Strings))]
        public RoutedUICommand OpenNetworkStream
        {
            get
            {
                return cmd_OpenNetworkStream_;
            }
            set
            {
                if (object.Equals(this.cmd_OpenNetworkStream_, value))
                {
                    return;
                }
                this.cmd_OpenNetworkStream_ = value;
                this.OnPropertyChanged("OpenNetworkStream");
            }
        }

        /// <summary>
        /// 命令：OpenTestPattern
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenTestPattern = new RoutedUICommand(Strings.ContextMenuItem_OpenTestPattern, "OpenTestPattern", typeof(General));

        /// <summary>
        /// OpenTestPattern and the commands after it are created with no input gestures, so they
        /// have no default shortcut unless one is added to the instance later.
        /// </summary>
        [CommandFullName("CommandFullName_General_OpenTestPattern", typeof(Strings))]
        public RoutedUICommand OpenTestPattern
        {
            get
            {
                return cmd_OpenTestPattern_;
            }
            set
            {
                if (object.Equals(this.cmd_OpenTestPattern_, value))
                {
                    return;
                }
                this.cmd_OpenTestPattern_ = value;
                this.OnPropertyChanged("OpenTestPattern");
            }
        }

        /// <summary>
        /// 命令：OpenImageSequenceFolder
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenImageSequenceFolder = new RoutedUICommand(Strings.ContextMenuItem_OpenImageSequenceFolder, "OpenImageSequenceFolder", typeof(General));

        [CommandFullName("CommandFullName_General_OpenImageSequenceFolder", typeof(Strings))]
        public RoutedUICommand OpenImageSequenceFolder
        {
            get
            {
                return cmd_OpenImageSequenceFolder_;
            }
            set
            {
                if (object.Equals(this.cmd_OpenImageSequenceFolder_, value))
                {
                    return;
                }
                this.cmd_OpenImageSequenceFolder_ = value;
                this.OnPropertyChanged("OpenImageSequenceFolder");
            }
        }

        /// <summary>
        /// 命令：OpenDolbyVisionMetadataFile
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenDolbyVisionMetadataFile = new RoutedUICommand(Strings.ContextMenuItem_OpenDolbyVisionMetadataFile, "OpenDolbyVisionMetadataFile", typeof(General));

        [CommandFullName("CommandFullName_General_OpenDolbyVisionMetadataFile", typeof(Strings))]
        public RoutedUICommand OpenDolbyVisionMetadataFile
        {
            get
            {
                return cmd_OpenDolbyVisionMetadataFile_;
            }
            set
            {
                if (object.Equals(this.cmd_OpenDolbyVisionMetadataFile_, value))
                {
                    return;
                }
                this.cmd_OpenDolbyVisionMetadataFile_ = value;
                this.OnPropertyChanged("OpenDolbyVisionMetadataFile");
            }
        }

        /// <summary>
        /// 命令：OpenQCReportFile
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenQCReportFile = new RoutedUICommand(Strings.ContextMenuItem_OpenQCReportFile, "OpenQCReportFile", typeof(General));

        [CommandFullName("CommandFullName_General_OpenQCReportFile", typeof(Strings))]
        public RoutedUICommand OpenQCReportFile
        {
            get
            {
                return cmd_OpenQCReportFile_;
            }
            set
            {
                if (object.Equals(this.cmd_OpenQCReportFile_, value))
                {
                    return;
                }
                this.cmd_OpenQCReportFile_ = value;
                this.OnPropertyChanged("OpenQCReportFile");
            }
        }

        /// <summary>
        /// 命令：OpenRecentFile
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenRecentFile = new RoutedUICommand("Open Recent File ...", "OpenRecentFile", typeof(General));

        /// <summary>
        /// OpenRecentFile is bound in InitCommandBinding but is not in
        /// GetShortcutKeysEditableCommands. Its static text is a literal string rather than a
        /// Strings resource.
        /// </summary>
        public RoutedUICommand OpenRecentFile
        {
            get
            {
                return cmd_OpenRecentFile_;
            }
            set
            {
                if (object.Equals(this.cmd_OpenRecentFile_, value))
                {
                    return;
                }
                this.cmd_OpenRecentFile_ = value;
                this.OnPropertyChanged("OpenRecentFile");
            }
        }

        /// <summary>
        /// 命令：CloseFile
        /// </summary>
        public static readonly RoutedUICommand cmd_CloseFile = new RoutedUICommand("Close File", "CloseFile", typeof(General));

        public RoutedUICommand CloseFile
        {
            get
            {
                return cmd_CloseFile_;
            }
            set
            {
                if (object.Equals(this.cmd_CloseFile_, value))
                {
                    return;
                }
                this.cmd_CloseFile_ = value;
                this.OnPropertyChanged("CloseFile");
            }
        }

        /// <summary>
        /// 命令：Option
        /// </summary>
        public static readonly RoutedUICommand cmd_Option = new RoutedUICommand(Strings.ContextMenuItem_Options, "Options", typeof(General));

        /// <summary>
        /// The static Option command takes its display text from the context-menu resource, while
        /// its attribute points to a separate full-name resource key.
        /// </summary>
        [CommandFullName("CommandFullName_General_Option", typeof(Strings))]
        public RoutedUICommand Option
        {
            get
            {
                return cmd_Option_;
            }
            set
            {
                if (object.Equals(this.cmd_Option_, value))
                {
                    return;
                }
                this.cmd_Option_ = value;
                this.OnPropertyChanged("Option");
            }
        }

        /// <summary>
        /// 命令：FileProperties
        /// </summary>
        public static readonly RoutedUICommand cmd_FileProperties = new RoutedUICommand("File Properties", "FileProperties", typeof(General));

        /// <summary>
        /// The static FileProperties text is a literal, but the attribute still links the property
        /// to a Strings key.
        /// </summary>
        [CommandFullName("CommandFullName_General_FileProperties", typeof(Strings))]
        public RoutedUICommand FileProperties
        {
            get
            {
                return cmd_FileProperties_;
            }
            set
            {
                if (object.Equals(this.cmd_FileProperties_, value))
                {
                    return;
                }
                this.cmd_FileProperties_ = value;
                this.OnPropertyChanged("FileProperties");
            }
        }

        /// <summary>
        /// 命令：LicenseInformation
        /// </summary>
        public static readonly RoutedUICommand cmd_LicenseInformation = new RoutedUICommand(Strings.LicensingInformation, "LicenseInformation", typeof(General));

        public RoutedUICommand LicenseInformation
        {
            get
            {
                return cmd_LicenseInformation_;
            }
            set
            {
                if (object.Equals(this.cmd_LicenseInformation_, value))
                {
                    return;
                }
                this.cmd_LicenseInformation_ = value;
                this.OnPropertyChanged("LicenseInformation");
            }
        }

        /// <summary>
        /// 命令：ImportLicense
        /// </summary>
        public static readonly RoutedUICommand cmd_ImportLicense = new RoutedUICommand(Strings.ContextMenuItem_ImportLicense, "ImportLicense", typeof(General));

        public RoutedUICommand ImportLicense
        {
            get
            {
                return cmd_ImportLicense_;
            }
            set
            {
                if (object.Equals(this.cmd_ImportLicense_, value))
                {
                    return;
                }
                this.cmd_ImportLicense_ = value;
                this.OnPropertyChanged("ImportLicense");
            }
        }

        /// <summary>
        /// 命令：PurchaseLicense
        /// </summary>
        public static readonly RoutedUICommand cmd_PurchaseLicense = new RoutedUICommand(Strings.PurchaseLicense, "PurchaseLicense", typeof(General));

        public RoutedUICommand PurchaseLicense
        {
            get
            {
                return cmd_PurchaseLicense_;
            }
            set
            {
                if (object.Equals(this.cmd_PurchaseLicense_, value))
                {
                    return;
                }
                this.cmd_PurchaseLicense_ = value;
                this.OnPropertyChanged("PurchaseLicense");
            }
        }

        /// <summary>
        /// 命令：Activation
        /// </summary>
        public static readonly RoutedUICommand cmd_Activation = new RoutedUICommand("Activation", "Activation", typeof(General));

        public RoutedUICommand Activation
        {
            get
            {
                return cmd_Activation_;
            }
            set
            {
                if (object.Equals(this.cmd_Activation_, value))
                {
                    return;
                }
                this.cmd_Activation_ = value;
                this.OnPropertyChanged("Activation");
            }
        }

        /// <summary>
        /// 命令：Help
        /// </summary>
        public static readonly RoutedUICommand cmd_Help = new RoutedUICommand("Help", "Help", typeof(General),
            new InputGestureCollection(new List<InputGesture>()
                    {
                        new KeyGesture(Key.F1)
                    })
        );

        /// <summary>
        /// The static Help command carries F1 as its default gesture, and Help is one of the
        /// commands listed as having an editable shortcut.
        /// </summary>
        public RoutedUICommand Help
        {
            get
            {
                return cmd_Help_;
            }
            set
            {
                if (object.Equals(this.cmd_Help_, value))
                {
                    return;
                }
                this.cmd_Help_ = value;
                this.OnPropertyChanged("Help");
            }
        }

        /// <summary>
        /// 命令：About
        /// </summary>
        public static readonly RoutedUICommand cmd_About = new RoutedUICommand("About", "About", typeof(General));

        public RoutedUICommand About
        {
            get
            {
                return cmd_About_;
            }
            set
            {
                if (object.Equals(this.cmd_About_, value))
                {
                    return;
                }
                this.cmd_About_ = value;
                this.OnPropertyChanged("About");
            }
        }

        /// <summary>
        /// 命令：Exit
        /// </summary>
        public static readonly RoutedUICommand cmd_Exit = new RoutedUICommand("Exit", "Exit", typeof(General),
            new InputGestureCollection(new List<InputGesture>()
                    {
                        new KeyGesture(Key.F4, ModifierKeys.Alt)
                    })
        );

        /// <summary>
        /// Exit keeps the Alt+F4 gesture from its static definition and is not yielded by
        /// GetShortcutKeysEditableCommands, so that shortcut is not offered for editing.
        /// </summary>
        public RoutedUICommand Exit
        {
            get
            {
                return cmd_Exit_;
            }
            set
            {
                if (object.Equals(this.cmd_Exit_, value))
                {
                    return;
                }
                this.cmd_Exit_ = value;
                this.OnPropertyChanged("Exit");
            }
        }


        //////////////////////////////////////////////////////////////////////////
        // 命令响应区：
        //////////////////////////////////////////////////////////////////////////

        public General(AXPlayerController inAXPlayerController)
        {
            // The controller is stored first because the handlers bound later in
            // InitCommandBinding call through it.
            this.axPlayerController = inAXPlayerController;

            // Each of the seventeen instance properties is set from CmdCopy of its static
            // counterpart. The static fields supply the text, name and gestures, and assigning
            // through the setters lets PropertyChanged fire for each change.
            OpenFile = CmdCopy(cmd_OpenFile);
            OpenNetworkStream = CmdCopy(cmd_OpenNetworkStream);
            OpenTestPattern = CmdCopy(cmd_OpenTestPattern);
            OpenImageSequenceFolder = CmdCopy(cmd_OpenImageSequenceFolder);
            OpenDolbyVisionMetadataFile = CmdCopy(cmd_OpenDolbyVisionMetadataFile);
            OpenQCReportFile = CmdCopy(cmd_OpenQCReportFile);
            OpenRecentFile = CmdCopy(cmd_OpenRecentFile);
            CloseFile = CmdCopy(cmd_CloseFile);
            Option = CmdCopy(cmd_Option);
            FileProperties = CmdCopy(cmd_FileProperties);
            LicenseInformation = CmdCopy(cmd_LicenseInformation);
            ImportLicense = CmdCopy(cmd_ImportLicense);
            PurchaseLicense = CmdCopy(cmd_PurchaseLicense);
            Activation = CmdCopy(cmd_Activation);
            Help = CmdCopy(cmd_Help);
            About = CmdCopy(cmd_About);
            Exit = CmdCopy(cmd_Exit);
        }

        /// <summary>
        /// Yields the ten commands whose key gestures may be edited. OpenRecentFile,
        /// LicenseInformation, ImportLicense, PurchaseLicense, Activation, About and Exit are left
        /// out. As an iterator, it reads the properties only when enumerated, so it returns
        /// whatever command objects they hold at that moment.
        /// </summary>
        public override IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands()
        {
            yield return OpenFile;
            yield return OpenNetworkStream;
            yield return OpenTestPattern;
            yield return OpenImageSequenceFolder;
            // The QC report command is yielded before the Dolby Vision metadata command, the
            // reverse of their order in the properties above. Consumers see this yield order.
            yield return OpenQCReportFile;
            yield return OpenDolbyVisionMetadataFile;

            yield return CloseFile;
            yield return Option;
            yield return FileProperties;
            yield return Help;
        }

        /// <summary>
        /// Binds the instance commands, not the static ones, so it must be called after the
        /// constructor has filled the properties. Each binding keeps the command object present at
        /// this call, so a command assigned to a property afterwards has no binding from this list.
        /// </summary>
        public override void InitCommandBinding()
        {
            // Option, LicenseInformation, Activation, Help, About and Exit are bound without a
            // CanExecute handler. WPF therefore reports them as executable wherever their binding
            // is reached.
            RegisterCommandBinding(new List<CommandBinding>()
            {
                    new CommandBinding(OpenFile, OpenFile_Executed, OpenFile_CanExecute),
                    new CommandBinding(OpenNetworkStream, OpenNetworkStream_Executed, OpenNetworkStream_CanExecute),
                    new CommandBinding(OpenTestPattern, OpenTestPattern_Executed, OpenTestPattern_CanExecute),
                    new CommandBinding(OpenImageSequenceFolder, OpenImageSequenceFolder_Executed, OpenImageSequenceFolder_CanExecute),
                    new CommandBinding(OpenDolbyVisionMetadataFile, OpenDolbyVisionMetadataFile_Executed, OpenDolbyVisionMetadataFile_CanExecute),
                    new CommandBinding(OpenQCReportFile, OpenQCReportFile_Executed, OpenQCReportFile_CanExecute),
                    new CommandBinding(OpenRecentFile, OpenRecentFile_Executed, OpenRecentFile_CanExecute),
                    new CommandBinding(CloseFile, CloseFile_Executed, CloseFile_CanExecute),
                    new CommandBinding(Option, Option_Executed),
                    new CommandBinding(FileProperties, FileProperties_Executed, FileProperties_CanExecute),
                    
                    new CommandBinding(LicenseInformation, LicenseInformation_Executed),
                    new CommandBinding(ImportLicense, ImportLicense_Executed, ImportLicense_CanExecute),
                    new CommandBinding(PurchaseLicense, PurchaseLicense_Executed, PurchaseLicense_CanExecute),
                    new CommandBinding(Activation, Activation_Executed),
                    new CommandBinding(Help, Help_Executed),
                    new CommandBinding(About, About_Executed),
                    new CommandBinding(Exit, Exit_Executed)
            });
        }

        /// <summary>
        /// Each Executed handler forwards to one controller call and then sets Handled. Setting
        /// Handled stops the routed event, so no other binding further up the element tree runs for
        /// the same command.
        /// </summary>
        internal void OpenFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.BrowseAsset();
            e.Handled = true;
        }

        internal void OpenNetworkStream_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.OpenNetworkStream();
            e.Handled = true;
        }

        /// <summary>
        /// Calls the controller's link dialog and marks the event handled, like the other Executed
        /// handlers.
        /// </summary>
        internal void OpenLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.OpenLinkDialog();
            e.Handled = true;
        }

        internal void OpenTestPattern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.BrowseTestPattern();
            e.Handled = true;
        }

        internal void OpenImageSequenceFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.BrowseImageSequenceFolder();
            e.Handled = true;
        }

        internal void OpenDolbyVisionMetadataFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.BrowseDolbyVisionMetadataFile();
            e.Handled = true;
        }

        internal void OpenQCReportFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.BrowseQCReportFile();
            e.Handled = true;
        }

        /// <summary>
        /// The recent file's path comes in as the command parameter. The 'as' cast gives null when
        /// the parameter is missing or is not a string, and that null is passed to OpenRecentFile
        /// as it is.
        /// </summary>
        internal void OpenRecentFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var parameter = e.Parameter as string;
            this.axPlayerController.OpenRecentFile(parameter);
            e.Handled = true;
        }

        internal void CloseFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.CloseFile();
            e.Handled = true;
        }

        internal void Option_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.OpenOptionsDialog();
            e.Handled = true;
        }

        internal void FileProperties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.OpenFileProperties();
            e.Handled = true;
        }

        internal void ImportLicense_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Calls the license manager instance directly rather than the controller; the
            // open-file dialog for the license comes from that call.
            LicenseMgr.Instance().ImportLicenseByOpenFileDialog();
            e.Handled = true;
        }

        internal void LicenseInformation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.LicenseInformation();
            e.Handled = true;
        }

        internal void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.Help();
            e.Handled = true;
        }

        internal void About_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.About();
            e.Handled = true;
        }

        internal void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.axPlayerController.Exit();
            e.Handled = true;
        }

        /// <summary>
        /// A media file may be opened only while no annotation project is open. OpenNetworkStream,
        /// OpenTestPattern and OpenRecentFile use the same single test.
        /// </summary>
        internal void OpenFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            e.CanExecute = !pMgr.ProjectOpened;
        }

        internal void OpenNetworkStream_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            e.CanExecute = !pMgr.ProjectOpened;
        }

        internal void OpenTestPattern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            e.CanExecute = !pMgr.ProjectOpened;
        }

        /// <summary>
        /// Three checks run in order. An open annotation project returns false at once. Otherwise
        /// the license flags decide the result. Finally, a non-null currentProject on the
        /// controller's annotations forces false even if the license allowed the command. Example:
        /// ProjectOpened is false, the license check returns true and currentProject is set, so the
        /// method ends with false.
        /// </summary>
        internal void OpenImageSequenceFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            // The early return means neither the license manager nor the controller's annotations
            // are read while a project is open.
            if (pMgr.ProjectOpened)
            {
                e.CanExecute = false;
                return;
            }

            LicenseMgr lmgr = LicenseMgr.Instance();

            // The three license flags are combined with bitwise OR into one mask and passed to
            // HasFlag in a single call.
            e.CanExecute = lmgr.HasFlag(LicenseFlag.OpenImageSequence | LicenseFlag.RealtimePlayback | LicenseFlag.AudioAnalysis);

            // This test reads the controller's annotations, not the project manager. It can
            // therefore disable the command even when ProjectOpened is false.
            if (axPlayerController.annotations.currentProject != null)
            {
                e.CanExecute = false;//当有qc project打开时需要禁止用户选择该菜单项
            }
        }

        internal void OpenDolbyVisionMetadataFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Follows isLoaded alone. Unlike the other open commands, it ignores ProjectOpened, so
            // it can stay enabled while an annotation project is open.
            e.CanExecute = this.axPlayerController.isLoaded;
        }

        internal void OpenQCReportFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            // The reverse of the open-file rule: a QC report can be opened only while an
            // annotation project is open. For any one value of ProjectOpened, exactly one of
            // OpenFile and OpenQCReportFile is enabled.
            e.CanExecute = pMgr.ProjectOpened;
        }

        internal void OpenRecentFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            e.CanExecute = !pMgr.ProjectOpened;
        }

        /// <summary>
        /// Closing needs both conditions: no open project and loaded media. With a project open,
        /// the method returns false before isLoaded is read. Example: no project and isLoaded true
        /// gives true; no project and isLoaded false gives false.
        /// </summary>
        internal void CloseFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AnnotationProjectManager pMgr = Singleton<AnnotationProjectManager>.Instance;
            if (pMgr.ProjectOpened)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = this.axPlayerController.isLoaded;
        }

        /// <summary>
        /// Always enables importing a license; the local variable only holds the constant true.
        /// PurchaseLicense_CanExecute below does the same.
        /// </summary>
        internal void ImportLicense_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool bCanExecute = true;

            e.CanExecute = bCanExecute;
        }

        internal void PurchaseLicense_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool bCanExecute = true;

            e.CanExecute = bCanExecute;
        }

        /// <summary>
        /// Passes a fixed store web address to Process.Start, which hands it to the system's
        /// default handler for that address.
        /// </summary>
        internal void PurchaseLicense_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://support.vendor.example/store/");
        }

        /// <summary>
        /// Shows the online activation dialog through the controller. No CanExecute handler is
        /// bound for this command.
        /// </summary>
        internal void Activation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.OpenOnlineActivationDialog();
        }

        /// <summary>
        /// File properties are available only once media is loaded. An open annotation project does
        /// not disable this command.
        /// </summary>
        internal void FileProperties_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.axPlayerController.isLoaded;
        }

        #region INotifyPropertyChanged 成员

        /// <summary>
        /// Applies NonSerialized to the delegate field behind the event. Subscribers are therefore
        /// not carried along if an instance is serialized by a formatter that honours that
        /// attribute.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by every command property setter after a change. It is virtual, so a derived
        /// class can extend or replace the notification.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so the null check and the call use the same
            // handler list even if a subscriber is removed in between on another thread.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
