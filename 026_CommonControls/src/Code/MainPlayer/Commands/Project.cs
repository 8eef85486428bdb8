/*
 * Defines the player's account, project, annotation and QC report commands, and wires each one to
 * handlers that act through a single AXPlayerController. Every command exists twice: a static
 * RoutedUICommand that holds its text and default gesture, and an instance property that the
 * constructor sets from CmdCopy of that static command. InitCommandBinding registers the bindings
 * in three groups, each with its own target type list. The CanExecute handlers enable commands
 * from the logged-in user, the open project, the user's decrypted license, the project rights and
 * the QC report manager. The controller passed to the constructor must be in place before
 * InitCommandBinding runs, because every handler reads its annotations state.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.Config;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using IrisLicenseGenerator;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonControls.Controls.MainPlayer.QCResult;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.Commands
{
    /// <summary>
    /// Overrides GetShortcutKeysEditableCommands and InitCommandBinding from CommandBase.
    /// Implements INotifyPropertyChanged so that anything bound to the instance command properties
    /// is told when one of them is replaced.
    /// </summary>
    public class Project : CommandBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor and not reassigned. Every handler except the QC report ones
        /// reaches user, project and playback state through its annotations member, so it must be
        /// non-null before any binding can fire.
        /// </summary>
        AXPlayerController axPlayerController;

        #region INotifyPropertyChanged
        /// <summary>
        /// Raised by the setters of the instance command properties, and only when the assigned
        /// value differs from the stored one.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so a subclass can hook every property change. The null check skips raising the
        /// event when nothing has subscribed.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Each of these lines packs three members: a static command carrying the display text, the
        /// command name and the Project owner type; an instance property whose setter returns early
        /// when object.Equals finds the same value, so PropertyChanged fires only on a real change;
        /// and the backing field, which starts null.
        /// </summary>
        public static readonly RoutedUICommand cmd_Login = new RoutedUICommand("Sign In", "Login", typeof(Project)); public RoutedUICommand Login { get { return login; } set { if (object.Equals(login, value)) return; login = value; OnPropertyChanged("Login"); } } RoutedUICommand login; 
        public static readonly RoutedUICommand cmd_Logout = new RoutedUICommand("Sign Out", "Logout", typeof(Project)); public RoutedUICommand Logout { get { return logout; } set { if (object.Equals(logout, value)) return; logout = value; OnPropertyChanged("Logout"); } } RoutedUICommand logout; 
        public static readonly RoutedUICommand cmd_ModifyMyDetails = new RoutedUICommand("Change My Account Details", "ModifyMyDetails", typeof(Project)); public RoutedUICommand ModifyMyDetails { get { return modifyMyDetails; } set { if (object.Equals(modifyMyDetails, value)) return; modifyMyDetails = value; OnPropertyChanged("ModifyMyDetails"); } } RoutedUICommand modifyMyDetails; 
        /// <summary>
        /// The CommandFullName attribute names a resource key in Strings, which supplies a longer
        /// label than the literal "Change Details" text. The same pattern is used on NewWorkspace,
        /// the marker commands and CloseProject.
        /// </summary>
        public static readonly RoutedUICommand cmd_ChangeDetails = new RoutedUICommand("Change Details", "ChangeDetails", typeof(Project)); [CommandBase.CommandFullName("CommandFullName_Project_ChangeDetails", typeof(CommonControls.resources.Strings))] public RoutedUICommand ChangeDetails { get { return changeDetails; } set { if (object.Equals(changeDetails, value)) return; changeDetails = value; OnPropertyChanged("ChangeDetails"); } } RoutedUICommand changeDetails; 
        /// <summary>
        /// The text comes from the Strings resources, the same resource source as the context menu
        /// items, instead of a literal.
        /// </summary>
        public static readonly RoutedUICommand cmd_SaveProjectAs = new RoutedUICommand(CommonControls.resources.Strings.ContextMenuItem_SaveProjectAs, "SaveProjectAs", typeof(Project)); public RoutedUICommand SaveProjectAs { get { return saveProjectAs; } set { if (object.Equals(saveProjectAs, value)) return; saveProjectAs = value; OnPropertyChanged("SaveProjectAs"); } } RoutedUICommand saveProjectAs;
        public static readonly RoutedUICommand cmd_ExportProject = new RoutedUICommand(CommonControls.resources.Strings.ContextMenuItem_ExportProject, "ExportProject", typeof(Project)); public RoutedUICommand ExportProject { get { return exportProject; } set { if (object.Equals(exportProject, value)) return; exportProject = value; OnPropertyChanged("ExportProject"); } } RoutedUICommand exportProject; 
        public static readonly RoutedUICommand cmd_ImportProject = new RoutedUICommand(CommonControls.resources.Strings.ContextMenuItem_ImportProject, "ImportProject", typeof(Project)); public RoutedUICommand ImportProject { get { return importProject; } set { if (object.Equals(importProject, value)) return; importProject = value; OnPropertyChanged("ImportProject"); } } RoutedUICommand importProject; 
        public static readonly RoutedUICommand cmd_ImportSegmentData = new RoutedUICommand(CommonControls.resources.Strings.ContextMenuItem_ImportAnnotations, "ImportSegmentData", typeof(Project)); public RoutedUICommand ImportSegmentData { get { return importSegmentData; } set { if (object.Equals(importSegmentData, value)) return; importSegmentData = value; OnPropertyChanged("ImportSegmentData"); } } RoutedUICommand importSegmentData;
        public static readonly RoutedUICommand cmd_DeleteProject = new RoutedUICommand("Delete Project", "DeleteProject", typeof(Project)); public RoutedUICommand DeleteProject { get { return deleteProject; } set { if (object.Equals(deleteProject, value)) return; deleteProject = value; OnPropertyChanged("DeleteProject"); } } RoutedUICommand deleteProject; 
        public static readonly RoutedUICommand cmd_NewWorkspace = new RoutedUICommand("Create Workspace", "NewWorkspace", typeof(Project)); [CommandBase.CommandFullName("CommandFullName_Project_NewWorkspace", typeof(CommonControls.resources.Strings))] public RoutedUICommand NewWorkspace { get { return newWorkspace; } set { if (object.Equals(newWorkspace, value)) return; newWorkspace = value; OnPropertyChanged("NewWorkspace"); } } RoutedUICommand newWorkspace; 
        /// <summary>
        /// The default gesture is the plain L key with no modifier, built with KeysGesture from a
        /// key list. K on the next line steps backwards.
        /// </summary>
        public static readonly RoutedUICommand cmd_NextAnnotationMarker = new RoutedUICommand("Next Annotation Marker", "NextAnnotationMarker", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new IXVELIO.WPF.Input.KeysGesture(new System.Collections.Generic.List<Key> { Key.L }, ModifierKeys.None, "") })); [CommandBase.CommandFullName("CommandFullName_Project_NextAnnotationMarker", typeof(CommonControls.resources.Strings))] public RoutedUICommand NextAnnotationMarker { get { return nextAnnotationMarker; } set { if (object.Equals(nextAnnotationMarker, value)) return; nextAnnotationMarker = value; OnPropertyChanged("NextAnnotationMarker"); } } RoutedUICommand nextAnnotationMarker;
        public static readonly RoutedUICommand cmd_PrevAnnotationMarker = new RoutedUICommand("Prev Annotation Marker", "PrevAnnotationMarker", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new IXVELIO.WPF.Input.KeysGesture(new System.Collections.Generic.List<Key> { Key.K }, ModifierKeys.None, "") })); [CommandBase.CommandFullName("CommandFullName_Project_PrevAnnotationMarker", typeof(CommonControls.resources.Strings))] public RoutedUICommand PrevAnnotationMarker { get { return prevAnnotationMarker; } set { if (object.Equals(prevAnnotationMarker, value)) return; prevAnnotationMarker = value; OnPropertyChanged("PrevAnnotationMarker"); } } RoutedUICommand prevAnnotationMarker;
        public static readonly RoutedUICommand cmd_CloseProject = new RoutedUICommand("Close", "CloseProject", typeof(Project)); [CommandBase.CommandFullName("CommandFullName_Project_CloseProject", typeof(CommonControls.resources.Strings))] public RoutedUICommand CloseProject { get { return closeProject; } set { if (object.Equals(closeProject, value)) return; closeProject = value; OnPropertyChanged("CloseProject"); } } RoutedUICommand closeProject; 
        /// <summary>
        /// Only the static command is declared here, with no instance property. Nothing in this
        /// class sets or binds it.
        /// </summary>
        public static readonly RoutedUICommand cmd_EnterActivationCode = new RoutedUICommand("Enter Activation Code", "EnterActivationCode", typeof(Project));
        public static readonly RoutedUICommand cmd_DeactivateLicense = new RoutedUICommand("Deactivate License", "DeactivateLicense", typeof(Project));
        public static readonly RoutedUICommand cmd_OpenLink = new RoutedUICommand(CommonControls.resources.Strings.ContextMenuItem_OpenLink, "OpenLink", typeof(Project)); public RoutedUICommand OpenLink { get { return openLink; } set { if (object.Equals(openLink, value)) return; openLink = value; OnPropertyChanged("OpenLink"); } } RoutedUICommand openLink; 
        public static readonly RoutedUICommand cmd_QCQuameRoer = new RoutedUICommand(CommonControls.resources.Strings.ContextMenuItem_QCQuameRoer, "QCQuameRoer", typeof(Project)); public RoutedUICommand QCQuameRoer { get { return qcQuameRoer; } set { if (object.Equals(qcQuameRoer, value)) return; qcQuameRoer = value; OnPropertyChanged("QCQuameRoer"); } } RoutedUICommand qcQuameRoer;
        public static readonly RoutedUICommand cmd_AddNewAnnotation = new RoutedUICommand("Add New Annotation", "AddNewAnnotation", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.I, ModifierKeys.Alt) })); public RoutedUICommand AddNewAnnotation { get { return addNewAnnotation; } set { if (object.Equals(addNewAnnotation, value)) return; addNewAnnotation = value; OnPropertyChanged("AddNewAnnotation"); } } RoutedUICommand addNewAnnotation;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_1 = new RoutedUICommand("Add Predefined Annotation Message 1", "AddPredefinedAnnotationMessage_1", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D1, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_1 { get { return addPredefinedAnnotationMessage_1; } set { if (object.Equals(addPredefinedAnnotationMessage_1, value)) return; addPredefinedAnnotationMessage_1 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_1"); } } RoutedUICommand addPredefinedAnnotationMessage_1;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_2 = new RoutedUICommand("Add Predefined Annotation Message 2", "AddPredefinedAnnotationMessage_2", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D2, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_2 { get { return addPredefinedAnnotationMessage_2; } set { if (object.Equals(addPredefinedAnnotationMessage_2, value)) return; addPredefinedAnnotationMessage_2 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_2"); } } RoutedUICommand addPredefinedAnnotationMessage_2;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_3 = new RoutedUICommand("Add Predefined Annotation Message 3", "AddPredefinedAnnotationMessage_3", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D3, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_3 { get { return addPredefinedAnnotationMessage_3; } set { if (object.Equals(addPredefinedAnnotationMessage_3, value)) return; addPredefinedAnnotationMessage_3 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_3"); } } RoutedUICommand addPredefinedAnnotationMessage_3;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_4 = new RoutedUICommand("Add Predefined Annotation Message 4", "AddPredefinedAnnotationMessage_4", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D4, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_4 { get { return addPredefinedAnnotationMessage_4; } set { if (object.Equals(addPredefinedAnnotationMessage_4, value)) return; addPredefinedAnnotationMessage_4 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_4"); } } RoutedUICommand addPredefinedAnnotationMessage_4;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_5 = new RoutedUICommand("Add Predefined Annotation Message 5", "AddPredefinedAnnotationMessage_5", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D5, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_5 { get { return addPredefinedAnnotationMessage_5; } set { if (object.Equals(addPredefinedAnnotationMessage_5, value)) return; addPredefinedAnnotationMessage_5 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_5"); } } RoutedUICommand addPredefinedAnnotationMessage_5;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_6 = new RoutedUICommand("Add Predefined Annotation Message 6", "AddPredefinedAnnotationMessage_6", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D6, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_6 { get { return addPredefinedAnnotationMessage_6; } set { if (object.Equals(addPredefinedAnnotationMessage_6, value)) return; addPredefinedAnnotationMessage_6 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_6"); } } RoutedUICommand addPredefinedAnnotationMessage_6;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_7 = new RoutedUICommand("Add Predefined Annotation Message 7", "AddPredefinedAnnotationMessage_7", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D7, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_7 { get { return addPredefinedAnnotationMessage_7; } set { if (object.Equals(addPredefinedAnnotationMessage_7, value)) return; addPredefinedAnnotationMessage_7 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_7"); } } RoutedUICommand addPredefinedAnnotationMessage_7;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_8 = new RoutedUICommand("Add Predefined Annotation Message 8", "AddPredefinedAnnotationMessage_8", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D8, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_8 { get { return addPredefinedAnnotationMessage_8; } set { if (object.Equals(addPredefinedAnnotationMessage_8, value)) return; addPredefinedAnnotationMessage_8 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_8"); } } RoutedUICommand addPredefinedAnnotationMessage_8;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_9 = new RoutedUICommand("Add Predefined Annotation Message 9", "AddPredefinedAnnotationMessage_9", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D9, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_9 { get { return addPredefinedAnnotationMessage_9; } set { if (object.Equals(addPredefinedAnnotationMessage_9, value)) return; addPredefinedAnnotationMessage_9 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_9"); } } RoutedUICommand addPredefinedAnnotationMessage_9;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_10 = new RoutedUICommand("Add Predefined Annotation Message 10", "AddPredefinedAnnotationMessage_10", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.D0, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_10 { get { return addPredefinedAnnotationMessage_10; } set { if (object.Equals(addPredefinedAnnotationMessage_10, value)) return; addPredefinedAnnotationMessage_10 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_10"); } } RoutedUICommand addPredefinedAnnotationMessage_10;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_11 = new RoutedUICommand("Add Predefined Annotation Message 11", "AddPredefinedAnnotationMessage_11", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.OemMinus, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_11 { get { return addPredefinedAnnotationMessage_11; } set { if (object.Equals(addPredefinedAnnotationMessage_11, value)) return; addPredefinedAnnotationMessage_11 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_11"); } } RoutedUICommand addPredefinedAnnotationMessage_11;
        public static readonly RoutedUICommand cmd_AddPredefinedAnnotationMessage_12 = new RoutedUICommand("Add Predefined Annotation Message 12", "AddPredefinedAnnotationMessage_12", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.OemPlus, ModifierKeys.Alt) })); public RoutedUICommand AddPredefinedAnnotationMessage_12 { get { return addPredefinedAnnotationMessage_12; } set { if (object.Equals(addPredefinedAnnotationMessage_12, value)) return; addPredefinedAnnotationMessage_12 = value; OnPropertyChanged("AddPredefinedAnnotationMessage_12"); } } RoutedUICommand addPredefinedAnnotationMessage_12;
        /// <summary>
        /// The display text and the name are both the identifier string itself. The same holds for
        /// the custom-settings variant and SendNotificationForQCReport.
        /// </summary>
        public static readonly RoutedUICommand cmd_GenerateQCReportForAssetPackage = new RoutedUICommand("cmd_GenerateQCReportForAssetPackage", "cmd_GenerateQCReportForAssetPackage", typeof(Project)); public RoutedUICommand GenerateQCReportForAssetPackage { get { return generateQCReportForAssetPackage; } set { if (object.Equals(generateQCReportForAssetPackage, value)) return; generateQCReportForAssetPackage = value; OnPropertyChanged("GenerateQCReportForAssetPackage"); } } RoutedUICommand generateQCReportForAssetPackage;
        public static readonly RoutedUICommand cmd_GenerateQCReportForAssetPackage_WithCustomSettings = new RoutedUICommand("cmd_GenerateQCReportForAssetPackage_WithCustomSettings", "cmd_GenerateQCReportForAssetPackage_WithCustomSettings", typeof(Project)); public RoutedUICommand GenerateQCReportForAssetPackage_WithCustomSettings { get { return generateQCReportForAssetPackage_WithCustomSettings; } set { if (object.Equals(generateQCReportForAssetPackage_WithCustomSettings, value)) return; generateQCReportForAssetPackage_WithCustomSettings = value; OnPropertyChanged("GenerateQCReportForAssetPackage_WithCustomSettings"); } } RoutedUICommand generateQCReportForAssetPackage_WithCustomSettings;
        /// <summary>
        /// Ctrl+Q opens the QC result dialog.
        /// </summary>
        public static readonly RoutedUICommand cmd_OpenQCResultDialog = new RoutedUICommand("Open QC Result Dialog", "OpenQCResultDialog", typeof(Project), new InputGestureCollection(new System.Collections.Generic.List<InputGesture> { new KeyGesture(Key.Q, ModifierKeys.Control) })); public RoutedUICommand OpenQCResultDialog { get { return openQCResultDialog; } set { if (object.Equals(openQCResultDialog, value)) return; openQCResultDialog = value; OnPropertyChanged("OpenQCResultDialog"); } } RoutedUICommand openQCResultDialog;
        public static readonly RoutedUICommand cmd_SendNotificationForQCReport = new RoutedUICommand("cmd_SendNotificationForQCReport", "cmd_SendNotificationForQCReport", typeof(Project)); public RoutedUICommand SendNotificationForQCReport { get { return sendNotificationForQCReport; } set { if (object.Equals(sendNotificationForQCReport, value)) return; sendNotificationForQCReport = value; OnPropertyChanged("SendNotificationForQCReport"); } } RoutedUICommand sendNotificationForQCReport;
        /// <summary>
        /// Yields the twelve predefined-message instance properties in numeric order. Because it is
        /// an iterator, it reads the properties each time it is enumerated, so a replaced command
        /// is picked up. InitCommandBinding numbers these commands by position from 1, so
        /// reordering this list changes which message each shortcut inserts.
        /// </summary>
        public System.Collections.Generic.IEnumerable<RoutedUICommand> AddPredefinedAnnotationMessageList {
            get {
                yield return AddPredefinedAnnotationMessage_1; 
                yield return AddPredefinedAnnotationMessage_2; 
                yield return AddPredefinedAnnotationMessage_3; 
                yield return AddPredefinedAnnotationMessage_4; 
                yield return AddPredefinedAnnotationMessage_5; 
                yield return AddPredefinedAnnotationMessage_6; 
                yield return AddPredefinedAnnotationMessage_7; 
                yield return AddPredefinedAnnotationMessage_8; 
                yield return AddPredefinedAnnotationMessage_9; 
                yield return AddPredefinedAnnotationMessage_10; 
                yield return AddPredefinedAnnotationMessage_11; 
                yield return AddPredefinedAnnotationMessage_12; 
            }
        }

        /// <summary>
        /// Stores the controller first, then fills every instance command property from its static
        /// counterpart. Each backing field starts null, so each assignment raises PropertyChanged
        /// once for a non-null result. The order of the assignments carries no dependency.
        /// </summary>
        public Project(AXPlayerController inAXPlayerController)
        {
            // Must come before any binding is registered, since all handlers dereference this
            // field.
            this.axPlayerController = inAXPlayerController;
            
            Login = CmdCopy (cmd_Login);
            Logout = CmdCopy (cmd_Logout);
            ModifyMyDetails = CmdCopy(cmd_ModifyMyDetails);
            ChangeDetails = CmdCopy(cmd_ChangeDetails);
            SaveProjectAs = CmdCopy(cmd_SaveProjectAs);
            ExportProject = CmdCopy(cmd_ExportProject);
            ImportSegmentData = CmdCopy(cmd_ImportSegmentData);
            ImportProject = CmdCopy(cmd_ImportProject);
            DeleteProject = CmdCopy(cmd_DeleteProject);
            NewWorkspace = CmdCopy(cmd_NewWorkspace);
            NextAnnotationMarker = CmdCopy(cmd_NextAnnotationMarker);
            PrevAnnotationMarker = CmdCopy(cmd_PrevAnnotationMarker);
            CloseProject = CmdCopy(cmd_CloseProject);
            OpenLink = CmdCopy(cmd_OpenLink);
            QCQuameRoer = CmdCopy(cmd_QCQuameRoer);
            AddNewAnnotation = CmdCopy(cmd_AddNewAnnotation);
            AddPredefinedAnnotationMessage_1 = CmdCopy(cmd_AddPredefinedAnnotationMessage_1);
            AddPredefinedAnnotationMessage_2 = CmdCopy(cmd_AddPredefinedAnnotationMessage_2);
            AddPredefinedAnnotationMessage_3 = CmdCopy(cmd_AddPredefinedAnnotationMessage_3);
            AddPredefinedAnnotationMessage_4 = CmdCopy(cmd_AddPredefinedAnnotationMessage_4);
            AddPredefinedAnnotationMessage_5 = CmdCopy(cmd_AddPredefinedAnnotationMessage_5);
            AddPredefinedAnnotationMessage_6 = CmdCopy(cmd_AddPredefinedAnnotationMessage_6);
            AddPredefinedAnnotationMessage_7 = CmdCopy(cmd_AddPredefinedAnnotationMessage_7);
            AddPredefinedAnnotationMessage_8 = CmdCopy(cmd_AddPredefinedAnnotationMessage_8);
            AddPredefinedAnnotationMessage_9 = CmdCopy(cmd_AddPredefinedAnnotationMessage_9);
            AddPredefinedAnnotationMessage_10 = CmdCopy(cmd_AddPredefinedAnnotationMessage_10);
            AddPredefinedAnnotationMessage_11 = CmdCopy(cmd_AddPredefinedAnnotationMessage_11);
            AddPredefinedAnnotationMessage_12 = CmdCopy(cmd_AddPredefinedAnnotationMessage_12);
            // The two report commands get separate instances, so they can be bound and replaced
            // independently even though both run the same generator.
            GenerateQCReportForAssetPackage = CmdCopy(cmd_GenerateQCReportForAssetPackage);
            GenerateQCReportForAssetPackage_WithCustomSettings = CmdCopy(cmd_GenerateQCReportForAssetPackage_WithCustomSettings);
            OpenQCResultDialog = CmdCopy(cmd_OpenQCResultDialog);
            SendNotificationForQCReport = CmdCopy(cmd_SendNotificationForQCReport);
        }
        
        /// <summary>
        /// Lists the commands whose shortcut keys the user may edit. ModifyMyDetails,
        /// DeleteProject, NewWorkspace, OpenLink, QCQuameRoer and the report commands are left out
        /// and keep their fixed gestures.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<RoutedUICommand> GetShortcutKeysEditableCommands() {
            //Video player and Annotation window menu
            yield return Login;
            // Listed with Login so that both sign-in commands can be remapped. Their CanExecute
            // rules differ, so only one of them is normally enabled at a time.
            yield return Logout;
            
            yield return ChangeDetails;

            //File menu
            yield return SaveProjectAs;
            yield return ExportProject;
            yield return ImportSegmentData;
            // Listed in the File menu group although it is bound in the first group. Its default
            // gesture is Ctrl+Q.
            yield return OpenQCResultDialog;
            yield return ImportProject;
            yield return CloseProject;

            //Annotation window
            yield return AddNewAnnotation;
            // All twelve predefined-message commands follow, in the same 1 to 12 order as
            // AddPredefinedAnnotationMessageList.
            yield return AddPredefinedAnnotationMessage_1;
            yield return AddPredefinedAnnotationMessage_2;
            yield return AddPredefinedAnnotationMessage_3;
            yield return AddPredefinedAnnotationMessage_4;
            yield return AddPredefinedAnnotationMessage_5;
            yield return AddPredefinedAnnotationMessage_6;
            yield return AddPredefinedAnnotationMessage_7;
            yield return AddPredefinedAnnotationMessage_8;
            yield return AddPredefinedAnnotationMessage_9;
            yield return AddPredefinedAnnotationMessage_10;
            yield return AddPredefinedAnnotationMessage_11;
            yield return AddPredefinedAnnotationMessage_12;
            // The marker commands come last. Their plain L and K gestures can be remapped here.
            yield return NextAnnotationMarker;
            yield return PrevAnnotationMarker;
        }

        /// <summary>
        /// Registers the bindings in three groups. The first group is passed no type list. The
        /// marker group adds the two instant-messaging types to DefaultTypes. The annotation-insert
        /// group uses DefaultTypesWithFloatingWindow. Keep a command in the group whose targets
        /// must react to it.
        /// </summary>
        public override void InitCommandBinding()
        {
            // Each binding here pairs an Executed handler with a CanExecute handler. The QC report
            // commands are included, so they are reachable from the same targets as the file
            // commands.
            RegisterCommandBinding(new System.Collections.Generic.List<CommandBinding> {
                new CommandBinding(Login, Login_Executed, Login_CanExecute),
                new CommandBinding(Logout, Logout_Executed, Logout_CanExecute),
                new CommandBinding(ModifyMyDetails, ModifyMyDetails_Executed, ModifyMyDetails_CanExecute),
                new CommandBinding(ChangeDetails, ChangeDetails_Executed, ChangeDetails_CanExecute),
                new CommandBinding(SaveProjectAs, SaveProjectAs_Executed, SaveProjectAs_CanExecute),
                new CommandBinding(ExportProject, ExportProject_Executed, ExportProject_CanExecute),
                new CommandBinding(ImportProject, ImportProject_Executed, ImportProject_CanExecute),
                new CommandBinding(ImportSegmentData, ImportSegmentData_Executed, ImportSegmentData_CanExecute),
                new CommandBinding(DeleteProject, DeleteProject_Executed, DeleteProject_CanExecute),
                new CommandBinding(NewWorkspace, NewWorkspace_Executed, NewWorkspace_CanExecute),
                new CommandBinding(CloseProject, CloseProject_Executed, CloseProject_CanExecute),
                new CommandBinding (OpenLink, OpenLink_Executed, OpenLink_CanExecute),
                new CommandBinding (QCQuameRoer, QCQuameRoer_Executed, QCQuameRoer_CanExecute),

                new CommandBinding(GenerateQCReportForAssetPackage, GenerateQCReportForAssetPackage_Executed, GenerateQCReportForAssetPackage_CanExecute),
                new CommandBinding(GenerateQCReportForAssetPackage_WithCustomSettings, GenerateQCReportForAssetPackage_WithCustomSettings_Executed, GenerateQCReportForAssetPackage_WithCustomSettings_CanExecute),
                new CommandBinding(OpenQCResultDialog, OpenQCResultDialog_Executed, OpenQCResultDialog_CanExecute),
                new CommandBinding(SendNotificationForQCReport, SendNotificationForQCReport_Executed, SendNotificationForQCReport_CanExecute)
            });

            // Takes a copy of DefaultTypes as a list, so the two additions below do not change the
            // default set.
            System.Collections.Generic.List<Type> copySet = DefaultTypes.ToList();
            copySet.Add(typeof(CommonControls.Controls.MainPlayer.Dialog.Annotations.InstantMessaging));
            copySet.Add(typeof(CommonControls.Controls.MainPlayer.Dialog.Annotations.ReadOnly.InstantMessagingReadOnly));
            // These marker bindings have no CanExecute handler, so WPF treats the commands as
            // executable wherever the binding is reached.
            RegisterCommandBinding(new System.Collections.Generic.List<CommandBinding> {
                new CommandBinding(NextAnnotationMarker, NextAnnotationMarker_Executed),
                new CommandBinding(PrevAnnotationMarker, PrevAnnotationMarker_Executed)
            }, copySet);

            // Builds one binding per predefined-message command. The bindings are created here
            // instead of as named handlers so that each one knows its message number.
            System.Collections.Generic.List<CommandBinding> copySet2 = new System.Collections.Generic.List<CommandBinding>();
            // Starts at 1 so that AddPredefinedAnnotationMessage_1 maps to message 1, and so on up
            // to 12.
            int index = 1;
            foreach (var cmd in AddPredefinedAnnotationMessageList)
            {
                // Without this copy, every lambda would read index after the loop finished, which
                // is 13, and all twelve shortcuts would insert the same message.
                int i = index; // capture the variable for the new scope (in case if lambda needs it)
                // For example, AddPredefinedAnnotationMessage_10 (Alt+0) is the tenth item, so i
                // is 10 and the call is InsertAnnotationText(10, 1). These bindings have no
                // CanExecute handler either.
                copySet2.Add(new CommandBinding(cmd, (object sender, ExecutedRoutedEventArgs e) => {
                    axPlayerController.annotations.InsertAnnotationText(i, 1);
                }));
                index++;
            }
            copySet2.Add(new CommandBinding(AddNewAnnotation, AddNewAnnotation_Executed));

            RegisterCommandBinding(copySet2, DefaultTypesWithFloatingWindow);
        }

        /// <summary>
        /// An optional command parameter is converted with ToString and passed in as the username.
        /// A null parameter leaves the empty string, so the dialog opens without a preset name.
        /// </summary>
        internal void Login_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string username = "";
            if (e.Parameter != null)
                username = e.Parameter.ToString();

            axPlayerController.LoginUserDialog(username);
            e.Handled = true;
        }

        /// <summary>
        /// Enabled when nobody is logged in, or when a user object exists but the current
        /// connection is not open. That second case lets a user whose connection dropped sign in
        /// again.
        /// </summary>
        internal void Login_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((axPlayerController.annotations.loggedInUser == null || axPlayerController.annotations.CurrentConnectionOpen == false))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Marks the event handled so that routing stops at this binding.
        /// </summary>
        internal void Logout_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.Logout();
            e.Handled = true;
        }

        /// <summary>
        /// The same logged-in check gates ModifyMyDetails and ChangeDetails below.
        /// </summary>
        internal void Logout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Opens the dialog for editing the logged-in user's own details.
        /// </summary>
        internal void ModifyMyDetails_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ModifyMyDetailsDialog();
            e.Handled = true;
        }

        internal void ModifyMyDetails_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Calls a different controller dialog from ModifyMyDetails, although both are enabled
        /// under the same condition.
        /// </summary>
        internal void ChangeDetails_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ChangeDetailsDialog();
            e.Handled = true;
        }

        internal void ChangeDetails_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The controller does the save. The CanExecute rule below guarantees a user, project and
        /// workspace exist at that point.
        /// </summary>
        internal void SaveProjectAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.SaveProjectAs();
            e.Handled = true;
        }

        /// <summary>
        /// Requires a logged-in user, an open project and workspace, and project-creation rights.
        /// Because &amp;&amp; short-circuits, loggedInUser.rights is only read once loggedInUser is
        /// known to be non-null.
        /// </summary>
        internal void SaveProjectAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && axPlayerController.annotations.currentProject != null && axPlayerController.annotations.currentWorkspace != null &&
                CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanCreateProjects(axPlayerController.annotations.loggedInUser.rights))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Moves to the next marker relative to the controller's current playback position. The
        /// previous-marker handler below mirrors it.
        /// </summary>
        internal void NextAnnotationMarker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.annotations.NextAnnotationMarkerBasedOnPosition(axPlayerController.currentPosition);
        }

        internal void NextAnnotationMarker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.NextAnnotationAvailable())
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        internal void PrevAnnotationMarker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.annotations.PrevAnnotationMarkerBasedOnPosition(axPlayerController.currentPosition);
        }

        internal void PrevAnnotationMarker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.PrevAnnotationAvailable())
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The confirmation's default result is No, so dismissing the box or pressing Enter does
        /// not delete. Because &amp;&amp; short-circuits, the question is only shown when a project
        /// is open. The event is marked handled in every case.
        /// </summary>
        internal void DeleteProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes the open project (DeleteIAProject closes it first); with none open, nothing.
            if (axPlayerController.annotations.currentProject != null
                && MessageBox.Show(CommonControls.resources.Strings.AskDeleteProject, Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                axPlayerController.annotations.DeleteIAProject(axPlayerController.annotations.currentProject.ProjectID);
            e.Handled = true;
        }

        /// <summary>
        /// Needs project-creation rights but not an open project, so the command can be enabled
        /// with nothing to delete. The Executed handler then does nothing.
        /// </summary>
        internal void DeleteProject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanCreateProjects(axPlayerController.annotations.loggedInUser.rights))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The export itself is done by the controller.
        /// </summary>
        internal void ExportProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ExportProject();
            e.Handled = true;
        }

        /// <summary>
        /// Relies on the user's HasValidLicense flag, unlike the Import, Close, OpenLink and QC
        /// commands, which decrypt and parse the license themselves.
        /// </summary>
        internal void ExportProject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && axPlayerController.annotations.loggedInUser.HasValidLicense)
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The import itself is done by the controller.
        /// </summary>
        internal void ImportProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.ImportProject();
            e.Handled = true;
        }

        /// <summary>
        /// Enabled only for a logged-in user whose license parses and is in its active period. The
        /// same three-way test appears in the CloseProject, OpenLink and QCQuameRoer checks.
        /// </summary>
        internal void ImportProject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null)
            {
                // Decrypts the stored license and parses it against the user name, the configured
                // app version and the licence app type. A null result means it did not parse for
                // this user or app.
                LicenseDetails licenseDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(axPlayerController.annotations.loggedInUser.license), axPlayerController.annotations.loggedInUser.userName, LicenseConfig.AppVersion, ProductInfo.LicAppTypeInString);
                // Any one failure disables the command: no parsed license, an expired one, or one
                // whose start has not yet been reached. So a license that starts later than now
                // leaves the command disabled until that start.
                if (licenseDetails == null || LicenseGenerator.LicenseExpired(licenseDetails) == true || LicenseGenerator.LicenseStarted(licenseDetails) == false)
                {
                    e.CanExecute = false;
                }
                else
                    e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Imports annotations and segment data into the open project. The CanExecute rule below
        /// requires that project and the matching right.
        /// </summary>
        internal void ImportSegmentData_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.annotations.ImportAnnotationsAndSegmentDataFromXML();
            e.Handled = true;
        }

        /// <summary>
        /// Asks for the project rights only once a user and project exist. The call must report
        /// success and grant ImportSegmentData, so a failed rights lookup disables the command.
        /// </summary>
        internal void ImportSegmentData_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && axPlayerController.annotations.currentProject != null)
            {
                ProjectRightsResults projectRightsResults = axPlayerController.annotations.GetProjectRights();
                if (projectRightsResults.success == true && projectRightsResults.ImportSegmentData == true)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;
        }

        internal void NewProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.NewProjectDialog();
            e.Handled = true;
        }

        internal void NewProject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanCreateProjects(axPlayerController.annotations.loggedInUser.rights))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        internal void NewWorkspace_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.NewWorkspaceDialog();
            e.Handled = true;
        }

        internal void NewWorkspace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser.CanCreateProjects(axPlayerController.annotations.loggedInUser.rights))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Closes the project through the controller's WaitForProjectClosed, and marks the event
        /// handled afterwards.
        /// </summary>
        internal void CloseProject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.WaitForProjectClosed();
            e.Handled = true;
        }

        /// <summary>
        /// Needs an open project as well as a license that parses and is in its active period.
        /// </summary>
        internal void CloseProject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && axPlayerController.annotations.currentProject != null)
            {
                LicenseDetails licenseDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(axPlayerController.annotations.loggedInUser.license), axPlayerController.annotations.loggedInUser.userName, LicenseConfig.AppVersion, ProductInfo.LicAppTypeInString);
                if (licenseDetails == null || LicenseGenerator.LicenseExpired(licenseDetails) == true || LicenseGenerator.LicenseStarted(licenseDetails) == false)
                {
                    e.CanExecute = false;
                }
                else
                    e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Creates a new annotation of the current annotationType.
        /// </summary>
        internal void AddNewAnnotation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.annotations.NewAnnotation(0, axPlayerController.annotations.annotationType, false);
            e.Handled = true;
        }

        /// <summary>
        /// Enabled only for a logged-in user with a license that parses and is in its active
        /// period. An open project is not required.
        /// </summary>
        internal void OpenLink_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null)
            {
                LicenseDetails licenseDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(axPlayerController.annotations.loggedInUser.license), axPlayerController.annotations.loggedInUser.userName, LicenseConfig.AppVersion, ProductInfo.LicAppTypeInString);
                if (licenseDetails == null || LicenseGenerator.LicenseExpired(licenseDetails) == true || LicenseGenerator.LicenseStarted(licenseDetails) == false)
                {
                    e.CanExecute = false;
                }
                else
                    e.CanExecute = true;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Opens the controller's link dialog.
        /// </summary>
        internal void OpenLink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.OpenLinkDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Checks the application-wide AllowToExport feature flag before anything else. When the
        /// flag is missing, no user or license checks run.
        /// </summary>
        internal void QCQuameRoer_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //Feature License Check
            if (!LicenseMgr.instance.HasFlag(LicenseFlag.AllowToExport))
            {
                // The handler returns with CanExecute still at its WPF default of false.
                return; //Just return without changing anything
            }

            if (axPlayerController.annotations.loggedInUser != null)
            {
                LicenseDetails licenseDetails = LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(axPlayerController.annotations.loggedInUser.license), axPlayerController.annotations.loggedInUser.userName, LicenseConfig.AppVersion, ProductInfo.LicAppTypeInString);
                if (licenseDetails == null || LicenseGenerator.LicenseExpired(licenseDetails) == true || LicenseGenerator.LicenseStarted(licenseDetails) == false)
                {
                    e.CanExecute = false;
                }
                else
                {
                    // Beyond the license check, this command needs an open project.
                    if (axPlayerController.annotations.currentProject != null)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The run is started through the controller's RunQCQuameRoer.
        /// </summary>
        internal void QCQuameRoer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.RunQCQuameRoer();
            e.Handled = true;
        }

        /// <summary>
        /// The report to generate arrives as the command parameter. The as-cast gives null for a
        /// missing parameter or one of any other type.
        /// </summary>
        internal void GenerateQCReportForAssetPackage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            QCReportManager qcReportManager = AnnotationProjectManager.Instance.qcReportManager;
            QCReportManager.QCReportConfig.ReportEntry report = e.Parameter as QCReportManager.QCReportConfig.ReportEntry;
            // Returns without marking the event handled, so nothing is generated for a missing or
            // wrong parameter.
            if (report == null)
                return;

            qcReportManager.GenerateReportAndPromptSaveDialog(report);

            e.Handled = true;
        }

        /// <summary>
        /// Enablement comes entirely from the shared manager's CanGenerateReport, with no user or
        /// project check here. The custom-settings variant uses the same rule.
        /// </summary>
        internal void GenerateQCReportForAssetPackage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            QCReportManager qcReportManager = AnnotationProjectManager.Instance.qcReportManager;
            e.CanExecute = qcReportManager.CanGenerateReport;
        }

        /// <summary>
        /// Works like GenerateQCReportForAssetPackage_Executed, but passes null and true as the
        /// extra arguments to GenerateReportAndPromptSaveDialog.
        /// </summary>
        internal void GenerateQCReportForAssetPackage_WithCustomSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            QCReportManager qcReportManager = AnnotationProjectManager.Instance.qcReportManager;
            QCReportManager.QCReportConfig.ReportEntry report = e.Parameter as QCReportManager.QCReportConfig.ReportEntry;
            if (report == null)
                return;

            qcReportManager.GenerateReportAndPromptSaveDialog(report, null, true);

            e.Handled = true;
        }

        internal void GenerateQCReportForAssetPackage_WithCustomSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            QCReportManager qcReportManager = AnnotationProjectManager.Instance.qcReportManager;
            e.CanExecute = qcReportManager.CanGenerateReport;
        }

        /// <summary>
        /// Wraps a new QCResultDialog in a window owned by the main window. ShowDialog blocks until
        /// that window closes, so Handled is set only after the user dismisses it.
        /// </summary>
        internal void OpenQCResultDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IXVELIO.WPF.Windows.RWindow.RWindow window = IXVELIO.WPF.Windows.RWindow.RWindow.WindowWrapperForDialog(new QCResultDialog(), axPlayerController.mainWindowAsOwner);
            window.Title = CommonControls.resources.Strings.QCResult_WindowTitle;
            // The minimum size is 520 by 380 and the starting size is 800 by 600. SizeToContent is
            // set to Manual so that these explicit Width and Height values are kept instead of the
            // window fitting its content.
            window.MinWidth = 520;
            window.MinHeight = 380;
            window.Width = 800;
            window.Height = 600;
            window.Padding = new Thickness(0);
            window.SizeToContent = SizeToContent.Manual;
            window.CanMaximize = true;
            window.ShowDialog();

            e.Handled = true;
        }

        /// <summary>
        /// Enabled when a user and project exist and the rights lookup both succeeds and grants
        /// SetQCResult.
        /// </summary>
        internal void OpenQCResultDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (axPlayerController.annotations.loggedInUser != null && axPlayerController.annotations.currentProject != null)
            {
                ProjectRightsResults projectRightsResults = axPlayerController.annotations.GetProjectRights();
                if (projectRightsResults.success == true && projectRightsResults.SetQCResult == true)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The notification dialog is opened by the shared project manager, not by the controller.
        /// </summary>
        internal void SendNotificationForQCReport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AnnotationProjectManager.Instance.projectManager.SendNotificationForQCReportDialog();

            e.Handled = true;
        }

        /// <summary>
        /// The notification service must be available and both a project and a user must exist.
        /// Only then are the project rights fetched, so GetProjectRights is not called otherwise. A
        /// failed lookup or a missing SetQCResult right turns the result back to false.
        /// </summary>
        internal void SendNotificationForQCReport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool success = AnnotationProjectManager.Instance.apiManager.notification.isAvailable && axPlayerController.annotations.currentProject != null && axPlayerController.annotations.loggedInUser != null;
            if (success)
            {
                ProjectRightsResults projectRightsResults = axPlayerController.annotations.GetProjectRights();
                if (projectRightsResults.success == false || projectRightsResults.SetQCResult == false)
                    success = false;
            }

            e.CanExecute = success;
        }
    }
}
