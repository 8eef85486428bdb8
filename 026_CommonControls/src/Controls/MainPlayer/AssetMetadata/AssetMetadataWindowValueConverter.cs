/*
 * Three multi-value converters serve the asset metadata rows, and each expects an ObjectDisplay in
 * values[0] (or, for the filter, an XElement or loudness work item). The first turns a row's raw
 * value into text: unit formatting driven by an attribute, then a DescriptionAttribute, then
 * ToString. The second gathers the row's error messages from the singleton ValidationManager and
 * from the audio loudness check. The third decides whether a row survives the name filter and the
 * invalid-only filter. The validate flag passed to GetValidator comes from values[1] in the
 * message converter and from values[2] in the filter, so binding order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Attributes;
using IXVELIO.Util;
using IXVELIO.ProgramPattern;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

using CommonControls.Code.MainPlayer.Data;

using CurioAPI;

using WampSharp.V2.Client;

namespace CommonControls.Controls.MainPlayer.AssetMetadata
{
    public class String_ValueDisplayConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] as the ObjectDisplay that carries the property's attributes and
        /// values[1] as the raw value. Missing or wrongly typed inputs give null, while a null
        /// value gives the double-dash text.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty()) return null;
            if (values.Length < 2) return null;
            var od = values[0] as IXVELIO.WPF.Bindings.Converters.ObjectDisplay;
            if (od == null) return null;

            var value = values[1];

            if (value == null) return resources.Strings.NotAvailable_DoubleDash;
            var attrs = od.attrs;
            // Only the first DisplayWithFormatInUnitsAttribute counts, and a null attrs list skips
            // unit formatting entirely.
            var fileSizeUnitAttribute = attrs?.OfType<DisplayWithFormatInUnitsAttribute>().FirstOrDefault();
            if (fileSizeUnitAttribute != null)
            {
                double dblvalue = System.Convert.ToDouble(value);
                if (fileSizeUnitAttribute.forBitRate)
                {
                    return dblvalue.FormatInUnitsForBitRate(fileSizeUnitAttribute.displayFormat, null);
                }
                else
                {
                    // The base passed to FormatInUnits is 1000 unless forFileSizeUnit is set,
                    // which switches it to 1024. Bit rates never reach this line because they use
                    // their own formatter.
                    int unitBase = 1000;
                    if (fileSizeUnitAttribute.forFileSizeUnit) unitBase = 1024;
                    return dblvalue.FormatInUnits(fileSizeUnitAttribute.displayFormat, unitBase, null);
                }
            }
            // A DescriptionAttribute found on the value by GetAttribute takes priority over
            // ToString, so a value carrying one shows its description text.
            var descirptionAttribute = value.GetAttribute<System.ComponentModel.DescriptionAttribute>();
            if(descirptionAttribute != null)
            {
                return descirptionAttribute.Description;
            }
            if (value != null) return value.ToString();
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }


    public class String_GetValidatedMsgsConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only two values are needed; values[4], the loudness work, is read only when given.
            if (values.Length < 2) return null;
            var od = values[0] as IXVELIO.WPF.Bindings.Converters.ObjectDisplay;
            if (od == null) return null;
            // values[1] must be a boxed bool; anything else yields null, so no message text is
            // produced.
            var validate = values[1] as bool?;
            if (!validate.HasValue) return null;
            List<string> errMsgs = new List<string>();

            var validationManager = Singleton<Code.MainPlayer.AssetMetadataValidations.ValidationManager>.Instance;
            // The validator is looked up by owner object, property path and the validate flag. A
            // missing or valid validator adds nothing.
            var validator = validationManager.GetValidator(od.ownerObject, od.path, validate.Value);
            if (validator != null && !validator.isValid)
            {
                errMsgs.AddRange(validator.errMsgs);
            }

            // The loudness check runs for every row whether or not a validator exists, and a null
            // result adds nothing.
            var result = BOOL_IsValidatedConverter.ValidateAudioTrackIntegratedLoudness(od, values.Length > 4 ? values[4] as Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementWork : null);
            if(result?.IsValid == false)
            {
                errMsgs.Add(result.ErrorMsg);
            }

            // Validator messages come first, then the loudness message, one per line.
            return errMsgs.sJoin(Environment.NewLine);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class BOOL_IsInFilteredFieldsConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than four bound values the row is hidden.
            if (values.Length < 4) return false;

            var od = values[0] as IXVELIO.WPF.Bindings.Converters.ObjectDisplay;
            var element = values[0] as System.Xml.Linq.XElement;
            // Exactly one of these casts can succeed for a given item; the other two stay null.
            var bodyLufsLoudness = values[0] as Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementWork;

            var filterName = values[1] as string;
            bool hasNameFilter = !filterName.IsNullOrEmpty(true);
            var filterShowValidatingRelated = values[2] as bool?;
            // Without a bool in values[2] every row is shown and no filter is applied.
            if (!filterShowValidatingRelated.HasValue) return true;
            var filterInvalidOnly = values[3] as bool?;
            bool hasInvalidOnlyFilter = false;
            if (filterInvalidOnly != null && filterInvalidOnly.Value)
            {
                hasInvalidOnlyFilter = true;
            }

            // Loudness work rows disappear whenever either filter is active, because they carry no
            // name or validator to test.
            if((hasNameFilter || hasInvalidOnlyFilter) && bodyLufsLoudness != null)
            {
                return false;
            }

            // Items of any other type are always shown.
            if (od == null && element == null && bodyLufsLoudness == null) return true;
            if (hasNameFilter)
            {
                // Leading and trailing stars are stripped and then re-added, so "loud", "*loud"
                // and "*loud*" all become "*loud*", which is a substring wildcard match.
                string pattern = "*" + filterName.Trim(new char[] { '*' }) + "*";
                // Starts true so XElement rows, which have no ObjectDisplay, pass this first test.
                bool nameMatched = true;
                if (od != null)
                {
                    nameMatched = IXVELIO.Text.RegularExpressions.RegexHelper.IsMatchWildcard(pattern, od.displayName);
                }

                if (!nameMatched) return false;

                if(element != null)
                {
                    // The element itself and the elements GetChildren yields from it are tested,
                    // and a match on any one name keeps the row.
                    var allSubElements = element.GetChildren(x => x.Elements()).Concat(element.ToEnumerable()); 
                    nameMatched = false;
                    foreach (var subElement in allSubElements)
                    {
                        nameMatched = IXVELIO.Text.RegularExpressions.RegexHelper.IsMatchWildcard(pattern, subElement.Name.LocalName);
                        if (nameMatched) break;
                    }
                    if (!nameMatched) return false;
                }
            }

            if(hasInvalidOnlyFilter)
            {
                // Under invalid-only, an ObjectDisplay row stays only if a validator exists and
                // reports invalid; XElement rows are always hidden.
                var validationManager = Singleton<Code.MainPlayer.AssetMetadataValidations.ValidationManager>.Instance;
                if (od != null)
                {
                    var validator = validationManager.GetValidator(od.ownerObject, od.path, filterShowValidatingRelated.Value);
                    if(validator == null)
                    {
                        return false;
                    }
                    return !validator.isValid;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
