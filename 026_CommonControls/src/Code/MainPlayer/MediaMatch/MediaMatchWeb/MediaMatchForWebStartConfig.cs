/*
 * Holds start-up configuration for the web media-match mode: the WAMP connection endpoint,
 * optional initial player settings, and whether the application quits once every WAMP client has
 * disconnected. Each setter returns early on an equal value and otherwise raises PropertyChanged
 * with the property's name.
 */
namespace CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb
{
    using System;
    using System.ComponentModel;
    using IXVELIO;
    using IXVELIO.Object;

    public class MediaMatchForWebStartConfig : ObjectWithApplyDefaultValue
    {
        private WampConnConfig _WampConn;
        public WampConnConfig WampConn { get { return _WampConn; } set { if (object.Equals(_WampConn, value)) return;_WampConn = value;OnPropertyChanged("WampConn"); } }

        private InitialSetting _InitSetting;
        public InitialSetting InitSetting { get { return _InitSetting; } set { if (object.Equals(_InitSetting, value)) return;_InitSetting = value;OnPropertyChanged("InitSetting"); } }

        private bool _MakeIrisQuitWhenNoConnection;
        /// <summary>
        /// When all wamp client is disconnected,
        /// should the application quit?
        /// </summary>
        public bool MakeIrisQuitWhenNoConnection { get { return _MakeIrisQuitWhenNoConnection; } set { if (_MakeIrisQuitWhenNoConnection == value) return;_MakeIrisQuitWhenNoConnection = value;OnPropertyChanged("MakeIrisQuitWhenNoConnection"); } }

        /// <summary>
        /// WampConn is created here, so it is non-null after construction; InitSetting stays null
        /// until assigned.
        /// </summary>
        public MediaMatchForWebStartConfig()
        {
            WampConn = new WampConnConfig();
        }

        public class WampConnConfig : ObjectWithApplyDefaultValue
        {
            [DefaultValue(5089)]
            public int PortNo { get { return _PortNo; } set { if (_PortNo == value)return; _PortNo = value;OnPropertyChanged("PortNo"); } }
            private int _PortNo;

            [DefaultValue("127.0.0.1")]
            public string Host { get { return _Host; } set { if (_Host == value)return; _Host = value;OnPropertyChanged("Host"); } }
            private string _Host;
            
        }

        /// <summary>
        /// The nullable flags allow a third state besides true and false; each setter's == treats
        /// null and false as different, so moving between them raises PropertyChanged.
        /// </summary>
        public class InitialSetting : ObjectWithApplyDefaultValue
        {
            public bool? Mute { get { return mute; } set { if (mute == value)return; mute = value;OnPropertyChanged("Mute"); } }
            private bool? mute;

            public bool? Minimized { get { return _Minimized; } set { if (_Minimized == value)return; _Minimized = value;OnPropertyChanged("Minimized"); } }
            private bool? _Minimized;
        }
    }
}
