/*
 * Two-way multi-binding converter that turns a Dolby E settings object and its program-flags byte
 * into a bool for the single flag given as the converter parameter. Convert stores the settings
 * object in a field, and ConvertBack later rewrites that object's programFlags. ConvertBack
 * returns both the object and the new byte to the two bound sources.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Controls.MainPlayer.Options.Pages;

public class DolbyE_ProgramFlags_IsEnable_Converter : IMultiValueConverter
{
    /// <summary>
    /// Set by every Convert call that gets past the first type check, even if later checks fail;
    /// ConvertBack works only on this cached object.
    /// </summary>
    CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Dolby.DolbyE dolbyE;

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Any missing or mistyped input shows as a boxed false rather than throwing.
        bool rtn_fail = false;

        #region Check If Values or parameter Is NULL

        if (values.IsNullOrEmpty())
            return rtn_fail;

        if (values.Length < 2)
            return rtn_fail;

        if (values[0] is not CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Dolby.DolbyE config)
            return rtn_fail;

        this.dolbyE = config;

        if (values[1] is not byte programFlags)
            return rtn_fail;

        if (parameter is not DolbyE_ProgramFlag myProgramFlags)
            return rtn_fail;

        #endregion

        return DolbyE_ProgramFlags_IsEnable(programFlags, myProgramFlags);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // The fallback result echoes the cached object and its current flags, so a rejected edit
        // writes back unchanged values.
        object[] rtn_fail = new object[] { dolbyE, dolbyE?.programFlags };

        if (dolbyE is null) return rtn_fail;

        if (value is not bool isEnable) return rtn_fail;

        if (parameter is not DolbyE_ProgramFlag myProgramFlags) return null;

        dolbyE.programFlags = DolbyE_ProgramFlags_SetEnable(dolbyE.programFlags, myProgramFlags, !isEnable);

        // The same array is reused, now carrying the updated flags byte.
        rtn_fail[1] = dolbyE.programFlags;
        return rtn_fail;
    }
}
