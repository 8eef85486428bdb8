/*
 * Shows a shared-link letter and lets the user copy it or open a mail client with it. Assigning
 * sharedLinkInfo raises PropertyChanged, and the control handles that event itself. Its handler
 * derives LetterHTML and MailTo through ExternalInterface and renders the HTML in the embedded web
 * browser. Both the copy command and the mail command select and copy the rendered browser
 * document to the clipboard; the mail command then starts the MailTo target. Cancel raises
 * ExitEvent, which the control handles by closing its containing window, if there is one.
 */
using System;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
  /// <summary>
  /// Interaction logic for SendSharedLink.xaml
  /// </summary>
  public partial class SendSharedLink : System.Windows.Controls.UserControl , System.ComponentModel.INotifyPropertyChanged
  {
    #region INotifyPropertyChanged Members

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The control subscribes to this event itself in its constructor, so every change here also
    /// reaches SendProjectInvite_PropertyChanged.
    /// </summary>
    public virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    #region sharedLinkInfo Property
    private CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface.SharedLinkInformation _sharedLinkInfo;

    public CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface.SharedLinkInformation sharedLinkInfo
    {
      get { return _sharedLinkInfo; }
      set
      {
        // Assigning an equal value raises nothing, so the letter is not regenerated or reloaded in
        // the browser.
        if (Object.Equals(_sharedLinkInfo, value))
          return;

        _sharedLinkInfo = value;
        OnPropertyChanged("sharedLinkInfo");
      }
    }
    #endregion

    #region LetterHTML Property
    private string _LetterHTML;

    public string LetterHTML
    {
      get { return _LetterHTML; }
      set
      {
        // String.Equals is ordinal and null-safe here, so two nulls count as equal and raise no
        // change.
        if (String.Equals(_LetterHTML, value))
          return;

        _LetterHTML = value;
        OnPropertyChanged("LetterHTML");
      }
    }
    #endregion

    #region MailTo Property
    private string _MailTo;

    public string MailTo
    {
      get { return _MailTo; }
      set
      {
        if (String.Equals(_MailTo, value))
          return;

        _MailTo = value;
        OnPropertyChanged("MailTo");
      }
    }
    #endregion

    #region Constructors

    public SendSharedLink()
    {
      // The handler is attached before InitializeComponent, so it is already in place for any
      // sharedLinkInfo assignment made while the XAML loads.
      this.PropertyChanged += SendProjectInvite_PropertyChanged;

      InitializeComponent();

      // add command event handlers
      this.CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));
      this.CommandBindings.Add(new System.Windows.Input.CommandBinding(SendSharedLink.Commands.OpenMailClient, OpenMailClient_Executed));
      this.CommandBindings.Add(new System.Windows.Input.CommandBinding(SendSharedLink.Commands.CopyToClipboard, CopyToClipboard_Executed));
      // The control listens to its own ExitEvent; outside subscribers still receive the event as
      // well.
      this.ExitEvent += SendSharedLink_ExitEvent;
    }

    void SendSharedLink_ExitEvent(object sender, EventArgs e)
    {
      // GetWindow returns null when the control is not inside a Window, and then Cancel closes
      // nothing.
      Window w = Window.GetWindow(this);

      if (w != null)
        w.Close();
    }

    #region property change events

    private void SendProjectInvite_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "sharedLinkInfo")
      {
        // Each of these setters raises PropertyChanged again, but this handler reacts only to
        // "sharedLinkInfo", so the update does not loop.
        LetterHTML = CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface.GetSharedLink(sharedLinkInfo);
        MailTo = CommonControls.Code.MainPlayer.AnnotationProject.ExternalInterface.GetSharedLinkMailTo(sharedLinkInfo);
        // The copy commands read from the browser's document rather than from LetterHTML, so they
        // copy whatever was last navigated to.
        this.webBrowser.NavigateToString(LetterHTML);
      }
    }
    #endregion
    #endregion

    #region custom commands
    /// <summary>
    /// These static commands are owned by SendSharedLink and bound in the constructor, so elements
    /// inside the control can invoke them by reference.
    /// </summary>
    public class Commands
    {
      public static readonly System.Windows.Input.RoutedUICommand OpenMailClient = new System.Windows.Input.RoutedUICommand("OpenMailClient", "OpenMailClient", typeof(SendSharedLink));
      public static readonly System.Windows.Input.RoutedUICommand CopyToClipboard = new System.Windows.Input.RoutedUICommand("CopyToClipboard", "CopyToClipboard", typeof(SendSharedLink));            
    }
    #endregion

    #region C# Routed Event

    public event EventHandler<System.EventArgs> ExitEvent;

    protected void OnExit(EventArgs args)
    {
      if (ExitEvent != null)
        ExitEvent(this, args);
    }
    #endregion

    #region UI events

    private void Cancel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      OnExit(new EventArgs());
    }
    #endregion

    private void CopyLetterToClipboard()
    {
      // The document is used through dynamic, so ExecCommand is resolved at run time; a missing
      // document or member shows up as an exception, which both command handlers catch and
      // display.
      dynamic activeX = this.webBrowser.Document;
      // Copy acts on the current selection, so SelectAll must come first; the selection is left in
      // place afterwards.
      activeX.ExecCommand("SelectAll", true, null);
      activeX.ExecCommand("Copy", false, null);
    }

    private void CopyToClipboard_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      try
      {
        CopyLetterToClipboard();
        System.Windows.MessageBox.Show(CommonControls.resources.Strings.SendSharedLink_CopyToClipboard_MessageContent, CommonControls.resources.Strings.SendSharedLink_CopyToClipboard_MessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
      catch (Exception err)
      {
        System.Windows.MessageBox.Show(err.Message);
      }
    }


    private void OpenMailClient_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      try
      {
        CopyLetterToClipboard();
        System.Windows.MessageBox.Show(CommonControls.resources.Strings.SendSharedLink_OpenEmailClient_MessageContent, CommonControls.resources.Strings.SendSharedLink_OpenEmailClient_MessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        // The message box blocks, so the mail client starts only after the user dismisses it. The
        // quotes make Process.Start treat the whole MailTo value as a single target.
        System.Diagnostics.Process.Start("\"" + MailTo + "\"");
      }
      catch (Exception err)
      {
        System.Windows.MessageBox.Show(err.Message);
      }
    }      
  }
}
