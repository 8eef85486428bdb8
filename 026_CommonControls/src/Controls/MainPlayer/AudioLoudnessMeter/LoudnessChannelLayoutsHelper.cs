/*
 * Supplies the loudness-meter UI with data: a helper and several WPF converters. The helper
 * filters the values of the LoudnessChannelLayouts enum by attributes attached to each value.
 * LoudnessChannelLayoutsConverter narrows those layouts further by loudness profile or Dolby
 * dialogue intelligence mode, and puts the ComboBox's previous selection back once the list
 * changes. The other converters build a header description through the AudioLoudnessManager
 * singleton, list a measurement work's results as tree nodes in a fixed order, choose a unit
 * string by reflecting on result properties, and list the standard measurement types.
 */
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using CommonControls.Controls.MainPlayer.AssetMetadata;
using CommonControls.Controls.MainPlayer.Options.Pages;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Bindings.Converters;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using LoudnessChannelLayouts = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts;
using LoudnessChannelLayoutMeasurementTypeAttributes = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayoutMeasurementTypeAttributes;
using LoudnessChannelLayoutLoudnessStandardProfileAttributes = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayoutLoudnessStandardProfileAttributes;
using LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes;

namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    /// <summary>
    /// Only static members; callers use GetLayoutsByMeasurementType without creating an instance.
    /// </summary>
    public class LoudnessChannelLayoutsHelper
    {
        #region Methods

        /// <summary>
        /// Get Layouts by LoudnessDecoderType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IEnumerable<EnumHelper.ValueDisplayNameData> GetLayoutsByMeasurementType(LoudnessDecoderType type)
        {
            // The method is an iterator, so this enumeration and the filtering below run again,
            // lazily, each time a caller enumerates the result.
            IEnumerable<EnumHelper.ValueDisplayNameData> items = EnumHelper.GetItemsSourceFromEnumType(typeof(LoudnessChannelLayouts));
            foreach (EnumHelper.ValueDisplayNameData l in items)
            {
                // Items whose Value is not a LoudnessChannelLayouts value are skipped rather than
                // failing the cast.
                LoudnessChannelLayouts? layout = l.Value as LoudnessChannelLayouts?;
                if (!layout.HasValue)
                {
                    continue;
                }

                // A layout with no measurement-type attribute is never returned, whatever the
                // decoder type.
                LoudnessChannelLayoutMeasurementTypeAttributes attribute = layout.Value.GetAttribute<LoudnessChannelLayoutMeasurementTypeAttributes>();
                if (attribute == null || !attribute.types.Contains(type))
                {
                    continue;
                }

                yield return l;
            }

            yield break;
        }

        #endregion
    }

    public class LoudnessChannelLayoutsConverter : IMultiValueConverter
    {
        #region IMultiValueConverter implementation

        /// <summary>
        /// Bound values are read by position: [0] the ComboBox, [2] the decoder type, [3] the
        /// standard profile ID and [4] the Dolby dialogue intelligence mode.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than five bound values yields null, so the target shows no items rather than
            // throwing on an index.
            if (values.Count() < 5)
            {
                return null;
            }

            var cb = values[0] as ComboBox;
            if (cb == null)
            {
                return null;
            }
            // The selection is captured before the new items are returned, so the handler can look
            // up the same value in the new list.
            var selectedValue = cb.SelectedValue;

            var type = values[2] as LoudnessDecoderType?;
            if (!type.HasValue)
            {
                return null;
            }

            // The variable is set to null first so the lambda can refer to itself and unsubscribe.
            SelectionChangedEventHandler restoreSelectedItemHandler = null;
            restoreSelectedItemHandler = (object sender, SelectionChangedEventArgs e) =>
            {
                // Unsubscribing first makes the handler run once; setting SelectedIndex below
                // raises SelectionChanged again, which would otherwise re-enter this handler.
                cb.SelectionChanged -= restoreSelectedItemHandler;
                // The new position is found by comparing each item's Value with the saved value
                // using Equals, so a boxed enum value matches an equal value in the new list.
                int newIndex = cb.ItemsSource.OfType<EnumHelper.ValueDisplayNameData>().FindIndex(l => l.Value.Equals(selectedValue));
                cb.SelectedIndex = newIndex;
            };

            // Only the Standard and DolbyDialogueIntelligence decoder types produce items; any
            // other type falls through to the null return at the end.
            switch (type)
            {
                case LoudnessDecoderType.Standard:
                    {
                        int? loudnessProfileID = values[3] as int?;
                        if (!loudnessProfileID.HasValue)
                        {
                            return null;
                        }

                        IEnumerable<EnumHelper.ValueDisplayNameData> items = LoudnessChannelLayoutsHelper.GetLayoutsByMeasurementType(type.Value);
                        // A profile ID of -1 means no profile filter, so every layout for the
                        // Standard type is offered. For example, ID 3 keeps only the layouts whose
                        // profile attribute lists a profile whose integer value is 3.
                        if (loudnessProfileID != -1)
                        {
                            items = items.Where(l =>
                            {
                                // The cast holds because GetLayoutsByMeasurementType yields only
                                // items whose Value is a LoudnessChannelLayouts value.
                                LoudnessChannelLayoutLoudnessStandardProfileAttributes attribute = ((LoudnessChannelLayouts)l.Value).GetAttribute<LoudnessChannelLayoutLoudnessStandardProfileAttributes>();
                                if (attribute != null)
                                {
                                    if (attribute.types.Any(t => (int)t == loudnessProfileID))
                                    {
                                        return true;
                                    }
                                }

                                // A layout without a profile attribute is excluded whenever a
                                // specific profile is requested.
                                return false;
                            });
                        }

                        // Subscribed only after all null checks pass, so early returns never leave
                        // a dangling handler. Conversions that return items attach a fresh handler
                        // only when there is a selection to restore, and it stays until the next
                        // SelectionChanged fires.
                        if (selectedValue != null)
                        {
                            cb.SelectionChanged += restoreSelectedItemHandler;
                        }

                        return items;
                    }
                case LoudnessDecoderType.DolbyDialogueIntelligence:
                    {
                        DolbyDialogueIntelligenceLoudnessMode? mode = values[4] as DolbyDialogueIntelligenceLoudnessMode?;
                        if (!mode.HasValue)
                        {
                            return null;
                        }

                        // There is no wildcard mode here: a layout is offered only if its Dolby
                        // mode attribute lists the bound mode, and a layout without that attribute
                        // never appears.
                        IEnumerable<EnumHelper.ValueDisplayNameData> items = LoudnessChannelLayoutsHelper.GetLayoutsByMeasurementType(type.Value).Where(l =>
                        {
                            LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes attribute = ((LoudnessChannelLayouts)l.Value).GetAttribute<LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes>();
                            if (attribute != null && attribute.modes.Contains(mode.Value))
                            {
                                return true;
                            }

                            return false;
                        });

                        // As in the Standard branch, the handler is attached only when there is a
                        // selection to restore.
                        if (selectedValue != null)
                        {
                            cb.SelectionChanged += restoreSelectedItemHandler;
                        }

                        return items;
                    }
            }

            // Reached for decoder types that neither branch handles.
            return null;
        }

        /// <summary>
        /// The converter is one-way; the target cannot write a selection back through it.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }

    public class LoudnessMeasurementAlgorithmHeaderDisplayConverter : IMultiValueConverter
    {
        #region IMultiValueConverter implementation

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or empty values array yields null before any index is read.
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values.Count() < 2)
            {
                return null;
            }

            // The as casts leave either value null when the binding supplies another type, and
            // nulls are passed on to the manager unchanged.
            LoudnessMeasurementResult result = values[0] as LoudnessMeasurementResult;
            LoudnessMeasurementConfig config = values[1] as LoudnessMeasurementConfig;

            // The description comes from the shared AudioLoudnessManager instance, not from this
            // converter.
            return Singleton<AudioLoudnessManager>.Instance.GetLoudnessMeasurementAlgorithumDescription(result, config);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }

    public class LoudnessMeasurementWork_TreeViewNode_Root_Converter : IMultiValueConverter
    {
        #region Properties

        /// <summary>
        /// Sort order of loudness result item
        /// </summary>
        private static readonly List<string> louddnessResultItemSortOrder = new List<string>()
        {
            "algorithum",
            "integrated",
            "range",
            "maxMomentary",
            "maxShortTerm",
            "integratedSpeechGating",
            "truePeak",
            "samplePeak",
        };

        #endregion

        #region Methods

        /// <summary>
        /// Get tree view item sources for loudness measurement work
        /// </summary>
        /// <param name="work"></param>
        /// <returns></returns>
        public static List<AssetAudioTrackLoudnessResultItemObjectDisplay> GetNodes_ForLoudnessMeasurementWork(LoudnessMeasurementWork work)
        {
            // A work with no result yields null rather than an empty list.
            LoudnessMeasurementResult result = work.Result;
            if (result == null)
            {
                return null;
            }

            List<AssetAudioTrackLoudnessResultItemObjectDisplay> items = new List<AssetAudioTrackLoudnessResultItemObjectDisplay>();

            // The result object is turned into display items, one per field, each tagged with the
            // path that is matched below.
            IEnumerable<AssetAudioTrackLoudnessResultItemObjectDisplay> infomation = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection<AssetAudioTrackLoudnessResultItemObjectDisplay>(result);
            foreach (AssetAudioTrackLoudnessResultItemObjectDisplay info in infomation)
            {
                // Only the listed paths are kept; any other field of the result is dropped from
                // the tree.
                if (info.path == "algorithum")
                {
                    // The algorithm node gets the fixed label "Mode" in place of its generated
                    // display name.
                    info.displayName = "Mode";
                    info.loudnessMeasurementWork = work;
                    info.fieldType = AssetAudioTrackLoudnessResultItemObjectDisplay.FieldType.Mode;
                    items.Add(info);
                }
                else if (info.path == "integrated")
                {
                    info.loudnessMeasurementWork = work;
                    info.fieldType = AssetAudioTrackLoudnessResultItemObjectDisplay.FieldType.Integrated;
                    items.Add(info);
                }
                else if (info.path == "truePeak")
                {
                    info.loudnessMeasurementWork = work;
                    info.fieldType = AssetAudioTrackLoudnessResultItemObjectDisplay.FieldType.TruePeak;
                    items.Add(info);
                }
                else if (info.path == "samplePeak")
                {
                    info.loudnessMeasurementWork = work;
                    info.fieldType = AssetAudioTrackLoudnessResultItemObjectDisplay.FieldType.SamplePeak;
                    items.Add(info);
                }
                else if (info.path == "range" || info.path == "maxMomentary" || info.path == "maxShortTerm")
                {
                    // Range, maximum momentary and maximum short-term nodes keep the default field
                    // type; only mode, integrated and the two peaks are tagged.
                    info.loudnessMeasurementWork = work;
                    items.Add(info);
                }
                else if (info.path == "integratedSpeechGating")
                {
                    // The speech-gated integrated value is shown only for the Dolby dialogue
                    // intelligence decoder. The null-conditional chain hides it when the config or
                    // algorithm is missing.
                    if (work?.Config?.Algorithm?.loudnessDecoderType == LoudnessDecoderType.DolbyDialogueIntelligence)
                    {
                        info.loudnessMeasurementWork = work;
                        items.Add(info);
                    }
                }
            }

            // Every kept path appears in the sort-order list, so each index falls between 0 and 7.
            // For example, truePeak (index 6) sorts after integrated (index 1), whatever order the
            // fields arrived in.
            items = items.OrderBy(r => louddnessResultItemSortOrder.IndexOf(r.path)).ToList();

            return items;
        }

        #endregion

        #region IMultiValueConverter implementation

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            // Only the first bound value is used; anything other than a LoudnessMeasurementWork
            // yields null.
            LoudnessMeasurementWork work = values[0] as LoudnessMeasurementWork;
            if (work == null)
            {
                return null;
            }

            return GetNodes_ForLoudnessMeasurementWork(work);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }

    public class String_GetLoudnessUnitConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a LoudnessProfile, or a profile with no units, gives null
            // through the null-conditional read.
            var item = value as LoudnessProfile;

            LoudnessProfile.Units units = item?.units;
            if (units == null)
            {
                return null;
            }

            // The converter parameter names a property of LoudnessMeasurementResult, and the unit
            // string is chosen by the attribute that property carries.
            var type = typeof(CommonControls.Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementResult);
            var propertyPath = parameter as string;
            if (propertyPath.IsNullOrEmpty(false))
            {
                return null;
            }
            // An unknown property name gives null instead of throwing.
            var pi = type.GetProperty(propertyPath);
            if (pi == null)
            {
                return null;
            }

            // The loudness attribute is checked first, so a property carrying both attributes gets
            // units.loudness. For example, a property marked only with LoudnessRangeUnitAttribute
            // gets units.loudnessRange.
            var loudnessUnitAttribute = pi.GetCustomAttribute<CommonControls.Code.MainPlayer.Data.AssetMetadata.LoudnessUnitAttribute>();
            if (loudnessUnitAttribute != null)
            {
                return units.loudness;
            }

            var loudnessRangeUnitAttribute = pi.GetCustomAttribute<CommonControls.Code.MainPlayer.Data.AssetMetadata.LoudnessRangeUnitAttribute>();
            if (loudnessRangeUnitAttribute != null)
            {
                return units.loudnessRange;
            }

            // Properties with neither attribute have no unit and yield null.
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }

    public class LoudnessMeasurementTypesForStandard_Converter : IValueConverter
    {
        #region IValueConverter implementation

        /// <summary>
        /// The bound value is ignored; each call builds a new list from the static set of standard
        /// measurement types.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var loudnessStandardMeasurementTypes = LoudnessMeasurementTypes.TypesForStandard;

            List<LoudnessMeasurementTypeItem> items = new List<LoudnessMeasurementTypeItem>();

            // If that set is null or empty, an empty list is returned rather than null, so the
            // target always receives a list.
            if (!loudnessStandardMeasurementTypes.IsNullOrEmpty())
            {
                foreach (var type in loudnessStandardMeasurementTypes)
                {
                    // Each entry pairs a measurement type with its description so the UI can show
                    // the text while keeping the type value.
                    LoudnessMeasurementTypeItem predefinedProfileItem = new LoudnessMeasurementTypeItem()
                    {
                        MeasurementType = type,
                        Description = LoudnessMeasurementTypes.GetDescription(type),
                    };

                    items.Add(predefinedProfileItem);
                }
            }

            return items;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
