/*
 * Lists the caller's favorite items and posts a favorite for one item. Both the list and the post
 * response are deserialized into FavoritesContent.
 */
using CurioAPI.Data.Favorites;
using Newtonsoft.Json;

namespace CurioAPI.API.Favorites
{
    public class CurioFavoritesAPI
    {
        public static string m_sFavoritesGetRequestString = "/api/data/favorite-items";
        public static string m_sFavoritesPostRequestString = "/api/data/favorite-items/{0}";



        public string GetFavoritesWithResponse(HTTPWebRequests webRequest)
        {
            return webRequest.Get(m_sFavoritesGetRequestString);
        }

        public FavoritesContent GetFavorites(HTTPWebRequests webRequest)
        {
            return JsonConvert.DeserializeObject<FavoritesContent>(GetFavoritesWithResponse(webRequest));
        }

        public string PostFavoritesWithResponse(HTTPWebRequests webRequest, string sItemID, string sFavoritesParameters)
        {
            string sFullURL = string.Format(m_sFavoritesPostRequestString, sItemID);
            // sFavoritesParameters is sent as the body exactly as given, with no serialization, so
            // the caller supplies the finished body text.
            return webRequest.Post(sFavoritesParameters, sFullURL);
        }

        public FavoritesContent PostFavorites(HTTPWebRequests webRequest, string sItemID, string sFavoritesParameters)
        {
            return JsonConvert.DeserializeObject<FavoritesContent>(PostFavoritesWithResponse(webRequest, sItemID, sFavoritesParameters));
        }
    }
}
