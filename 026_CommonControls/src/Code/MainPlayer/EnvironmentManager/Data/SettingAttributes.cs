using System;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Data
{
    /// <summary>
    /// Marks an EnvironmentData.OverallSetting group as one the remote client (Iris Anywhere)
    /// may take over from a profile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingAvailableInIrisAnywhereAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a setting that holds this machine's own connection or credential details and is
    /// left out of environment profiles.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingExcludedInEnvironmentProfileAttribute : Attribute
    {
    }
}
