/*
 * Keeps the licensed-feature bitmask of an ActiveX video player, and of up to two compare players,
 * in line with licence files, the product configuration and a server user's licence.
 * ReloadHardwareLicense points the player at the licence folder, reads back its options and caches
 * them as the hardware value. It then layers the product's flags on top through
 * SetLicensedOptions, which builds the 64-bit mask, writes it to every player and publishes it
 * through licensedOptions. File import and online activation each put a .lic file in the licence
 * folder and then reload. Server logins swap in the user's flags, and UseHardwareLicense restores
 * the cached mask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Linq;
using AxIrisVideoPlayerLib;

using System.Collections.Specialized;
using System.Text;
using Microsoft.Win32;

using CommonControls.Code.MainPlayer.Data;
using CommonClass.Applications;
using IXVELIO.Object;
using IXVELIO.Util;
using IXVELIO.DataTypeHandle;
using IXVELIO.Network;
using IXVELIO.IO;
using IXVELIO.ProgramPattern;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Applications
{
    public class LicenseMgr : ObjectWithNotifyChanges
    {
        static public LicenseMgr instance;
        /// <summary>
        /// Only the first call creates the manager, and its player is used from then on; the
        /// argument of any later call is ignored. The first call needs a non-null player, because
        /// the constructor writes to it at once.
        /// </summary>
        static public LicenseMgr Instance( AxVideoPlayer inAXPlayer = null )
        {
            if ( instance == null )
            {
                instance = new LicenseMgr( inAXPlayer );
            }
            return instance;
        }

        /// <summary>
        /// DoImportLicense raises this through OnLicenseImported after a copied file has yielded a
        /// valid licence.
        /// </summary>
        public event EventHandler<EventArgs> LicenseImported;

        #region Properties

        #region Public Interface

        public AxVideoPlayer                        _AXPlayer;
        /// <summary>
        /// Optional compare players; each write of licence settings to the main player is mirrored
        /// to whichever of these is set.
        /// </summary>
        public AxVideoPlayer                        _AXPlayerCompareSource, _AXPlayerCompareResult;

        private UInt64                              _licensedOptions;
        public UInt64                               licensedOptions
        {
            get { return _licensedOptions; }
            // The equality guard stops repeat notifications. HasValidLicense and addOnLicense are
            // announced too, because both are derived from this mask.
            set
            {
				if(_licensedOptions == value)
					return;

				_licensedOptions = value;

				OnPropertyChanged( "HasValidLicense" );
                OnPropertyChanged("addOnLicense");
				OnPropertyChanged( "licensedOptions" );
			}
		}

		#endregion // Public Interface

		#region Private Interface

        /// <summary>
        /// Null until the first reload. After a reload it holds the final mask, with the product
        /// flags already applied, and UseHardwareLicense restores the player to it.
        /// </summary>
        private UInt64?										_cacheHardwareLicensedOptions = null;
        public UInt64?										cacheHardwareLicensedOptions
        {
			get
			{
				return _cacheHardwareLicensedOptions;
			}
			set
			{
				if ( _cacheHardwareLicensedOptions == value )
					return;

				// addOnLicense reads this cache, so bindings to it are refreshed along with the
				// cache's own name.
				_cacheHardwareLicensedOptions = value;
                OnPropertyChanged("addOnLicense");
                OnPropertyChanged("cacheHardwareLicensedOptions");
			}
        }

        public bool											HasValidLicense
        {
            get
            {
                return HasFlag(LicenseFlag.BasicFunction);
            }
        }

        /// <summary>
        /// True once a time-limited licence has passed its expiry date, as the player reports it
        /// ("ddd MMM dd HH:mm:ss yyyy"). A valid licence that is not permanent and reports no
        /// readable expiry date counts as out of time.
        /// </summary>
        public bool											TimeOut
        {
            get
            {
                // Any nonzero LicenseIsPermanent counts as permanent, so such a licence never
                // times out; without a player or a basic licence there is nothing to time out.
                if (_AXPlayer == null || !HasValidLicense || _AXPlayer.LicenseIsPermanent != 0)
                {
                    return false;
                }
                DateTime dtExpiry;
                if (!DateTime.TryParseExact(_AXPlayer.LicenseExpiryDate, "ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtExpiry))
                {
                    return true;
                }
                return DateTime.Now > dtExpiry;
            }
        }

        private string										_hostID;
        public string										hostID
        {
            get
            {
				return _hostID;
			}
			set
			{
				if ( _hostID == value )
					return;

				_hostID = value;

				OnPropertyChanged( "hostID" );
			}
		}

		#endregion // Private Interface
      
        /// <summary>
        /// Builds a fresh map on every read, one entry per flag in
        /// LicenseFlagHelper.LicenseFlagsWithFeatureInfo. The check is made against the cached
        /// hardware mask, and while that cache is still null HasFlag falls back to the current
        /// licensedOptions.
        /// </summary>
        public Dictionary<LicenseFlag, bool> addOnLicense
        {
            get
            {
                Dictionary<LicenseFlag, bool> retval = new Dictionary<LicenseFlag, bool>();

                var licFlags = LicenseFlagHelper.LicenseFlagsWithFeatureInfo.Select(l=>l.License);
                foreach (var licFlag in licFlags)
                {
                    retval[licFlag] = HasFlag(licFlag, cacheHardwareLicensedOptions);
                }
                return retval;
            }
        }

        public void OnLicenseImported()
        {
            // Raised with null event arguments, so handlers must not read them.
            this.LicenseImported?.Invoke(this, null);
        }
        #endregion // Properties


        public LicenseMgr( AxVideoPlayer inAXPlayer)
        {
            _AXPlayer = inAXPlayer;
            Version appVersion = ApplicationSettings.Config.LicenseConfig.AppVersion;

			// Stays empty when no product info is configured; MWAnalytics and GoldReview both
			// report themselves to the player as MediaWorkbench.
			string appType = "";
			if( ApplicationSettings.Config.ProductInfo != null)
			{
				appType = ApplicationSettings.Config.ProductInfo.LicAppTypeInString;
				if ( ApplicationSettings.Config.ProductInfo.LicAppType == CommonClass.Applications.Products.ProductInfo.LicenseAppType.MWAnalytics )
				{
					appType = CommonClass.Applications.Products.ProductInfo.LicenseAppType.MediaWorkbench.ToString();
				}
				else if ( ApplicationSettings.Config.ProductInfo.LicAppType == CommonClass.Applications.Products.ProductInfo.LicenseAppType.GoldReview )
				{
					appType = CommonClass.Applications.Products.ProductInfo.LicenseAppType.MediaWorkbench.ToString();
				}
			}

			_AXPlayer.AppType = appType;
			_AXPlayer.AppMajorVersion = appVersion.Major;
			_AXPlayer.AppMinorVersion = appVersion.Minor;
			_AXPlayer.ContactEmail = CommonControls.Code.MainPlayer.ApplicationSettings.Config.SalesContactEmail;
            // These copies only matter when the compare fields are already set;
            // SetAXPlayerInstance copies the same values to a compare player when it is attached.
            if( _AXPlayerCompareSource != null )
            {
                _AXPlayerCompareSource.AppType = _AXPlayer.AppType;
                _AXPlayerCompareSource.AppMajorVersion = _AXPlayer.AppMajorVersion;
                _AXPlayerCompareSource.AppMinorVersion = _AXPlayer.AppMinorVersion;
                _AXPlayerCompareSource.ContactEmail = _AXPlayer.ContactEmail;
            }
            if( _AXPlayerCompareResult != null )
            {
                _AXPlayerCompareResult.AppType = _AXPlayer.AppType;
                _AXPlayerCompareResult.AppMajorVersion = _AXPlayer.AppMajorVersion;
                _AXPlayerCompareResult.AppMinorVersion = _AXPlayer.AppMinorVersion;
                _AXPlayerCompareResult.ContactEmail = _AXPlayer.ContactEmail;
            }

            // App type and version must be on the player before this reload, so that the player
            // reads the licence folder with them in place; the host ID is read only after that.
            ReloadHardwareLicense();

            hostID = _AXPlayer.HostID;
        }


        void SetLicensedOptionsByThisProduct( bool hasValidLicense = true ,IEnumerable<LicenseFlag> addedLicenseFlags =null )
        {
			if ( ApplicationSettings.Config.ProductInfo == null )
				return;
            
            // Captured before any change, so the add-ons reflect the cached hardware mask rather
            // than the mask being built.
            var addons = addOnLicense;

            IEnumerable<LicenseFlag> flags;
            // With a valid licence, the product's flags are joined by every add-on the hardware
            // mask enables. Without one, BasicFunction is removed from the product flags, so
            // HasValidLicense stays false afterwards.
            if (hasValidLicense)
            {
                var enabledFlags = addons.Where(k => k.Value == true).Select(k => k.Key);

                flags = ApplicationSettings.Config.ProductInfo.LicenseFlags.Concat(enabledFlags);
            }
            else
            {
                flags = ApplicationSettings.Config.ProductInfo.LicenseFlags.Where( f=>f != LicenseFlag.BasicFunction );
            }

			// Flags supplied by a server user are added only for app types other than Development,
			// MWAnalytics and GoldReview; for those three the product and hardware flags alone
			// decide.
			if (ApplicationSettings.Config.ProductInfo.LicAppType != CommonClass.Applications.Products.ProductInfo.LicenseAppType.Development
                && ApplicationSettings.Config.ProductInfo.LicAppType != CommonClass.Applications.Products.ProductInfo.LicenseAppType.MWAnalytics
                && ApplicationSettings.Config.ProductInfo.LicAppType != CommonClass.Applications.Products.ProductInfo.LicenseAppType.GoldReview
                && addedLicenseFlags != null )
			{
				flags = flags.Concat( addedLicenseFlags );
			}

			SetLicensedOptions( flags );
        }

		void SetLicensedOptions( IEnumerable<LicenseFlag> licenseFlags )
		{
            // A SafeGuard bit found in the cached hardware mask is kept whatever flag list is
            // passed in.
            if (cacheHardwareLicensedOptions != null
                     && HasFlag(LicenseFlag.SafeGuard, cacheHardwareLicensedOptions)
                     )
            { 
                licenseFlags = licenseFlags.Concat( LicenseFlag.SafeGuard.ToEnumerable() );
            }
            // Starts from zero, so the result holds only the listed flags; for example, a flag
            // numbered 3 adds the value 2^3 = 8.
            Int64 newLicOptions = 0; 
            if ( !licenseFlags.IsNullOrEmpty() )
            {
                licenseFlags.ForEach(l =>
                {
                    newLicOptions = Bitwise.setBitEnable(GetFlagValue( l ), newLicOptions );

                });
            }
            // The value is read back from the player rather than from newLicOptions, so
            // licensedOptions shows what the player holds.
            _AXPlayer.LicensedOptions = (ulong)newLicOptions;
			if ( _AXPlayerCompareSource != null )
			{
				_AXPlayerCompareSource.LicensedOptions = _AXPlayer.LicensedOptions;
			}
			if ( _AXPlayerCompareResult != null )
			{
				_AXPlayerCompareResult.LicensedOptions = _AXPlayer.LicensedOptions;
			}

            licensedOptions = _AXPlayer.LicensedOptions;

        }

        /// <summary>
        /// The result is a double (2^flag). It is exact for any flag number below 64, and HasFlag
        /// and Bitwise rely on that same scale. A flag of 64 or more has no bit in the player's
        /// 64-bit options and gives 0, so it is never set and never found.
        /// </summary>
        double GetFlagValue( LicenseFlag flag )
        {
			return (int)flag < 64 ? Math.Pow( 2, (int)flag ) : 0;
        }

		/// <summary>
		/// Restores the cached mask without a fresh read, unless no read has happened yet, in which
		/// case it does a full reload.
		/// </summary>
		public void UseHardwareLicense()
		{
			ReloadHardwareLicense( false );
		}

        public void ReloadHardwareLicense( bool forceReload = true )
        {
            // A forced reload, or a first reload, rebuilds everything from the licence folder;
            // otherwise the else branch only restores the cache.
            if (forceReload || (cacheHardwareLicensedOptions == null) )
            {
			    // Clears the mask before the folder is assigned, so bits left over from a server
			    // user or an earlier reload don't survive the reload.
			    _AXPlayer.LicensedOptions = 0; 
			    if ( _AXPlayerCompareSource != null )
			    {
				    _AXPlayerCompareSource.LicensedOptions = _AXPlayer.LicensedOptions;
			    }
			    if ( _AXPlayerCompareResult != null )
			    {
				    _AXPlayerCompareResult.LicensedOptions = _AXPlayer.LicensedOptions;
			    }

			    string licenseDir = ApplicationSettings.Config.Paths.LicenseFileDirectory;
                DirectoryHelper.CreateDirectoryIfNotExist(licenseDir);

                _AXPlayer.LicenseFolder = licenseDir;
			    if ( _AXPlayerCompareSource != null )
			    {
				    _AXPlayerCompareSource.LicenseFolder = _AXPlayer.LicenseFolder;
			    }
			    if ( _AXPlayerCompareResult != null )
			    {
				    _AXPlayerCompareResult.LicenseFolder = _AXPlayer.LicenseFolder;
			    }

                // Cached before SetLicensedOptionsByThisProduct runs, because addOnLicense inside
                // it reads the cache to pick the enabled add-ons.
                licensedOptions = _AXPlayer.LicensedOptions;
                cacheHardwareLicensedOptions = licensedOptions;

                if(!this.HasValidLicense)
                {
                    SetLicensedOptionsByThisProduct(false);
                    // The cache is overwritten with the combined mask, so a later
                    // UseHardwareLicense restores product plus hardware flags, not the raw player
                    // value.
                    cacheHardwareLicensedOptions = licensedOptions;
                }
                else
                {
                    SetLicensedOptionsByThisProduct(true);
                    cacheHardwareLicensedOptions = licensedOptions;
                }
            }
			else
			{
				//restore licensedOptions to hardware license options
				_AXPlayer.LicensedOptions = (ulong)cacheHardwareLicensedOptions;
				if ( _AXPlayerCompareSource != null )
				{
					_AXPlayerCompareSource.LicensedOptions = _AXPlayer.LicensedOptions;
				}
				if ( _AXPlayerCompareResult != null )
				{
					_AXPlayerCompareResult.LicensedOptions = _AXPlayer.LicensedOptions;
				}

				licensedOptions = _AXPlayer.LicensedOptions;

			}
		}

		public void SetLicensedOptionsForIrisServer()
		{
			AnnotationProject.AnnotationProjectManager apManager = Singleton<AnnotationProject.AnnotationProjectManager>.Instance;
			IrisUser loggedInUser = apManager.loggedInUser;
            IrisUser autoLoginedInUser = apManager.autoLoggedInUser;

            // With nobody logged in, the cached hardware mask is restored.
            if (loggedInUser == null && autoLoginedInUser == null)
			{
				this.UseHardwareLicense();
				return;
			}

            if (loggedInUser != null)
            {
                // Removing first means repeated calls leave a single subscription. The weak
                // manager keeps the user's event from holding this manager alive.
                WeakEventManager<IrisUser, PropertyChangedEventArgs>.RemoveHandler(loggedInUser, "PropertyChanged", loggedInUser_PropertyChanged);//remove previous handler if it exist
                WeakEventManager<IrisUser, PropertyChangedEventArgs>.AddHandler(loggedInUser, "PropertyChanged", loggedInUser_PropertyChanged);
                SetLicensedOptions(loggedInUser);
            }
            else if (autoLoginedInUser != null)
            {
                // An auto-logged-in user is used only when there is no explicit login, and no
                // change handler is attached for it.
                SetLicensedOptions(autoLoginedInUser);
            }
        }

        private void SetLicensedOptions(IrisUser loggedInUser)
        {
            // Only an explicit true from the server enables the user's flags; any other value
            // falls back to the hardware mask.
            if (loggedInUser != null && loggedInUser.HasServerValidLicense == true)
            {
                SetLicensedOptionsByThisProduct(true, loggedInUser.LicenseFlags);
            }
            else
            {
                this.UseHardwareLicense();
            }
        }

        void loggedInUser_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var loggedInUser = sender as IrisUser;
            if( loggedInUser == null )
            {
                return;
            }
            // Only a change to the server licence state recomputes the mask; other property
            // changes are ignored.
            if ( e.PropertyName == "HasServerValidLicense" )
			{
				this.SetLicensedOptions(loggedInUser);
			}
		}



		/// <summary>
		/// This turns on every defined LicenseFlag below 64 (those above, SafeGuard among them,
		/// have no bit). None of this depends on licence files.
		/// </summary>
		public void SetLicensedOptionsForAXUtilties()
		{
			var licenseFlags = Enum.GetValues( typeof( LicenseFlag ) )
				.Cast<LicenseFlag>();
			SetLicensedOptions( licenseFlags );
		}

        public bool HasFlag( LicenseFlag flag, UInt64? licOptions = null )
        {
            if(licOptions == null)
            {
                licOptions = licensedOptions;
            }
           double licFlag = GetFlagValue( flag );
            return Bitwise.isBitEnable( (UInt64)licOptions, licFlag );
        }

        /// <summary>
        /// A part is set only when the current licensed options hold the licence flag of the same
        /// name. A part with no such flag is never set.
        /// </summary>
        public bool IsSet( AppParts part )
        {
            LicenseFlag flag;
            return Enum.TryParse( part.ToString(), out flag ) && HasFlag( flag );
        }


        public void PromptImportLicenseDialogIfNoLicense()
        {
        }



		public DialogStatus ImportLicenseByOpenFileDialog()
		{
			var retVal = DoImportLicense();
			// Messages are shown only in GUI mode; a SKIP (cancelled dialog) shows nothing.
			if ( retVal == DialogStatus.SUCCESS )
			{
				if ( AXPlayerController.Instance().isGUIMode() )
				{
					MessageBox.Show( CommonControls.resources.Strings.LicenseFileSuccess, CommonControls.resources.Strings.ImportLicense, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information );
				}
			}
			else if ( retVal == DialogStatus.FAIL )
			{
				if ( AXPlayerController.Instance().isGUIMode() )
				{
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        // Answering Yes opens the dialog again through a nested call, which shows
                        // its own messages.
                        if (MessageBox.Show(CommonControls.resources.Strings.LicenseFileFailAndAskForTryOtherFile,
                        CommonControls.resources.Strings.ImportLicense, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error) == MessageBoxResult.Yes)
                        {
                            ImportLicenseByOpenFileDialog();
                        }
                    }                   
                }
            }
			return retVal;
		}

		public DialogStatus DoImportLicense()
		{
			// Show open file dialog box
			OpenFileDialog dlg = new OpenFileDialog();
			// Set filter for file extension
			dlg.Multiselect = false;
			dlg.SetFilters( new List<FileDialogExtensions.FD_Filter>()
			{
				new FileDialogExtensions.FD_Filter() { description = CommonControls.resources.Strings.LicenseFiles, exts = new List<string>() { ".lic" } },
			} );

			// Display OpenFileDialog by calling ShowDialog method
			bool? result = dlg.ShowDialogWithoutException();

			if ( result == true )
			{
				string selectedFilePath = dlg.FileName;

				string textFileNameWithoutExtension = Path.GetFileNameWithoutExtension( selectedFilePath );
				string textFileExtension = Path.GetExtension( selectedFilePath );

				string licenseDir = ApplicationSettings.Config.Paths.LicenseFileDirectory;
				string destTextFilename = textFileNameWithoutExtension + textFileExtension;

				// Never overwrites an existing file: if "a.lic" exists it tries "a_0.lic", then
				// "a_1.lic", and so on until a free name is found.
				for ( int i = 0; File.Exists( licenseDir + "/" + destTextFilename ); i++ )
				{
					destTextFilename = textFileNameWithoutExtension + "_" + i + textFileExtension;
				}

				string destFilePath = licenseDir + "/" + destTextFilename;

				try
				{
					File.Copy( selectedFilePath, destFilePath );
					// The controller is marked busy only around the reload, which rereads the
					// whole licence folder.
					AXPlayerController ctrl = AXPlayerController.Instance(null);
					if ( ctrl != null )
						ctrl.isBusy = true;
					ReloadHardwareLicense();
					if ( ctrl != null )
						ctrl.isBusy = false;

					// Success means the folder now gives a basic licence; a copied file that adds
					// no basic licence yields FAIL, but the file stays in the folder.
					if ( this.HasValidLicense )
					{
						OnLicenseImported();
						return DialogStatus.SUCCESS;
					}
                    else
                    {
                        return DialogStatus.FAIL;
                    }
				}
				catch ( Exception e)
				{
                    if (AXPlayerController.Instance().isGUIMode())
                        MessageBox.Show(e.Message);
					return DialogStatus.FAIL;
				}

			}
			else
			{
				// The dialog was cancelled or closed without a file.
				return DialogStatus.SKIP;
            }
        }

        public OnlineActivation.Result DoOnlineActivation( string email, string activationKey )
        {
            // The player's host ID goes to the server with the e-mail and key; the returned
            // licence is written and loaded only when the server reports success.
            OnlineActivation.Result result = OnlineActivation.Activate( email, activationKey, _AXPlayer.HostID );
            if ( result.success )
            {
                WriteLicenseFile( result.licenseGeneratedContent, OnlineActivation.DEFAULT_LICENSE_FILENAME );
            }
            return result;
        }

		public class OnlineActivation
		{
			public const string DEFAULT_LICENSE_FILENAME = "gmlicense.lic";

            public enum LicenseType
            {
                GMPlayer = 15,
                GMPlayerPro = 16,
            }

            #region Activation Interface
            public const string WEP_API_METHOD = "activateGMPlayer";
			public static string WEP_API_URL
			{
				get
				{
                    return CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.WEBAPI_URL_BASE;
                }
			}

            /// <summary>
            /// Swallows every deserialisation error, so a malformed field is skipped rather than
            /// failing the whole result.
            /// </summary>
            public static JsonSerializerSettings ResultJsonSettings = new JsonSerializerSettings
            {
                Error = (sender, args) => { args.ErrorContext.Handled = true; },
            };
            public static Result Activate( string email, string activationKey, string hostID )
			{
				Result activationRetVal = new Result();
				// Starting from NETWORK_ERROR means any exception during the upload returns this
				// code unchanged.
				activationRetVal.returnCode = Result.ReturnCode.NETWORK_ERROR;

				using ( var client = new ExWebClient() )
				{
					client.Timeout = 60000;
					client.UseDefaultCredentials = true;

					var data = new NameValueCollection();
					data["method"] = WEP_API_METHOD;
					data["email"] = email;
					data["activation_key"] = activationKey;
					data["host_id"] = hostID;
                   // The licence type is sent as its integer value from the configuration.
                   data["license_type"] = ((int)ApplicationSettings.Config.LicenseConfig.OnlineActivationLicenseType).ToString();

					string result = string.Empty;
					try
					{
						// Posts the values as a form; the reply bytes are decoded as UTF-8 text.
						byte[] response = client.UploadValues( WEP_API_URL, data );
						result = Encoding.UTF8.GetString( response );
					}
					catch
					{
						return activationRetVal;
					}

                    var fromJsonRetVal = JsonConvert.DeserializeObject<Result>(result, ResultJsonSettings);

                    // Null when nothing could be deserialised from the reply, for example an empty
                    // body.
                    if (fromJsonRetVal == null)
                    {
                        activationRetVal.returnCode = Result.ReturnCode.PARSING_RESULT_ERROR;
                        return activationRetVal;
                    }
                 
                    // From here the server's reply replaces the local result entirely, including
                    // its success flag and return code.
                    activationRetVal = fromJsonRetVal;
                    
					
				}

				return activationRetVal;
			}
            #endregion

            #region DataStructure
            public class Result
            {
                public bool success { get; set; }

                /// <summary>
                /// The two negative codes are the ones Activate sets itself when no usable reply
                /// arrives.
                /// </summary>
                public enum ReturnCode
                {
					NETWORK_ERROR=-2,
                	PARSING_RESULT_ERROR = -1,
                	SUCCESS = 0,
                	LICENSE_ACTIVATION_TIMES_EXCEED = 1,
					INVALID_EMAIL_OR_ACTIVATION_KEY = 2,
                }

                /// <summary>
                /// Nullable, so it stays null when the server reply omits it.
                /// </summary>
                public ReturnCode? returnCode { get; set; }
                public List<Error> errors { get; set; }
                public string licenseGeneratedContent { get; set; }
                public int maxActivationCount { get; set; }

                public class Error
                {
                    public string msg { get; set; }
                }
            }
            #endregion
        }

        public void WriteLicenseFile( string licenseStr, string filename )
		{
			string textFileNameWithoutExtension = Path.GetFileNameWithoutExtension( filename );
			string textFileExtension = Path.GetExtension( filename );

			string licenseDir = ApplicationSettings.Config.Paths.LicenseFileDirectory;
			string destTextFilename = textFileNameWithoutExtension + textFileExtension;

			// Uses the same free-name search as DoImportLicense, so an existing licence file is
			// never overwritten.
			for ( int i = 0; File.Exists( licenseDir + "/" + destTextFilename ); i++ )
			{
				destTextFilename = textFileNameWithoutExtension + "_" + i + textFileExtension;
			}


            // Unlike DoImportLicense, nothing here catches a failed write or reload; the exception
            // reaches the caller.
            File.WriteAllText( licenseDir + "/" + destTextFilename, licenseStr );
            var ctrl = AXPlayerController.Instance();
            if (ctrl != null)
                ctrl.isBusy = true;
            ReloadHardwareLicense();
            if (ctrl != null)
                ctrl.isBusy = false;
        }

        public void SetAXPlayerInstance(AxVideoPlayer axVideoPlayer, AXPlayerWrapper.AXPlayerInstanceType instanceType)
        {
            // The new player takes the main player's current settings at once, licence mask and
            // folder included, so a compare player attached late still matches. Passing null
            // clears the slot, and other instance types are ignored.
            if (instanceType == AXPlayerWrapper.AXPlayerInstanceType.CompareSource)
            {
                _AXPlayerCompareSource = axVideoPlayer;
                if (_AXPlayerCompareSource != null)
                {
                    _AXPlayerCompareSource.AppType = _AXPlayer.AppType;
                    _AXPlayerCompareSource.AppMajorVersion = _AXPlayer.AppMajorVersion;
                    _AXPlayerCompareSource.AppMinorVersion = _AXPlayer.AppMinorVersion;
                    _AXPlayerCompareSource.LicensedOptions = _AXPlayer.LicensedOptions;
                    _AXPlayerCompareSource.LicenseFolder = _AXPlayer.LicenseFolder;
                    _AXPlayerCompareSource.ContactEmail = _AXPlayer.ContactEmail;
                }
            }
            else if (instanceType == AXPlayerWrapper.AXPlayerInstanceType.CompareResult)
            {
                _AXPlayerCompareResult = axVideoPlayer;
                if (_AXPlayerCompareResult != null)
                {
                    _AXPlayerCompareResult.AppType = _AXPlayer.AppType;
                    _AXPlayerCompareResult.AppMajorVersion = _AXPlayer.AppMajorVersion;
                    _AXPlayerCompareResult.AppMinorVersion = _AXPlayer.AppMinorVersion;
                    _AXPlayerCompareResult.LicensedOptions = _AXPlayer.LicensedOptions;
                    _AXPlayerCompareResult.LicenseFolder = _AXPlayer.LicenseFolder;
                    _AXPlayerCompareResult.ContactEmail = _AXPlayer.ContactEmail;
                }
            }
        }

        /// <summary>
        /// Outcome of a file import: SKIP when the dialog was cancelled, SUCCESS when a valid
        /// licence loaded, FAIL otherwise.
        /// </summary>
        public enum DialogStatus
        {
            SKIP = 0,
            SUCCESS = 1,
            FAIL = 2,
        }
	}
}
