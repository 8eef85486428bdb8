/*
 * Holds an on/off flag and an observable list of e-mail entries, each raising PropertyChanged only
 * when its value actually changes. Changes can be watched at three levels: the settings object for
 * IsEnabled or a replaced list, the collection's own events for added or removed entries, and each
 * entry for edits to its Email.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections.ObjectModel;

namespace IrisDB.DorsaDex.Whitelist
{
  public class WhitelistSettings : INotifyPropertyChanged
  {
    public class WhitelistEntry : INotifyPropertyChanged
    {
      private string _email;

      public string Email
      {
        get { return _email; }
        set
        {
          if (string.Equals(_email, value, StringComparison.Ordinal))
            return;

          _email = value;
          OnPropertyChanged(MethodBase.GetCurrentMethod().ReflectedType.GetProperty("Email").Name);
        }
      }

      [field: NonSerialized]
      public event PropertyChangedEventHandler PropertyChanged;

      public virtual void OnPropertyChanged(string propertyName)
      {
        var handler = PropertyChanged;

        if (handler != null)
        {
          handler(this, new PropertyChangedEventArgs(propertyName));
        }
      }
    }

    private bool _isEnabled = false;

    public bool IsEnabled
    {
      get
      {
        return _isEnabled;
      }
      set
      {
        if (_isEnabled == value)
          return;

        _isEnabled = value;

        OnPropertyChanged(MethodBase.GetCurrentMethod().ReflectedType.GetProperty("IsEnabled").Name);
      }
    }

    /// <summary>
    /// Starts as null, so a collection must be assigned before entries can be added.
    /// </summary>
    private ObservableCollection<WhitelistEntry> _entries;

    public ObservableCollection<WhitelistEntry> Entries
    {
      get
      {
        return _entries;
      }
      set
      {
        // ObservableCollection does not override Equals, so this is a reference check, and
        // assigning a different collection holding the same items still raises the event.
        if (Object.Equals(_entries, value))
          return;

        _entries = value;

        OnPropertyChanged(MethodBase.GetCurrentMethod().ReflectedType.GetProperty("Entries").Name);
      }
    }


    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;

      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

  }
}
