using IXVELIO.Object;
using System;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.IrisCloud {
  /// <summary>
  /// The DefaultValue attribute only takes effect where the base class applies defaults; otherwise
  /// the port stays zero.
  /// </summary>
  public class TCPConn : ObjectWithApplyDefaultValue {
    private int _portNo;
    
    [DefaultValue(3030)]
    public int PortNo
    {
      get
      {
        return this._portNo;
      }
      set
      {
        if (this._portNo == value)
          return;
        this._portNo = value;
        this.OnPropertyChanged(nameof (PortNo));
      }
    }
  }

  /// <summary>
  /// Connection settings with a local loopback host by default; no port range or host format is
  /// validated here.
  /// </summary>
  public class WampConn : ObjectWithApplyDefaultValue {
    private int _portNo;
    private string _host;

    [DefaultValue(8089)]
    public int PortNo {
      get { return this._portNo; }
      set {
        if (this._portNo == value)
          return;
        this._portNo = value;
        this.OnPropertyChanged(nameof (PortNo));
      }
    }

    [DefaultValue("127.0.0.1")]
    public string Host {
      get { return this._host; }
      set {
        if (string.Equals(this._host, value, StringComparison.Ordinal))
          return;
        this._host = value;
        this.OnPropertyChanged(nameof (Host));
      }
    }
  }
}
