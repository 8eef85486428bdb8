/*
 * Declares attached dependency properties that XAML elements in the loudness meter use to carry
 * display text, flags, loudness data, profiles, series configurations and measurement settings.
 * Each property has the same three parts: a static field registered with RegisterAttached and
 * owned by AttachedProperty, a Set accessor and a Get accessor. The accessors keep the registered
 * name minus the "Property" suffix, which is the naming WPF uses to find them from XAML. No
 * metadata here has a change callback, so setting a value only stores it on the element. Code that
 * needs the value must bind to it or read it back through the Get method.
 */
using System.Windows;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    public static class AttachedProperty
    {
        /// <summary>
        /// Free-text label for a meter value block; the explicit null default means an element that
        /// never sets it reads back null rather than an empty string.
        /// </summary>
        public static readonly DependencyProperty MeterValueBlockDescriptionProperty =
            DependencyProperty.RegisterAttached("MeterValueBlockDescription", typeof(string),
                typeof(AttachedProperty), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Stores the value on the given element only; other elements keep their own values or the
        /// null default.
        /// </summary>
        public static void SetMeterValueBlockDescription(DependencyObject element, string value)
        {
            element.SetValue(MeterValueBlockDescriptionProperty, value);
        }
        /// <summary>
        /// The cast is safe for unset elements because the default is null, which converts to
        /// string.
        /// </summary>
        public static string GetMeterValueBlockDescription(DependencyObject element)
        {
            return (string)element.GetValue(MeterValueBlockDescriptionProperty);
        }


        /// <summary>
        /// Unit text shown with a meter value; stored as a plain string with no formatting or
        /// validation.
        /// </summary>
        public static readonly DependencyProperty MeterValueBlockUnitProperty =
            DependencyProperty.RegisterAttached("MeterValueBlockUnit", typeof(string),
                typeof(AttachedProperty), new FrameworkPropertyMetadata(null));
        public static void SetMeterValueBlockUnit(DependencyObject element, string value)
        {
            element.SetValue(MeterValueBlockUnitProperty, value);
        }
        public static string GetMeterValueBlockUnit(DependencyObject element)
        {
            return (string)element.GetValue(MeterValueBlockUnitProperty);
        }

        /// <summary>
        /// Typed as string, not a number, so any formatting or rounding of the reading has to
        /// happen before it is set.
        /// </summary>
        public static readonly DependencyProperty MeterValueBlockValueProperty =
           DependencyProperty.RegisterAttached("MeterValueBlockValue", typeof(string),
               typeof(AttachedProperty), new FrameworkPropertyMetadata(null));

        public static void SetMeterValueBlockValue(DependencyObject element, string value)
        {
            element.SetValue(MeterValueBlockValueProperty, value);
        }
        public static string GetMeterValueBlockValue(DependencyObject element)
        {
            return (string)element.GetValue(MeterValueBlockValueProperty);
        }

        /// <summary>
        /// Flag for red highlighting of a value block; default(bool) makes unset elements read
        /// false.
        /// </summary>
        public static readonly DependencyProperty MeterValueBlockHighlightInRedProperty =
           DependencyProperty.RegisterAttached("MeterValueBlockHighlightInRed", typeof(bool),
               typeof(AttachedProperty), new FrameworkPropertyMetadata(default(bool)));
        public static void SetMeterValueBlockHighlightInRed(DependencyObject element, bool value)
        {
            element.SetValue(MeterValueBlockHighlightInRedProperty, value);
        }
        /// <summary>
        /// Unboxing to bool cannot fail on an unset element because the registered default is a
        /// boxed false.
        /// </summary>
        public static bool GetMeterValueBlockHighlightInRed(DependencyObject element)
        {
            return (bool)element.GetValue(MeterValueBlockHighlightInRedProperty);
        }

        /// <summary>
        /// Per-element bool flag, false unless set, kept separate from
        /// MeterValuesDisplayForEntireLoudness; the two are stored independently.
        /// </summary>
        public static readonly DependencyProperty MeterValuesDisplayForEntireWaveformsProperty =
           DependencyProperty.RegisterAttached("MeterValuesDisplayForEntireWaveforms", typeof(bool),
               typeof(AttachedProperty), new FrameworkPropertyMetadata(default(bool)));
        public static void SetMeterValuesDisplayForEntireWaveforms(DependencyObject element, bool value)
        {
            element.SetValue(MeterValuesDisplayForEntireWaveformsProperty, value);
        }
        public static bool GetMeterValuesDisplayForEntireWaveforms(DependencyObject element)
        {
            return (bool)element.GetValue(MeterValuesDisplayForEntireWaveformsProperty);
        }

        /// <summary>
        /// Holds a LoudnessData instance; the metadata gives no default, so WPF supplies the
        /// default value of that type for unset elements.
        /// </summary>
        public static readonly DependencyProperty MeterValuesDisplayLoudnessDataProperty =
          DependencyProperty.RegisterAttached("MeterValuesDisplayLoudnessData", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessData),
              typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetMeterValuesDisplayLoudnessData(DependencyObject element, CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessData value)
        {
            element.SetValue(MeterValuesDisplayLoudnessDataProperty, value);
        }
        /// <summary>
        /// The Get methods in this file only cast what GetValue returns and do no checks, so a null
        /// reference result is passed straight to the caller.
        /// </summary>
        public static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessData GetMeterValuesDisplayLoudnessData(DependencyObject element)
        {
            return (CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessData)element.GetValue(MeterValuesDisplayLoudnessDataProperty);
        }

        /// <summary>
        /// Loudness profile for the display; registered with the same profile type as the reference
        /// profile below, but stored in a separate slot.
        /// </summary>
        public static readonly DependencyProperty MeterValuesDisplayLoudnessProfileProperty =
          DependencyProperty.RegisterAttached("MeterValuesDisplayLoudnessProfile", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile),
              typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetMeterValuesDisplayLoudnessProfile(DependencyObject element, CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile value)
        {
            element.SetValue(MeterValuesDisplayLoudnessProfileProperty, value);
        }
        public static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile GetMeterValuesDisplayLoudnessProfile(DependencyObject element)
        {
            return (CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile)element.GetValue(MeterValuesDisplayLoudnessProfileProperty);
        }

        /// <summary>
        /// Second LoudnessProfile slot, so an element can hold a current profile and a reference
        /// profile at the same time.
        /// </summary>
        public static readonly DependencyProperty MeterValuesDisplayReferenceLoudnessProfileProperty =
          DependencyProperty.RegisterAttached("MeterValuesDisplayReferenceLoudnessProfile", typeof(CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile),
              typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetMeterValuesDisplayReferenceLoudnessProfile(DependencyObject element, CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile value)
        {
            element.SetValue(MeterValuesDisplayReferenceLoudnessProfileProperty, value);
        }
        public static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile GetMeterValuesDisplayReferenceLoudnessProfile(DependencyObject element)
        {
            return (CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.LoudnessProfile)element.GetValue(MeterValuesDisplayReferenceLoudnessProfileProperty);
        }

        /// <summary>
        /// Typed as IEnumerable, so a list, an array or a lazy sequence can be stored; readers may
        /// enumerate it more than once, which would re-run a lazy query.
        /// </summary>
        public static readonly DependencyProperty MeterValuesDisplaySeriesConfigsProperty =
             DependencyProperty.RegisterAttached("MeterValuesDisplaySeriesConfigs", typeof(System.Collections.Generic.IEnumerable<LoudnessPlotModel.LoudnessSeriesConfig>),
                                                 typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetMeterValuesDisplaySeriesConfigs(DependencyObject element, System.Collections.Generic.IEnumerable<LoudnessPlotModel.LoudnessSeriesConfig> value)
        {
            element.SetValue(MeterValuesDisplaySeriesConfigsProperty, value);
        }
        /// <summary>
        /// The stored sequence is returned as it is, without being copied, so changes to an
        /// underlying list remain visible to whoever reads it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<LoudnessPlotModel.LoudnessSeriesConfig> GetMeterValuesDisplaySeriesConfigs(DependencyObject element)
        {
            return (System.Collections.Generic.IEnumerable<LoudnessPlotModel.LoudnessSeriesConfig>)element.GetValue(MeterValuesDisplaySeriesConfigsProperty);
        }


        /// <summary>
        /// Tag text for a display element, null by default.
        /// </summary>
        public static readonly DependencyProperty DisplayTagTextProperty =
           DependencyProperty.RegisterAttached("DisplayTagText", typeof(string),
               typeof(AttachedProperty), new FrameworkPropertyMetadata(null));
        public static void SetDisplayTagText(System.Windows.DependencyObject element, string value)
        {
            element.SetValue(DisplayTagTextProperty, value);
        }
        public static string GetDisplayTagText(System.Windows.DependencyObject element)
        {
            return (string)element.GetValue(DisplayTagTextProperty);
        }


        /// <summary>
        /// A single series configuration per element, as opposed to the sequence held by
        /// MeterValuesDisplaySeriesConfigs.
        /// </summary>
        public static readonly DependencyProperty SeriesConfigProperty =
           DependencyProperty.RegisterAttached("SeriesConfig", typeof(LoudnessPlotModel.LoudnessSeriesConfig),
               typeof(AttachedProperty), new FrameworkPropertyMetadata(null));
        public static void SetSeriesConfig(System.Windows.DependencyObject element, LoudnessPlotModel.LoudnessSeriesConfig value)
        {
            element.SetValue(SeriesConfigProperty, value);
        }
        public static LoudnessPlotModel.LoudnessSeriesConfig GetSeriesConfig(System.Windows.DependencyObject element)
        {
            return (LoudnessPlotModel.LoudnessSeriesConfig)element.GetValue(SeriesConfigProperty);
        }

        /// <summary>
        /// The empty metadata makes the default false, the default of bool.
        /// </summary>
        public static readonly DependencyProperty MeterValuesDisplayForEntireLoudnessProperty =
           DependencyProperty.RegisterAttached("MeterValuesDisplayForEntireLoudness", typeof(bool),
               typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetMeterValuesDisplayForEntireLoudness(DependencyObject element, bool value)
        {
            element.SetValue(MeterValuesDisplayForEntireLoudnessProperty, value);
        }
        public static bool GetMeterValuesDisplayForEntireLoudness(DependencyObject element)
        {
            return (bool)element.GetValue(MeterValuesDisplayForEntireLoudnessProperty);
        }

        /// <summary>
        /// Bool flag marking an element for custom loudness measurement configuration; false unless
        /// set.
        /// </summary>
        public static readonly DependencyProperty UseForCustomLoudnessMeasurementConfigProperty =
           DependencyProperty.RegisterAttached("UseForCustomLoudnessMeasurementConfig", typeof(bool),
               typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetUseForCustomLoudnessMeasurementConfig(DependencyObject element, bool value)
        {
            element.SetValue(UseForCustomLoudnessMeasurementConfigProperty, value);
        }
        public static bool GetUseForCustomLoudnessMeasurementConfig(DependencyObject element)
        {
            return (bool)element.GetValue(UseForCustomLoudnessMeasurementConfigProperty);
        }

        /// <summary>
        /// Header string with no explicit default; for a reference type such as string, WPF then
        /// falls back to null.
        /// </summary>
        public static readonly DependencyProperty LoudnessMeasurementAlgorithmHeaderProperty =
            DependencyProperty.RegisterAttached("LoudnessMeasurementAlgorithmHeader", typeof(string),
                typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetLoudnessMeasurementAlgorithmHeader(DependencyObject element, string value)
        {
            element.SetValue(LoudnessMeasurementAlgorithmHeaderProperty, value);
        }
        public static string GetLoudnessMeasurementAlgorithmHeader(DependencyObject element)
        {
            return (string)element.GetValue(LoudnessMeasurementAlgorithmHeaderProperty);
        }

        /// <summary>
        /// The type is LoudnessMeasurementAlgorithm; with no default given, an unset element reads
        /// that type's default value.
        /// </summary>
        public static readonly DependencyProperty LoudnessMeasurementAlgorithmProperty =
            DependencyProperty.RegisterAttached("LoudnessMeasurementAlgorithm",
                typeof(LoudnessMeasurementAlgorithm), typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetLoudnessMeasurementAlgorithm(DependencyObject element, LoudnessMeasurementAlgorithm value)
        {
            element.SetValue(LoudnessMeasurementAlgorithmProperty, value);
        }
        /// <summary>
        /// The cast matches the registered type exactly, so a value of any other type cannot be
        /// stored in the first place, because SetValue rejects it.
        /// </summary>
        public static LoudnessMeasurementAlgorithm GetLoudnessMeasurementAlgorithm(DependencyObject element)
        {
            return (LoudnessMeasurementAlgorithm)element.GetValue(LoudnessMeasurementAlgorithmProperty);
        }

        /// <summary>
        /// Bool flag, false unless set.
        /// </summary>
        public static readonly DependencyProperty LoudnessMeasurementForOutputProperty =
            DependencyProperty.RegisterAttached("LoudnessMeasurementForOutput", typeof(bool),
                typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetLoudnessMeasurementForOutput(DependencyObject element, bool value)
        {
            element.SetValue(LoudnessMeasurementForOutputProperty, value);
        }
        public static bool GetLoudnessMeasurementForOutput(DependencyObject element)
        {
            return (bool)element.GetValue(LoudnessMeasurementForOutputProperty);
        }

        /// <summary>
        /// Holds a LoudnessMeasurementWork value; like the other properties in this file, it is
        /// only stored and returned.
        /// </summary>
        public static readonly DependencyProperty LoudnessMeasurementWorkProperty =
            DependencyProperty.RegisterAttached("LoudnessMeasurementWork", typeof(LoudnessMeasurementWork),
                typeof(AttachedProperty), new FrameworkPropertyMetadata());
        public static void SetLoudnessMeasurementWork(DependencyObject element, LoudnessMeasurementWork value)
        {
            element.SetValue(LoudnessMeasurementWorkProperty, value);
        }
        public static LoudnessMeasurementWork GetLoudnessMeasurementWork(DependencyObject element)
        {
            return (LoudnessMeasurementWork)element.GetValue(LoudnessMeasurementWorkProperty);
        }
    }
}
