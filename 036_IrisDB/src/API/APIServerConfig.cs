/*
 * Settings bag for an API server's host, ports and SSL flag.
 */
namespace IrisDB.API
{
  public class APIServerConfig
  {
    public string Host {get; set;}

    public int? Port {get; set;}

    public bool? SSL {get;set;}

    public int? CustomPort {get;set;}
  }
}
