/*
 * Declares the nested settings groups of AppSettings: login, audio meter, annotations with
 * database connection and license and admin server details, subtitles, package reader locations,
 * timeline and shortcut profile. Each group keeps private fields behind properties whose setters
 * store the new value and call OnPropertyChanged with the property's name only when the value
 * differs, so listeners hear about real changes only. DefaultValue and Range attributes declare
 * defaults and limits, but nothing in these setters applies or enforces them. The Annotations
 * group can store the license-server password as CredentialsEncryptor output and offers a static
 * check for the admin-server URL.
 */
using CommonControls.Code.MainPlayer.WebSocket.Options;
using IXVELIO.Security.Cryptography;
using IrisDB.Encryption;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.ComponentModel.DataAnnotations;
using IXVELIO;
using IXVELIO.Object;
using System.Xml.Serialization;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using System.Linq;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using IXVELIO.DataTypeHandle;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
	public partial class AppSettings : ApplicationSettingsBase
	{
		#region  --- INNER CLASS --- 
		/// <summary>
		/// Login keeps the remember-me flag and the last login name; both setters skip the event
		/// when the value is unchanged.
		/// </summary>
		public class Login : ObjectWithApplyDefaultValue
		{
			bool _rememberMe;
			string _lastLoginName;
			#region RememberMe
			[DefaultValue(false)]
			public bool RememberMe
			{
				get => _rememberMe;
				set
				{
					if (_rememberMe == value) return;
					_rememberMe = value;
					OnPropertyChanged("RememberMe");
				}
			}
			#endregion

			#region LastLoginName
			[DefaultValue("")]
			public string LastLoginName
			{
				get => _lastLoginName;
				set
				{
					// The comparison is ordinal, so "Admin" after "admin" counts as a change and
					// raises the event, while null after null does not.
					if (String.Equals(_lastLoginName, value, StringComparison.Ordinal)) return;
					_lastLoginName = value;
					OnPropertyChanged("LastLoginName");
				}
			}
			#endregion

			#region CloudLogIn

			/// <summary>
			/// CloudLogIn is a getter-only expression that always returns false, so no stored value
			/// can switch it on through this class; the DefaultValue attribute matches what the
			/// getter returns.
			/// </summary>
			[DefaultValue(false)]
			public bool CloudLogIn => false;
			#endregion
		}
		public partial class AudioMeter : ObjectWithApplyDefaultValue
		{
			#region -- noOfVisibleChannels VARIABLE --
			int _noOfVisibleChannels;
			#endregion

			#region -- digitalBarGroupOffset VARIABLE --
			int _digitalBarGroupOffset;
			#endregion

			#region -- DBMode VARIABLE --
			CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.AudioMeterDBValueMode _dbMode;
			#endregion

			#region -- rangeThreshold VARIABLE --
			Threshold _rangeThreshold;
			#endregion

			#region -- orientation VARIABLE --
			// held as object so that the type loads without WPF
			object _orientationValue;
			/// <summary>
			/// The getter returns default(Orientation), which is Horizontal, while nothing has been
			/// stored, and otherwise unboxes _orientationValue; the setter boxes. Anything other
			/// than an Orientation placed in _orientationValue would make the getter throw
			/// InvalidCastException.
			/// </summary>
			Orientation _orientation
			{
				get { return _orientationValue == null ? default(Orientation) : (Orientation)_orientationValue; }
				set { _orientationValue = value; }
			}
			#endregion

			#region -- trackFormat VARIABLE --
			CommonControls.Code.MainPlayer.Data.AXPlayerController.AudioSource _trackFormat;
			#endregion

			#region -- trackStartIndexOffset VARIABLE --
			int _trackStartIndex;
			#endregion

			#region -- analogModeBarGroupOffset VARIABLE --
			int _analogBarGroupOffset;
			#endregion

			#region -- analogModeNoOfBarGroupsInRow VARIABLE --
			int _analogNoOfBarGroupsInRow;
			#endregion

			#region -- noOfVisibleChannels PROPERTY --
			/// <summary>
			/// The 1 to 1024 range and the default of 8 are only attributes; the setter accepts any
			/// int, including 0 or negative values.
			/// </summary>
			[Range(1, 1024, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
			[DefaultValue(8)]
			public int noOfVisibleChannels
			{
				get => _noOfVisibleChannels;
				set
				{
					if (_noOfVisibleChannels == value) return;
					_noOfVisibleChannels = value;
					OnPropertyChanged("noOfVisibleChannels");
				}
			}
			#endregion
		}
		#region  -> Annotations
		/// <summary>
		/// Annotations groups annotation display and import options, connection and auto-login
		/// details, the color-code and preset message lists, and two nested server settings objects
		/// that the constructor creates.
		/// </summary>
		[OptionInIrisAnywhereParentClass]
		public class Annotations : ObjectWithApplyDefaultValue
		{
			#region .. VARIABLES ..
			bool _showPriorityNumbers;
			bool _showAnnotationMarkers;
			bool _allowImportAnnotationsWithIdenticalTiming;

			ImportAnnotationOption_AppendOrReplace _appendOrReplaceAnnotationsAndSegmentData;
			ImportAnnotationOption_AppendOrReplace _appendOrReplaceSegmentDataTypes_;

			string _IPAddress;
			int _portNumber;
			string _userID;
			string _password;
			string _encryptedPassword;
			string _autoLoginCustomerID;
			bool _autoLoginConnectToCloud;
			bool _autLogInTo_ActiveDirectory;
			bool _autoLogin;

			/// <summary>
			/// Neither list is created in the constructor, so both stay null until assigned and
			/// must be checked before iterating.
			/// </summary>
			List<ColorCode> _colorCodes_Descriptions;
			List<PreDefinedAnnotationMessages> _preDefinedAnnotationMessages;

			AnnotationStorage _annotationStorage;
			AssetPackageViewMode _assetPackageViewMode;

			HardwareLicenseFromServer _HardwareLicenseFromServer;
			IrisAdminServer _IrisAdminServerSetting;
			#endregion

			#region -- NESTED CLASS --
			/// <summary>
			/// ColorCode pairs an int held in value with a description; it implements
			/// INotifyPropertyChanged itself instead of deriving from ObjectWithApplyDefaultValue,
			/// and carries no DefaultValue attributes.
			/// </summary>
			public class ColorCode : INotifyPropertyChanged
			{
				#region --- VARIABLES ---
				int _color;
				string _description;
				#endregion

				#region --- PROPERTIES ---
				/// <summary>
				/// The value property reads and writes _color, so the property name differs from
				/// the field's.
				/// </summary>
				public int value
				{
					get => _color;
					set
					{
						if (_color == value) return;
						_color = value;
						OnPropertyChanged("value");
					}
				}

				public string description
				{
					get => _description;
					set
					{
						if (String.Equals(_description, value, StringComparison.Ordinal)) return;
						_description = value;
						OnPropertyChanged("description");
					}
				}
				#endregion

				#region --- EVENTS ---
				/// <summary>
				/// The field target puts NonSerialized on the compiler-generated delegate field
				/// behind the event, so binary serialization skips subscribed handlers.
				/// </summary>
				[field: NonSerialized]
				public event PropertyChangedEventHandler PropertyChanged;

				/// <summary>
				/// The null-conditional invoke makes a change with no subscribers a no-op;
				/// overrides can add work around the event.
				/// </summary>
				public virtual void OnPropertyChanged(string propertyName)
				{
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
				}
				#endregion
			}

			/// <summary>
			/// PreDefinedAnnotationMessages follows the same pattern as ColorCode: value holds a
			/// color code number in _colorCode and message holds the text.
			/// </summary>
			public class PreDefinedAnnotationMessages : INotifyPropertyChanged
			{
				#region --- VARIABLES ---
				int _colorCode;
				string _message;
				#endregion

				#region --- PROPERTIES ---
				public int value
				{
					get => _colorCode;
					set
					{
						if (_colorCode == value) return;
						_colorCode = value;
						OnPropertyChanged("value");
					}
				}

				public string message
				{
					get => _message;
					set
					{
						if (String.Equals(_message, value, StringComparison.Ordinal)) return;
						_message = value;
						OnPropertyChanged("message");
					}
				}
				#endregion

				#region --- EVENTS ---
				[field: NonSerialized]
				public event PropertyChangedEventHandler PropertyChanged;

				public virtual void OnPropertyChanged(string propertyName)
				{
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
				}
				#endregion
			}

			/// <summary>
			/// Password holds whatever is assigned to it; it holds CredentialsEncryptor output only
			/// when written through SetEncryptedPassword.
			/// </summary>
			public class HardwareLicenseFromServer : ObjectWithApplyDefaultValue
			{
				#region --- VARIABLES ---
				string _username;
				string _password;
				#endregion

				#region --- PROPERTIES ---
				[DefaultValue("")]
				public string Username
				{
					get => this._username;
					set
					{
						if (String.Equals(this._username, value, StringComparison.Ordinal)) return;
						this._username = value;
						OnPropertyChanged("Username");
					}
				}

				[DefaultValue("")]
				public string Password
				{
					get => this._password;
					set
					{
						if (String.Equals(this._password, value, StringComparison.Ordinal)) return;
						this._password = value;
						OnPropertyChanged("Password");
					}
				}
				#endregion

				#region --- METHODS ---
				/// <summary>
				/// Encrypts the given text with a new CredentialsEncryptor and assigns the result
				/// to Password, so the change event fires carrying the encrypted value.
				/// </summary>
				public void SetEncryptedPassword(string password)
				{
					string encryptedPassword = new CredentialsEncryptor().Encrypt(password);
					this.Password = encryptedPassword;
				}

				/// <summary>
				/// Decrypts Password with a new CredentialsEncryptor; the result is the original
				/// text only when Password was written by SetEncryptedPassword, not when a plain
				/// value was assigned to it directly.
				/// </summary>
				public string GetDecryptedPassword() => new CredentialsEncryptor().Decrypt(this.Password);
				#endregion
			}

			/// <summary>
			/// IrisAdminServer holds an enable flag and the endpoint base URL; the setter stores
			/// any string, and IsEndpointBaseUrlValid is a separate check.
			/// </summary>
			public class IrisAdminServer : ObjectWithApplyDefaultValue
			{
				#region --- VARIABLES ---
				bool _isEnabled;
				string _endpointBaseUrl;
				#endregion

				#region --- PROPERTIES ---
				[DefaultValue(false)]
				public bool IsEnabled
				{
					get => this._isEnabled;
					set
					{
						if (this._isEnabled == value) return;
						this._isEnabled = value;
						OnPropertyChanged("IsEnabled");
					}
				}

				[DefaultValue("")]
				public string EndpointBaseUrl
				{
					get => this._endpointBaseUrl;
					set
					{
						if (String.Equals(this._endpointBaseUrl, value, StringComparison.Ordinal)) return;
						this._endpointBaseUrl = value;
						OnPropertyChanged("EndpointBaseUrl");
					}
				}
				#endregion

				#region --- METHODS ---
				/// <summary>
				/// Returns a WPF ValidationResult, so it can back a binding validation rule; input
				/// that IsNullOrEmpty(true) reports as empty counts as valid, leaving the URL
				/// unset.
				/// </summary>
				public static ValidationResult IsEndpointBaseUrlValid(object value)
				{
					try
					{
						// A non-string argument makes this cast throw InvalidCastException, which
						// the catch turns into "Invalid URL format".
						string strValue = (string)value;
						if (!strValue.IsNullOrEmpty(true))
						{
							Regex pattern = new Regex(@"^(?:https:\/\/){1,}[\w.-]+(?:\.[\w\.-]+){0,}[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$", RegexOptions.IgnoreCase);
							if (!pattern.IsMatch(strValue))
							{
								return new ValidationResult(false, "Must be a valid URL and starts with https://.");
							}
						}
					}
					catch (Exception)
					{
						return new ValidationResult(false, "Invalid URL format");
					}
					// Reached for empty input and for any string the pattern matches.
					return ValidationResult.ValidResult;
				}
				#endregion
			}

			/// <summary>
			/// Explicit values 0 to 2 keep each member's number fixed even if the members are
			/// reordered.
			/// </summary>
			public enum AnnotationStorage
			{
				[Description("Frame")] Frame = 0,
				[Description("Time")] Time = 1,
				[Description("Timecode")] Timecode = 2
			}

			/// <summary>
			/// Without explicit values, Grid is 0 and List is 1, so swapping the lines would swap
			/// their numbers.
			/// </summary>
			public enum AssetPackageViewMode
			{
				[Description("Grid")]
				Grid,
				[Description("List")]
				List
			}
			#endregion

			#region -- PROPERTIES --
			[OptionInIrisAnywhere]
			[DefaultValue(true)]
			public bool showPriorityNumbers
			{
				get => _showPriorityNumbers;
				set
				{
					if (_showPriorityNumbers == value) return;
					_showPriorityNumbers = value;
					OnPropertyChanged("showPriorityNumbers");
				}
			}

			[OptionInIrisAnywhere]
			[DefaultValue(true)]
			public bool showAnnotationMarkers
			{
				get => _showAnnotationMarkers;
				set
				{
					if (_showAnnotationMarkers == value) return;
					_showAnnotationMarkers = value;
					OnPropertyChanged("showAnnotationMarkers");
				}
			}


			[OptionInIrisAnywhere]
			[DefaultValue(true)]
			public bool allowImportAnnotationsWithIdenticalTiming
			{
				get => _allowImportAnnotationsWithIdenticalTiming;
				set
				{
					if (_allowImportAnnotationsWithIdenticalTiming == value) return;
					_allowImportAnnotationsWithIdenticalTiming = value;
					OnPropertyChanged("allowImportAnnotationsWithIdenticalTiming");
				}
			}


			/// <summary>
			/// The default is Append; the Replace member is labeled "Overwrite" in its Description.
			/// </summary>
			[OptionInIrisAnywhere]
			[DefaultValue(ImportAnnotationOption_AppendOrReplace.Append)]
			public ImportAnnotationOption_AppendOrReplace appendOrReplaceAnnotationsAndSegmentData
			{
				get => _appendOrReplaceAnnotationsAndSegmentData;
				set
				{
					if (_appendOrReplaceAnnotationsAndSegmentData == value) return;
					_appendOrReplaceAnnotationsAndSegmentData = value;
					OnPropertyChanged("appendOrReplaceAnnotationsAndSegmentData");
				}
			}

			[OptionInIrisAnywhere]
			[DefaultValue(ImportAnnotationOption_AppendOrReplace.Append)]
			public ImportAnnotationOption_AppendOrReplace appendOrReplaceSegmentDataTypes
			{
				get => _appendOrReplaceSegmentDataTypes_;
				set
				{
					if (_appendOrReplaceSegmentDataTypes_ == value) return;
					_appendOrReplaceSegmentDataTypes_ = value;
					OnPropertyChanged("appendOrReplaceSegmentDataTypes");
				}
			}

			/// <summary>
			/// This and each later connection and auto-login property up to
			/// AutoLoginActiveDirectory carries SettingExcludedInEnvironmentProfile; the host, port
			/// and user defaults are "localhost", 5432 and "postgres".
			/// </summary>
			[SettingExcludedInEnvironmentProfile]
			[DefaultValue("localhost")]
			public string IPAddress
			{
				get => _IPAddress;
				set
				{
					if (String.Equals(_IPAddress, value, StringComparison.Ordinal)) return;
					_IPAddress = value;
					OnPropertyChanged("IPAddress");
				}
			}

			/// <summary>
			/// As with noOfVisibleChannels, the 1 to 65535 range is only an attribute; the setter
			/// stores any int.
			/// </summary>
			[SettingExcludedInEnvironmentProfile]
			[Range(1, 65535, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
			[DefaultValue(5432)]
			public int portNumber
			{
				get => _portNumber;
				set
				{
					if (_portNumber == value) return;
					_portNumber = value;
					OnPropertyChanged("portNumber");
				}
			}

			[SettingExcludedInEnvironmentProfile]
			[DefaultValue("postgres")]
			public string userID
			{
				get => _userID;
				set
				{
					if (String.Equals(_userID, value, StringComparison.Ordinal)) return;
					_userID = value;
					OnPropertyChanged("userID");
				}
			}

			/// <summary>
			/// password and encryptedPassword are independent fields; neither setter reads or
			/// updates the other.
			/// </summary>
			[SettingExcludedInEnvironmentProfile]
			[DefaultValue("")]
			public string password
			{
				get => _password;
				set
				{
					if (String.Equals(_password, value, StringComparison.Ordinal)) return;
					_password = value;
					OnPropertyChanged("password");
				}
			}

			[SettingExcludedInEnvironmentProfile]
			[DefaultValue("")]
			public string encryptedPassword
			{
				get => _encryptedPassword;
				set
				{
					if (String.Equals(_encryptedPassword, value, StringComparison.Ordinal)) return;
					_encryptedPassword = value;
					OnPropertyChanged("encryptedPassword");
				}
			}

			[SettingExcludedInEnvironmentProfile]
			[DefaultValue("")]
			public string AutoLoginCustomerID
			{
				get => _autoLoginCustomerID;
				set
				{
					if (String.Equals(_autoLoginCustomerID, value, StringComparison.Ordinal)) return;
					_autoLoginCustomerID = value;
					OnPropertyChanged("AutoLoginCustomerID");
				}
			}


			[SettingExcludedInEnvironmentProfile]
			[DefaultValue(false)]
			public bool AutoLoginConnectToCloud
			{
				get => _autoLoginConnectToCloud;
				set
				{
					if (_autoLoginConnectToCloud == value) return;
					_autoLoginConnectToCloud = value;
					OnPropertyChanged("AutoLoginConnectToCloud");
				}
			}

			[SettingExcludedInEnvironmentProfile]
			[DefaultValue(false)]
			public bool AutoLogin
			{
				get => _autoLogin;
				set
				{
					if (_autoLogin == value) return;
					_autoLogin = value;
					OnPropertyChanged("AutoLogin");
				}
			}

			/// <summary>
			/// The backing field is _autLogInTo_ActiveDirectory, but the event carries the property
			/// name AutoLoginActiveDirectory.
			/// </summary>
			[SettingExcludedInEnvironmentProfile]
			[DefaultValue(false)]
			public bool AutoLoginActiveDirectory
			{
				get => _autLogInTo_ActiveDirectory;
				set
				{
					if (_autLogInTo_ActiveDirectory == value) return;
					_autLogInTo_ActiveDirectory = value;
					OnPropertyChanged("AutoLoginActiveDirectory");
				}
			}


			/// <summary>
			/// Equals on List&lt;T&gt; is reference equality, so adding or editing items in the
			/// current list raises no event; only assigning a different list instance does.
			/// </summary>
			public List<ColorCode> colorCodesDescriptions
			{
				get => _colorCodes_Descriptions;
				set
				{
					if (Equals(_colorCodes_Descriptions, value)) return;
					_colorCodes_Descriptions = value;
					OnPropertyChanged("colorCodesDescriptions");
				}
			}

			public List<PreDefinedAnnotationMessages> preDefinedAnnotationMessages
			{
				get => _preDefinedAnnotationMessages;
				set
				{
					if (Equals(_preDefinedAnnotationMessages, value)) return;
					_preDefinedAnnotationMessages = value;
					OnPropertyChanged("preDefinedAnnotationMessages");
				}
			}

			/// <summary>
			/// The default is Frame, whose explicit value is 0.
			/// </summary>
			[DefaultValue(AnnotationStorage.Frame)]
			public AnnotationStorage annotationStorage
			{
				get => _annotationStorage;
				set
				{
					if (_annotationStorage == value) return;
					_annotationStorage = value;
					OnPropertyChanged("annotationStorage");
				}
			}

			[DefaultValue(AssetPackageViewMode.List)]
			public AssetPackageViewMode assetPackageViewMode
			{
				get => _assetPackageViewMode;
				set
				{
					if (_assetPackageViewMode == value) return;
					_assetPackageViewMode = value;
					OnPropertyChanged("assetPackageViewMode");
				}
			}

			/// <summary>
			/// Replacing the whole object raises this event; a change to its Username or Password
			/// raises only the nested object's own event.
			/// </summary>
			[SettingExcludedInEnvironmentProfile]
			public HardwareLicenseFromServer hardwareLicenseFromServer
			{
				get => _HardwareLicenseFromServer;
				set
				{
					if (Equals(_HardwareLicenseFromServer, value)) return;
					_HardwareLicenseFromServer = value;
					OnPropertyChanged("hardwareLicenseFromServer");
				}
			}

			[SettingExcludedInEnvironmentProfile]
			public IrisAdminServer irisAdminServerSetting
			{
				get => _IrisAdminServerSetting;
				set
				{
					if (Equals(_IrisAdminServerSetting, value)) return;
					_IrisAdminServerSetting = value;
					OnPropertyChanged("irisAdminServerSetting");
				}
			}
			#endregion

			#region -- CONSTRUCTOR --
			/// <summary>
			/// Both nested objects are created here, so they start non-null; they are assigned
			/// through the setters, so change events fire before outside code can subscribe.
			/// </summary>
			public Annotations()
			{
				this.hardwareLicenseFromServer = new HardwareLicenseFromServer();
				this.irisAdminServerSetting = new IrisAdminServer();
			}
			#endregion

			#region -- ENUM --
			/// <summary>
			/// Replace keeps the value 1 but is labeled "Overwrite" in its Description, so
			/// displayed text and member name differ.
			/// </summary>
			public enum ImportAnnotationOption_AppendOrReplace
			{
				[Description("Append")] Append = 0,
				[Description("Overwrite")] Replace = 1
			}
			#endregion
		}
		#endregion

		#region -> Subtitle
		public partial class Subtitle : ObjectWithApplyDefaultValue
		{
			#region  --> ENUM
			/// <summary>
			/// FontSizeData carries 75, 100 and 125 for Small, Medium and Large; the members are
			/// numbered 0 to 2 by order, and the order of the attributes on a member does not
			/// matter.
			/// </summary>
			public enum FontSizeMultiplier
			{
				[FontSizeData(75)]
				[System.ComponentModel.Description("Small")]
				Small,
				[Description("Medium")]
				[FontSizeData(100)]
				Medium,
				[Description("Large")]
				[FontSizeData(125)]
				Large
			}

			public enum ShowSubtitlesAs
			{
				[Description("Time")]
				Time,
				[Description("TCR")]
				TCR,
				[Description("CTC")]
				CTC
			}

			/// <summary>
			/// The Descriptions give display labels; 29.97 appears twice, told apart as drop-frame
			/// and non-drop-frame.
			/// </summary>
			public enum SONFrameRate
			{
				[Description("23.98")]
				FPS2398,
				[Description("24")]
				FPS24,
				[Description("25")]
				FPS25,
				[Description("29.97 (Drop Frame)")]
				FPS2997DF,
				[Description("29.97 (Non-Drop Frame)")]
				FPS2997NDF
			}

			public enum StartOffsetType
			{
				Time,
				Timecode
			}

			/// <summary>
			/// Only some members carry a Description and the rest have just their names; values
			/// follow declaration order from 0, so inserting a member shifts every later value.
			/// </summary>
			public enum PACSubtitleCodePage
			{
				Latin,
				Greek,
				[Description("Latin Czech")]
				LatinCzech,
				Arabic,
				Hebrew,
				Thai,
				Cyrillic,
				[Description("Chinese Traditional (Big5)")]
				ChineseTraditional,
				[Description("Chinese Simplified (gb2312)")]
				ChineseSimplified,
				[Description("Korean")]
				Korean,
				[Description("Japanese")]
				Japanese,
				[Description("Specify on demand")]
				OnDemand
			}
			#endregion

			#region  --> STLEditor  Settings
			public partial class STLEditor : ObjectWithApplyDefaultValue
			{
				#region  --> PROPERTIES
				/// <summary>
				/// AdjustTCToMatchVideo is backed by _windowsSTLEditorUseSTLStartAtBeforeRender,
				/// but the event is raised under the property name.
				/// </summary>
				[DefaultValue(false)]
				public bool AdjustTCToMatchVideo
				{
					get { return _windowsSTLEditorUseSTLStartAtBeforeRender; }
					set
					{
						if (_windowsSTLEditorUseSTLStartAtBeforeRender == value) return;
						_windowsSTLEditorUseSTLStartAtBeforeRender = value;
						OnPropertyChanged("AdjustTCToMatchVideo");
					}
				}
				#endregion
			}
			#endregion
		}
		#endregion

		#region  -> PackagesReader
		/// <summary>
		/// PackagesReader holds a collection of location strings.
		/// </summary>
		public class PackagesReader : ObjectWithApplyDefaultValue
		{
			#region --- VARIABLES ---
			ObservableCollection<string> _locations;
			#endregion

			#region --- PROPERTIES ---
			public ObservableCollection<string> locations
			{
				get => _locations;
				set
				{
					// object.Equals is reference equality for ObservableCollection, so this event
					// fires only when a different instance is assigned; edits inside the
					// collection raise its own CollectionChanged instead.
					if (object.Equals(_locations, value)) return;
					_locations = value;
					OnPropertyChanged("locations");
				}
			}
			#endregion

			#region --- CONSTRUCTOR ---
			public PackagesReader()
			{
				// Starting with an empty collection lets callers add locations without a null
				// check.
				this.locations = new ObservableCollection<string>();
			}
			#endregion
		}
		#endregion

		#region -> TimelineSettings

		/// <summary>
		/// TimelineSettings holds two flags, both off by default and both tagged
		/// OptionInIrisAnywhere.
		/// </summary>
		[OptionInIrisAnywhereParentClass]
		public class TimelineSettings : ObjectWithApplyDefaultValue
		{
			#region --- VARIABLES ---
			bool _assetsErrorsLogToTimeline_Waveforms;
			bool _assetsErrorsLogToTimeline_Vectorscope;
			#endregion

			#region --- PROPERTIES ---
			[OptionInIrisAnywhere]
			[DefaultValue(false)]
			public bool assetsErrorsLogToTimeline_Waveforms
			{
				get => _assetsErrorsLogToTimeline_Waveforms;
				set
				{
					if (_assetsErrorsLogToTimeline_Waveforms == value) return;
					_assetsErrorsLogToTimeline_Waveforms = value;
					OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
				}
			}

			[OptionInIrisAnywhere]
			[DefaultValue(false)]
			public bool assetsErrorsLogToTimeline_Vectorscope
			{
				get => _assetsErrorsLogToTimeline_Vectorscope;
				set
				{
					if (_assetsErrorsLogToTimeline_Vectorscope == value) return;
					_assetsErrorsLogToTimeline_Vectorscope = value;
					OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
				}
			}
			#endregion
		}

		#endregion

		#region -> ShortcutKeysMapping
		/// <summary>
		/// ShortcutKeysMapping holds a shortcut profile name.
		/// </summary>
		public class ShortcutKeysMapping : ObjectWithApplyDefaultValue
		{
			#region ## VARIABLES ##
			string _profileName;
			#endregion

			#region  ## PROPERTIES ##
			[DefaultValue("default")]
			public string profileName
			{
				get => this._profileName;
				set
				{
					// The comparison is ordinal, so "Default" counts as different from the default
					// "default".
					if (String.Equals(this._profileName, value, StringComparison.Ordinal)) return;
					this._profileName = value;
					OnPropertyChanged("profileName");
				}
			}
			#endregion
		}
		#endregion
		#endregion
	}
}
