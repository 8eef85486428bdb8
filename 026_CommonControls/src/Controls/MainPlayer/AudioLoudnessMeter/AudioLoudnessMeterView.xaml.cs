/*
 * Supplies WPF binding converters, plot metadata attributes and a color helper for the loudness
 * meter view. A multi-value converter turns a measurement-type string plus a collection of custom
 * configs into an algorithm through AudioLoudnessManager. A value converter maps a
 * measurement-type string to display text. It checks the built-in descriptions first, then the
 * custom configs matched by uuid, and otherwise returns the raw string. The attributes carry a
 * localized title, a color, a render order and the allowed decoder types.
 */
namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
	using CommonControls.Code.MainPlayer.AudioLoudnessManager;
	using CommonControls.Code.MainPlayer.ApplicationSettings;
	using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
	using Newtonsoft.Json;
	using OxyPlot;
	using OxyPlot.Axes;
	using OxyPlot.Series;
	using OxyPlot.Wpf;
	using IXVELIO;
	using IXVELIO.DataTypeHandle;
	using IXVELIO.Object;
	using IXVELIO.ProgramPattern;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Media;
	using System.Windows.Threading;
	using Color = System.Windows.Media.Color;

	#region Converters

	public class LoudnessMeasurementAlgorithm_FromLoudnessMeasurementTypeAndConfigs_Converter : System.Windows.Data.IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Returns null until at least two bound values are present, so no algorithm is
			// produced while the type or the configs are still missing.
			if (values.IsNullOrEmpty())
			{ return null; }
			else if (values.Length < 2)
			{ return null; }
			else
			{
				var measurementType = values[0] as string;

				if (measurementType.IsNullOrEmpty())
				{ return null; }
				else
				{
					// If the second value is not this collection type, inConfigs becomes null and
					// is passed on as null.
					var inConfigs = values[1] as ExObservableCollection<LoudnessMeasurementConfig>;

					return AudioLoudnessManager.Instance.GetAlgorithm(measurementType, inConfigs);
				}
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Display formaters
	/// </summary>
	public class LoudnessMeasurementTypeDisplay_Converter : System.Windows.Data.IValueConverter
	{
		/// <summary>
		/// Lookup order: a null or empty type is returned as is; a built-in description wins; next
		/// comes a custom config whose uuid equals the type. Otherwise the type string itself is
		/// shown, so an unknown id appears unchanged.
		/// </summary>
		public static string GetLoudnessMeasurementTypeDisplay(string loudnessMeasurementType, ExObservableCollection<LoudnessMeasurementConfig> customConfigs = null)
		{
			var ltype = loudnessMeasurementType;

			if (ltype.IsNullOrEmpty())
			{ return ltype; }

			var desc = LoudnessMeasurementTypes.Descriptions;
			if (desc.ContainsKey(ltype))
			{ return desc[ltype]; }

			// With no collection given, the custom configs stored in the application settings are
			// searched.
			if (customConfigs == null)
			{ customConfigs = AppSettingsManager.Instance.data.loudnessMonitor.CustomLoudnessMeasurementConfigs; }

			var c = customConfigs.FirstOrDefault(cc => cc.uuid == ltype);
			if (c != null)
			{ return c.Description; }

			return ltype;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// No collection is passed here, so custom names always come from the application
			// settings.
			return GetLoudnessMeasurementTypeDisplay(value as string);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
	#endregion Converters

	public class LoudnessAxis : OxyPlot.Axes.LinearAxis
	{
		public LoudnessAxis() : base() { }
	}

	#region Annotations

	public class LoudnessPlotConfigAttribute : Attribute
	{
		/// <summary>
		/// The string is resolved on every read, so the title follows the current UI culture used
		/// by ResourceManager.GetString.
		/// </summary>
		public string Title { get { return titleResourceType.GetString(titleResourceKey); } }
		private readonly string titleResourceKey;
		private readonly System.Resources.ResourceManager titleResourceType;
		public Color Color { get; set; }
		public int RenderOrder { get; set; }

		public LoudnessPlotConfigAttribute(string descriptionParam, Type resourceType, string colorHex, int order)
		{
			titleResourceType = new System.Resources.ResourceManager(resourceType);
			titleResourceKey = descriptionParam;
			// colorHex must be text that ColorConverter can parse, such as "#FF0000"; otherwise
			// constructing the attribute throws.
			Color = (Color)ColorConverter.ConvertFromString(colorHex);
			RenderOrder = order;
		}
	}

	public class LoudnessPlotConfigPossibleLoudnessDecoderTypesAttribute : Attribute
	{
		public List<LoudnessDecoderType> PossibleLoudnessDecoderTypes { get; set; }
		public LoudnessPlotConfigPossibleLoudnessDecoderTypesAttribute(params LoudnessDecoderType[] types)
		{
			PossibleLoudnessDecoderTypes = new List<LoudnessDecoderType>(types);
		}
	}

	#endregion Annotations

	#region Extensions

	public static class ColorExtenstions
	{
		public static OxyColor ToOxyColor(this Color self)
		{
			// Copies all four channels unchanged, so #80FF0000 keeps alpha 128.
			return OxyColor.FromArgb(self.A, self.R, self.G, self.B);
		}
	}

	#endregion Extensions
}
