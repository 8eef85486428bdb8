/*
 * Describes the dockable panels of the main docking manager and stores docking layouts as JSON.
 * AppDockPanel holds a panel's identity, its LayoutAnchorable and optional license, feature, size
 * and initial-title settings, along with runtime objects that are kept out of JSON. The converter
 * writes five LayoutAnchorable properties and reads them back, either from one object or from an
 * array. DockingLayoutData wraps a JsonData holding an xml string. The local and system-predefined
 * variants load that string lazily from a file whose path is derived from filename, and the online
 * variant adds an id, a description and groups.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Controls;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CommonClass.Applications;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
	using CurioAPI;
	using IXVELIO;
	using IXVELIO.DataTypeHandle;
	using System.Xml.Serialization;
	using static CommonControls.Code.MainPlayer.Data.Subtitles;
	using static CommonControls.Code.MainPlayer.Data.IrisUser;
	using CommonControls.Controls.MainPlayer.AnnotationProject;
	using CommonControls.Controls.MainPlayer.AssetMetadata;
	using CommonControls.Controls.MainPlayer.NameDropper;
	using CommonControls.Controls.MainPlayer.AudioRouting;
	using CommonControls.Controls.MainPlayer.AudioMeter;
	using CommonControls.Controls.MainPlayer.AudioMixer;
	using CommonControls.Controls.MainPlayer.Dialog.Annotations;
	using CommonControls.Controls.MainPlayer.Spectrascope;
	using CommonControls.Controls.MainPlayer.StatusPanel;
	using CommonControls.Controls.MainPlayer.AudioPhaseMeter;
	using CommonControls.Controls.MainPlayer.ReportViewer;
	using CommonControls.Controls.MainPlayer.DorsaDexFarm;
	using CommonControls.Controls.MainPlayer.DocumentViewer;
	
	public partial class MainDockingManager : INotifyPropertyChanged
	{
		/// <summary>
		/// ContentId strings for the core panels. They are compile-time constants, so they can be
		/// used as switch case labels.
		/// </summary>
		public class CoreDockPanelContentIDs
		{
			public const string
				OCX = "LA_OCX",
				PlayerControls = "LA_PlayerControls",
				OCX_CompareSource = "LA_Comparison_CompareSource",
				OCX_CompareResult = "LA_Comparison_CompareResult";
		}

		public class AppDockPanel
		{
			public enum PanelType
			{
				LiveSubtitleTerminal
			}

			public enum DynamicPanelType
			{
				SubtitleViewer
			}

			public enum PanelID
			{
				AudioRouting,
				AudioMeter,
				LoudnessMonitor,
				AudioMixer,
				InstantMessaging,
				GeneralInstantMessaging,
				Vectorscope,
				Spectrascope,
				Waveform,
				AssetMetadata,
				StatusPanel,
				ReportViewer,
				AudioPhaseMeter,
				AudioWaveforms,
				Playlist,
				ManageWorkspace,
				TachyonWormhole,
				DorsaDexFarm,
				NameDropper,
				DynamicCreatedAndPersist,
				DynamicCreated,
				CaptionsTerminalWindowCC1,
				CaptionsTerminalWindowCC2,
				CaptionsTerminalWindowCC3,
				CaptionsTerminalWindowCC4,
				CaptionsTerminalWindowS1,
				CaptionsTerminalWindowS2,
				CaptionsTerminalWindowS3,
				CaptionsTerminalWindowS4,
				CaptionsTerminalWindowS5,
				CaptionsTerminalWindowS6,
				CaptionsTerminalWindowXDS,
				ProjectWorklist,
				CurioSearcher,
				CurioSpeechToText,
				CurioCaptions,
				CurioTagsAndDescriptions,
				CurioOCR,
				Timeline,
				LoggingViewer,
				DocumentViewer,
				CaptionsTerminalWindowDVB,
				Comparison_CompareSource,
				Comparison_CompareResult,
				TimelineForFileDifference,
				AssetMetadata_CompareSource
			}

			/// <summary>
			/// This is an iterator: every enumeration starts again and yields the five Curio IDs in
			/// this order, and no collection is stored.
			/// </summary>
			public static IEnumerable<PanelID> CurioPanelIDs
			{
				get
				{
					yield return PanelID.CurioSearcher;
					yield return PanelID.CurioSpeechToText;
					yield return PanelID.CurioCaptions;
					yield return PanelID.CurioTagsAndDescriptions;
					yield return PanelID.CurioOCR;
				}
			}

			public PanelID panelID { get; set; }
			public DynamicPanelType? dynamicPanelType { get; set; }
			public PanelType? panelType { get; set; }
			public LayoutAnchorable layoutAnchorable { get; set; }
			/// <summary>
			/// Members marked JsonIgnore hold runtime objects such as controls, callbacks, workers
			/// and styles, and are never written to the serialized panel description.
			/// </summary>
			[JsonIgnore]
			public Uri componentUri { get; set; }
			[JsonIgnore]
			public FrameworkElement control { get; set; }
			[JsonIgnore]
			public BackgroundWorker bw { get; set; }
			[JsonIgnore]
			public Func<AppDockPanel, FrameworkElement> controlPreparedCallback { get; set; }
			[JsonIgnore]
			public Action<object> controlCreatedCallback { get; set; }
			[JsonIgnore]
			public LayoutAnchorable actualLayoutAnchorable { get; set; }
			[JsonIgnore]
			public Border containerBorder { get; set; }
			public LicenseFlag? licenseFlag { get; set; }
			public FeaturesMgr.Feature? featureFlag { get; set; }
			public double? minWidth { get; set; }
			public double? minHeight { get; set; }
			[JsonIgnore]
			public FrameworkElement attachedFrameworkElement { get; set; }
			[JsonIgnore]
			public Style iconStyle { get; set; }

			/// <summary>
			/// Only hide and title are carried, and both are serialized along with the panel.
			/// </summary>
			public class InitialOptions
			{
				public bool hide { get; set; }
				public string title { get; set; }
			}

			public InitialOptions initialOptions { get; set; }
			public string previousTitle { get; set; }
		}

		public class AppDockPanel_LayoutAnchorable_JsonConverter : JsonConverter
		{
			/// <summary>
			/// Accepts LayoutAnchorable and any type derived from it.
			/// </summary>
			public override bool CanConvert( Type objectType )
			{
				return typeof( LayoutAnchorable ).IsAssignableFrom( objectType );
			}

			/// <summary>
			/// Expects the reader on a PropertyName token. It keeps the name, advances to the value
			/// token and then assigns by name; unknown names are ignored. CanClose and CanAutoHide
			/// are unboxed directly, so their values must be JSON booleans.
			/// </summary>
			static void SetProperty( JsonReader reader, LayoutAnchorable la )
			{
				var str = ( string )reader.Value;
				reader.Read();

				switch( str )
				{
					case nameof( LayoutContent.CanClose ):
						la.CanClose = ( bool )reader.Value;
						break;
					case nameof( LayoutAnchorable.CanAutoHide ):
						la.CanAutoHide = ( bool )reader.Value;
						break;
					case nameof( LayoutContent.ContentId ):
						la.ContentId = ( string )reader.Value;
						break;
					case nameof( LayoutContent.FloatingWidth ):
						try
						{
							la.FloatingWidth = Convert.ToDouble( reader.Value );
						}
						catch( Exception )
						{
							la.FloatingWidth = DefaultFloatingWindowSize.Width;
						}
						break;
					// The height is handled the same way as the width, falling back to
					// DefaultFloatingWindowSize.Height.
					case nameof( LayoutContent.FloatingHeight ):
						try
						{
							la.FloatingHeight = Convert.ToDouble( reader.Value );
						}
						catch( Exception )
						{
							la.FloatingHeight = DefaultFloatingWindowSize.Height;
						}
						break;
				}
			}
			/// <summary>
			/// Reads an array of objects and returns a List&lt;LayoutAnchorable&gt;; when the
			/// reader is already on an object, reads only that object and returns one anchorable.
			/// </summary>
			public override object ReadJson( JsonReader reader,
				Type objectType, object existingValue, JsonSerializer serializer )
			{
				var layoutAnchorables = new List<LayoutAnchorable>();
				LayoutAnchorable la = null;

				// In this single-object branch, the loop stops on the EndObject token and leaves
				// the reader there, which is where Json.NET expects a converter to finish.
				if( reader.TokenType == JsonToken.StartObject )
				{
					la = new LayoutAnchorable();
					while( reader.Read() && reader.TokenType != JsonToken.EndObject )
					{
						if( reader.TokenType == JsonToken.PropertyName )
							SetProperty( reader, la );
					}
					return la;
				}

				// In the array branch, each StartObject starts a new anchorable, and property
				// names fill the most recent one. EndObject tokens fall through the switch. For
				// [{"ContentId":"a"},{"ContentId":"b"}] the result is two anchorables, and []
				// gives an empty list.
				while( reader.Read() )
				{
					switch( reader.TokenType )
					{
						case JsonToken.StartObject:
							la = new LayoutAnchorable();
							layoutAnchorables.Add( la );
							break;

						case JsonToken.PropertyName:
							SetProperty( reader, la );
							break;

						case JsonToken.EndArray:
							return layoutAnchorables;
					}
				}

				// If the input ends before an EndArray, whatever was collected so far is returned.
				return layoutAnchorables;
			}

			/// <summary>
			/// Writes CanClose, CanAutoHide, ContentId, FloatingWidth and FloatingHeight in a fixed
			/// order. The names come from nameof, so they match the cases in SetProperty and a
			/// written object reads back with the same five values. Title, content and all other
			/// anchorable state are not written.
			/// </summary>
			public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
			{
				var layoutAnchorable = ( LayoutAnchorable )value;

				writer.WriteStartObject();

				writer.WritePropertyName( nameof( LayoutContent.CanClose ) );
				writer.WriteValue( layoutAnchorable.CanClose );

				writer.WritePropertyName( nameof( LayoutAnchorable.CanAutoHide ) );
				writer.WriteValue( layoutAnchorable.CanAutoHide );
				
				writer.WritePropertyName( nameof( LayoutContent.ContentId ) );
				writer.WriteValue( layoutAnchorable.ContentId );

				writer.WritePropertyName( nameof( LayoutContent.FloatingWidth ) );
				writer.WriteValue( layoutAnchorable.FloatingWidth );

				writer.WritePropertyName( nameof( LayoutContent.FloatingHeight ) );
				writer.WriteValue( layoutAnchorable.FloatingHeight );

				writer.WriteEndObject();
			}
		}

		public class DockingLayoutData : INotifyPropertyChanged
		{
			/// <summary>
			/// This static is shared by every layout class below. With TypeNameHandling.None, no
			/// type metadata is written or honoured.
			/// </summary>
			public static JsonSerializerSettings dockingLayoutDataJsonSerializerSettings = new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.None
			};

			public event PropertyChangedEventHandler PropertyChanged;

			public class JsonData : INotifyPropertyChanged
			{
				public event PropertyChangedEventHandler PropertyChanged;

				private string _xml;

				public string xml
				{
					get => _xml;
					set
					{
						// The comparison is ordinal, so change notices fire only when the text
						// really differs.
						if ( String.Equals( _xml, value, StringComparison.Ordinal ) )
							return;
						_xml = value;
						OnPropertyChanged( nameof( xml ) );
					}
				}

				public virtual void OnPropertyChanged( string propertyName )
				{
					var eh = PropertyChanged;
					if ( eh != null )
						eh( this, new PropertyChangedEventArgs( propertyName ) );
				}
			}

			private JsonData _data;
			public JsonData data
			{
				get => _data;
				set
				{
					if ( Object.Equals( _data, value ) )
						return;
					_data = value;
					OnPropertyChanged( nameof( data ) );
				}
			}

			/// <summary>
			/// Passing no argument serializes the current data. If that is null as well, the result
			/// is null.
			/// </summary>
			public string SerializeData( JsonData d = null )
			{
				if ( d == null )
					d = data;

				return SerializeDataStatic( d );
			}

			public static string SerializeDataStatic( JsonData d )
			{
				if( d == null )
					return null;

				return JsonConvert.SerializeObject( d, Formatting.None, dockingLayoutDataJsonSerializerSettings );
			}

			/// <summary>
			/// Any exception, including one from malformed JSON, is swallowed and the method
			/// returns null.
			/// </summary>
			public static JsonData DeserializeData( string str )
			{
				try { return JsonConvert.DeserializeObject<JsonData>( str, dockingLayoutDataJsonSerializerSettings ); }
				catch { }
				return null;
			}

			public virtual void OnPropertyChanged( string propertyName )
			{
				var eh = PropertyChanged;
				if ( eh != null )
					eh( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		/// <summary>
		/// These members hide the base data and SerializeData; they do not override them. A call
		/// made through a DockingLayoutData-typed reference therefore reaches the base versions,
		/// which never read the file.
		/// </summary>
		public class LocalDockingLayoutData : DockingLayoutData
		{
			private string _filename;
			public string filename
			{
				get => _filename;
				set
				{
					if ( String.Equals( _filename, value, StringComparison.Ordinal ) )
						return;
					_filename = value;
					// path and data are both derived from filename, so their change notices are
					// raised together with the notice for filename.
					OnPropertyChanged( nameof( path ) );
					OnPropertyChanged( nameof( data ) );
					OnPropertyChanged( nameof( filename ) );
				}
			}

			public string path => GetLocalLayoutFilePathByName( filename );

			private JsonData _localData;
			/// <summary>
			/// This private property caches the loaded file contents. Its setter raises the notice
			/// for the public data property.
			/// </summary>
			private JsonData _data
			{
				get => _localData;
				set
				{
					if ( Object.Equals( _localData, value ) )
						return;
					_localData = value;
					OnPropertyChanged( nameof( data ) );
					OnPropertyChanged( nameof( _data ) );
				}
			}
			public JsonData data
			{
				get
				{
					// Loads lazily, and only when nothing is cached, filename is non-empty and the
					// file exists. A read or parse failure leaves the cache null, so the next get
					// tries the file again.
					if ( _data == null && !filename.IsNullOrEmpty() && File.Exists( path ) )
					{
						try
						{
							_data = DeserializeData( File.ReadAllText( path ) );
						}
						catch { }
					}

					return _data;
				}
				set
				{
					// The comparison goes through the getter, so the file may be loaded before the
					// new value is checked against it.
					if ( Object.Equals( data, value ) )
						return;
					_data = value;
					OnPropertyChanged( nameof( data ) );
				}
			}

			/// <summary>
			/// Unlike SerializeDataStatic, this method does not return a null reference when both d
			/// and data are null; Json.NET then produces the JSON text null.
			/// </summary>
			public string SerializeData( JsonData d = null )
			{
				if( d == null )
					d = data;

				return JsonConvert.SerializeObject( d, Formatting.None, dockingLayoutDataJsonSerializerSettings );
			}

			public LocalDockingLayoutData() : base() { }
		}

		/// <summary>
		/// Follows the same lazy-loading pattern as the local variant. The path comes from
		/// GetSystemPreDefinedLayoutFilePathByName, and a separate cache field keeps system data
		/// apart from local data. The inherited filename setter still raises the notice named path,
		/// which listeners resolve against this class's path.
		/// </summary>
		public class SystemPredefinedDockingLayoutData : LocalDockingLayoutData
		{
			public new string path => GetSystemPreDefinedLayoutFilePathByName( filename );

			private JsonData _systemData;
			private new JsonData _data
			{
				get => _systemData;
				set
				{
					if( Object.Equals( _systemData, value ) )
						return;
					_systemData = value;
					OnPropertyChanged( nameof( data ) );
					OnPropertyChanged( nameof( _data ) );
				}
			}
			public new JsonData data
			{
				get
				{
					// Inside this class, path and _data refer to the hiding members declared here,
					// so the system file and the system cache are used.
					if( _data == null && !filename.IsNullOrEmpty() && File.Exists( path ) )
					{
						try
						{
							_data = DeserializeData( File.ReadAllText( path ) );
						}
						catch { }
					}

					return _data;
				}
				set
				{
					if( Object.Equals( data, value ) )
						return;
					_data = value;
					OnPropertyChanged( nameof( data ) );
				}
			}

			public new string SerializeData( JsonData d = null )
			{
				if( d == null )
					d = data;

				return JsonConvert.SerializeObject( d, Formatting.None, dockingLayoutDataJsonSerializerSettings );
			}

			public SystemPredefinedDockingLayoutData() : base() { }
		}

		public class OnlineDockingLayoutData : DockingLayoutData
		{
			/// <summary>
			/// These settings come from a helper named for ignoring errors. They are used only by
			/// Serialize and Deserialize below, and the shared docking-layout settings are not used
			/// there.
			/// </summary>
			public static JsonSerializerSettings jsonSerializerSettings = IXVELIO.Serialization.JsonNet.JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();
			private int _id;

			/// <summary>
			/// id is kept out of the JSON, so a layout read back through Deserialize starts with id
			/// 0 until it is set.
			/// </summary>
			[JsonIgnore]
			public int id
			{
				get => _id;
				set
				{
					if ( _id == value )
						return;
					_id = value;
					OnPropertyChanged( nameof( id ) );
				}
			}

			private string _description;
			public string description
			{
				get => _description;
				set
				{
					if ( String.Equals( _description, value, StringComparison.Ordinal ) )
						return;
					_description = value;
					OnPropertyChanged( nameof( description ) );
				}
			}

			private List<GroupData> _groups;
			[JsonIgnore]
			public List<GroupData> groups
			{
				get => _groups;
				set
				{
					if( Object.Equals( _groups, value ) )
						return;
					_groups = value;
					OnPropertyChanged( nameof( hasGroups ) );
					OnPropertyChanged( nameof( groups ) );
				}
			}
			[JsonIgnore]
			public bool hasGroups => !groups.IsNullOrEmpty();

			/// <summary>
			/// Writes indented JSON that includes description and the inherited data property; id,
			/// groups and hasGroups are excluded by JsonIgnore.
			/// </summary>
			public string Serialize()
			{
				return JsonConvert.SerializeObject( this, Formatting.Indented, jsonSerializerSettings );
			}

			/// <summary>
			/// Any failure returns null instead of throwing.
			/// </summary>
			public static OnlineDockingLayoutData Deserialize( string str )
			{
				try { return JsonConvert.DeserializeObject<OnlineDockingLayoutData>( str, jsonSerializerSettings ); }
				catch { }
				return null;
			}
		}
	}
}
