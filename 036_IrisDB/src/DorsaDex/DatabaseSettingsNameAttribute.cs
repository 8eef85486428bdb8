/*
 * Attribute carrying one settings name string, stored exactly as passed to its constructor.
 */
using System;

namespace IrisDB.DorsaDex
{
  public class DatabaseSettingsNameAttribute : Attribute
  {
    public string settingsName { get; set; }

    public DatabaseSettingsNameAttribute(string settingsName)
    {
      this.settingsName = settingsName;
    }
  }
}
