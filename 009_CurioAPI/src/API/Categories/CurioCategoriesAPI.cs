/*
 * Reads an item's categories by parsing the raw response as dynamic JSON and copying only the
 * values of its categories array into a CategoriesContent.
 */
using CurioAPI.Data.Categories;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;

namespace CurioAPI.API.Categories
{
    public class CurioCategoriesAPI
    {
        public static string m_sCategoriesGetRequestString = "/api/data/v3/items/{0}/categories";

        public string GetCategoriesWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            string sFullURL = string.Format(m_sCategoriesGetRequestString, sItemID);
            return webRequest.Get(sFullURL);
        }
        public CategoriesContent GetCategories(HTTPWebRequests webRequest, string sItemID)
        {
            // The response is parsed untyped so the elements of categories can be walked one by
            // one. Every other field of the response is dropped.
            dynamic json = JsonConvert.DeserializeObject(GetCategoriesWithResponse(webRequest, sItemID));
            var categoriesList = new CategoriesContent();
            var list = new List<string>();
            foreach (var item in json.categories)
            {
                // Each element is cast to string, so the array is expected to hold string values.
                var value = (string)item;
                list.Add(value);
            }
            categoriesList.categoryNames = list;
            return categoriesList;
        }
    }
}
