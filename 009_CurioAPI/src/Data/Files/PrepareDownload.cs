/*
 * Holds a token reply: the access token, its type, expires_in as a long, and scope.
 */
namespace CurioAPI.Data.Files
{
    public class PrepareDownload
    {
        public string access_token {get; set;}
        public string token_type { get; set; }
        public long expires_in { get; set; }
        public string scope { get; set; }
    }
}
