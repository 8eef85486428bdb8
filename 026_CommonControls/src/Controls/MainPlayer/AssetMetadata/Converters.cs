/*
 * WPF binding converters for the asset metadata views turn loudness data, user-defined metadata
 * fields, loudness measurement results and XML elements into display rows or display strings. Each
 * Convert checks its inputs in turn and returns null as soon as one is missing or of the wrong
 * type, so the binding shows nothing instead of throwing. The two unit converters share one
 * lookup: they take the algorithm from a result row's measurement work and ask the singleton
 * AudioLoudnessManager for the matching loudness profile. Every ConvertBack throws
 * NotImplementedException, so these converters only work in one-way bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using System.Windows.Data;

using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;

using ObjectDisplay = IXVELIO.WPF.Bindings.Converters.ObjectDisplay;
using ObjectDisplayCollection_FromObjectConverter = IXVELIO.WPF.Bindings.Converters.ObjectDisplayCollection_FromObjectConverter;


namespace CommonControls.Controls.MainPlayer.AssetMetadata
{

  /// <summary>
  /// Multi-binding converter: values[0] is the loudness data and values[1] is the decoder type.
  /// </summary>
  public class LoudnessObjectDisplayConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if(values.IsNullOrEmpty()) return null;
      // Both bound values are needed, so fewer than two gives null.
      if(values.Count() < 2) return null;

      Code.MainPlayer.Data.AssetMetadata.Loudness loudnessData = values[0] as Code.MainPlayer.Data.AssetMetadata.Loudness;
      // The `as` cast to the nullable enum gives null when values[1] is anything other than a
      // boxed decoder type, and the converter then returns null.
      Code.MainPlayer.Data.AXPlayerWrapper.LoudnessDecoderType? decoderType = values[1] as Code.MainPlayer.Data.AXPlayerWrapper.LoudnessDecoderType?;
      if(!decoderType.HasValue) return null;

      // Builds one display row per member of the loudness object; each row's path is matched
      // against member names below.
      List<ObjectDisplay> objectDisplays = ObjectDisplayCollection_FromObjectConverter.ConvertObjectToObjectDisplayCollection(loudnessData);
      if(decoderType != Code.MainPlayer.Data.AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence)
      {
        // The integrated speech gating row is dropped for every decoder type except this one enum
        // member, so other decoders show the list minus that single row.
        objectDisplays.RemoveAll(r => r.path == nameof(loudnessData.integratedSpeechGating));
      }
      return objectDisplays;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Builds one display row per user-defined field, labelled by description or id.
  /// </summary>
  public class UserDefinedMetadataObjectDisplayConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Code.MainPlayer.Data.AssetPackage.UserDefinedMetadata userDefinedMetadata = value as Code.MainPlayer.Data.AssetPackage.UserDefinedMetadata;
      if(userDefinedMetadata == null) return null;
      if(userDefinedMetadata.fields.IsNullOrEmpty()) return null;

      List<ObjectDisplay> objectDisplays = new List<ObjectDisplay>();

      foreach(Code.MainPlayer.Data.AssetPackage.UserDefinedMetadata.UserDefinedMetadataField field in userDefinedMetadata.fields)
      {
        ObjectDisplay objectDisplay = new ObjectDisplay();
        string displayName = field.id;
        // A null description stays null; any other description is trimmed before the emptiness
        // check.
        string displayName_Additional = field.description == null ? null : field.description.Trim();
        // The label is the trimmed description when it passes the non-empty check, otherwise the
        // field id; e.g. id "f1" with description "  Rights  " is labelled "Rights".
        if(!displayName_Additional.IsNullOrEmpty(false))
        {
          displayName = displayName_Additional;
        }
        objectDisplay.displayName = displayName;
        objectDisplay.value = field.value;
        // Keeps the source field on the row so the row can be traced back to it.
        objectDisplay.ownerObject = field;
        objectDisplays.Add(objectDisplay);
      }

      return objectDisplays;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Returns the loudness unit from the profile that matches the row's measurement algorithm.
  /// </summary>
  public class AssetAudioTrackLoudness_GetLoudnessUnit_Converter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if(values.IsNullOrEmpty()) return null;

      AssetAudioTrackLoudnessResultItemObjectDisplay loudnessResultItemObjectDisplay = values[0] as AssetAudioTrackLoudnessResultItemObjectDisplay;
      if(loudnessResultItemObjectDisplay == null) return null;
      var loudnessMeasurementWork = loudnessResultItemObjectDisplay.loudnessMeasurementWork;
      if(loudnessMeasurementWork == null) return null;
      // When Config is null, a null algorithm is passed to the manager lookup.
      var loudnessProfile = Singleton<Code.MainPlayer.AudioLoudnessManager.AudioLoudnessManager>.Instance.GetLoudnessProfileForLoudnessMeasurementAlgorithm(loudnessMeasurementWork?.Config?.Algorithm);
      if(loudnessProfile == null) return null;
      // A profile without units yields null.
      return loudnessProfile.units?.loudness;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Same lookup as the loudness unit converter, but returns the loudness range unit.
  /// </summary>
  public class AssetAudioTrackLoudness_GetLoudnessRangeUnit_Converter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if(values.IsNullOrEmpty()) return null;

      AssetAudioTrackLoudnessResultItemObjectDisplay loudnessResultItemObjectDisplay = values[0] as AssetAudioTrackLoudnessResultItemObjectDisplay;
      if(loudnessResultItemObjectDisplay == null) return null;
      var loudnessMeasurementWork = loudnessResultItemObjectDisplay.loudnessMeasurementWork;
      if(loudnessMeasurementWork == null) return null;
      var loudnessProfile = Singleton<Code.MainPlayer.AudioLoudnessManager.AudioLoudnessManager>.Instance.GetLoudnessProfileForLoudnessMeasurementAlgorithm(loudnessMeasurementWork?.Config?.Algorithm);
      if(loudnessProfile == null) return null;
      return loudnessProfile.units?.loudnessRange;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  public class XElement_AttributesDisplayString_Converter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      XElement xElement = value as XElement;
      if(xElement == null) return null;

      // Joins the attributes as "name = value"; e.g. attributes id="3" and lang="en" give "id = 3,
      // lang = en".
      string s = xElement.Attributes().Select(a => a.Name.LocalName + " = " + a.Value).sJoin(", ");
      // An element with no attributes joins to an empty string and gives null, not "()".
      if(s.IsNullOrEmpty(false)) return null;
      // The example above becomes "(id = 3, lang = en)".
      s = "(" + s + ")";

      return s;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Multi-binding converter: values[0] is the result row and values[1] is the loudness mode value.
  /// </summary>
  public class String_LoudnessModeDisplayConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if(values.IsNullOrEmpty()) return null;
      if(values.Length < 2) return null;

      AssetAudioTrackLoudnessResultItemObjectDisplay loudnessResultItemObjectDisplay = values[0] as AssetAudioTrackLoudnessResultItemObjectDisplay;
      if(loudnessResultItemObjectDisplay == null) return null;

      object ovValue = values[1];
      // A missing mode shows the double-dash placeholder string instead of an empty cell.
      if(ovValue == null) return resources.Strings.NotAvailable_DoubleDash;

      var lm = loudnessResultItemObjectDisplay.loudnessMeasurementWork;

      string value = ovValue.ToString();
      if(value.IsNullOrEmpty(false)) return resources.Strings.NotAvailable_DoubleDash;

      if(lm != null)
      {
        // When measurement work exists, its channel layout description is appended; e.g. mode "X"
        // with layout "Y" gives "X (Y)".
        value = value + " (" + lm.Config.ChannelLayoutDescription + ")";
      }
      
      return value;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
