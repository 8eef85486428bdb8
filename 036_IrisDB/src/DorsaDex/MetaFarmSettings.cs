/*
 * Holds an IP address, three API port numbers and a web start page path as observable properties,
 * each tagged with a settings name through DatabaseSettingsNameAttribute. Each setter ignores a
 * value equal to the current one. Otherwise it stores the value, sets IsChanged to true and then
 * raises PropertyChanged with the property's name. IsChanged raises its own event only when its
 * value flips, so the first edit fires two events, IsChanged and then the property, while later
 * edits fire only the property's. Nothing here sets IsChanged back to false, so a caller has to
 * reset it.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace IrisDB.DorsaDex
{
  public class MetaFarmSettings : INotifyPropertyChanged
  {
    private string _IPaddress;

    [DatabaseSettingsName("MetaFarm_IPaddress")]
    public string IPaddress
    {
      get
      {
        return _IPaddress;
      }
      set
      {
        // The comparison is ordinal, so values that differ only in letter case count as a change,
        // and two nulls count as equal.
        if (string.Equals(_IPaddress, value, StringComparison.Ordinal))
          return;

        _IPaddress = value;
        IsChanged = true;

        // This resolves to the literal name "IPaddress"; if that string stops matching a property,
        // GetProperty returns null and reading Name throws.
        OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.GetProperty("IPaddress").Name);
      }
    }

    private int? _API_admin_portNo;

    [DatabaseSettingsName("MetaFarm_API_admin_portNo")]
    public int? API_admin_portNo
    {
      get
      {
        return _API_admin_portNo;
      }
      set
      {

        // Nullable.Equals treats two nulls as equal and treats null against any number as
        // different.
        if (Nullable.Equals(_API_admin_portNo, value))
          return;

        _API_admin_portNo = value;
        IsChanged = true;

        OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.GetProperty("API_admin_portNo").Name);
      }
    }

    private int? _API_harvest_portNo;

    [DatabaseSettingsName("MetaFarm_API_harvest_portNo")]
    public int? API_harvest_portNo
    {
      get
      {
        return _API_harvest_portNo;
      }
      set
      {

        if (Nullable.Equals(_API_harvest_portNo, value))
          return;

        _API_harvest_portNo = value;
        IsChanged = true;

        OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.GetProperty("API_harvest_portNo").Name);
      }
    }

    private int? _API_search_portNo;

    [DatabaseSettingsName("MetaFarm_API_search_portNo")]
    public int? API_search_portNo
    {
      get
      {
        return _API_search_portNo;
      }
      set
      {
        if (Nullable.Equals(_API_search_portNo, value))
          return;

        _API_search_portNo = value;
        IsChanged = true;

        OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.GetProperty("API_search_portNo").Name);
      }
    }


    private string _WebGUI_startPagePath;

    [DatabaseSettingsName("MetaFarm_WebGUI_startPagePath")]
    public string WebGUI_startPagePath
    {
      get
      {
        return _WebGUI_startPagePath;
      }
      set
      {
        if (string.Equals(_WebGUI_startPagePath, value, StringComparison.Ordinal))
          return;

        _WebGUI_startPagePath = value;
        IsChanged = true;

        OnPropertyChanged(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.GetProperty("WebGUI_startPagePath").Name);

      }
    }

    private bool _isChanged;

    public bool IsChanged
    {
      get
      {
        return _isChanged;
      }

      set
      {
        if (_isChanged == value)
          return;

        _isChanged = value;

        OnPropertyChanged(MethodBase.GetCurrentMethod().ReflectedType.GetProperty("IsChanged").Name);
      }
    }

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate to a local means a handler removed on another thread between the null
      // check and the call cannot turn the call into a null invocation.
      var handler = PropertyChanged;

      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
