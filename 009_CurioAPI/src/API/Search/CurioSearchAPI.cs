/*
 * Runs a text search against the search endpoint. Search calls SearchWithResponse, which packs the
 * query, paging, sort fields and the filter from ProcessFilter into a CurioSearchParams. It
 * serializes that to JSON, using the key names from the JsonProperty attributes, and posts it.
 * Search then deserializes the reply into SearchContent. The remaining classes describe the
 * request body and its filter shapes.
 */
using CurioAPI.Data.Search;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CurioAPI.API.Search
{
    public class CurioSearchAPI
    {
        public static string m_sSearchPostRequestString = "/api/data/search";

        /// <summary>
        /// Turns the caller's SearchFilter into the request's filter object. It returns null when
        /// no filter property is set, so the body then carries "filters": null under Json.NET's
        /// default null handling. For example, LocationKind "indoor" gives multi_terms [{field:
        /// location_kind, value: indoor}].
        /// </summary>
        private CurioSearchFilters ProcessFilter(SearchFilter filter)
        {
            bool isValidFilter = false;
            CurioSearchFilters searchFilters = new CurioSearchFilters();

            if (filter.LocationKind != null)
            {
                searchFilters.MultiTerms = new List<CurioTerms>();
                CurioMultiTerms multiTerms = new CurioMultiTerms();
                multiTerms.field = "location_kind";
                multiTerms.value = filter.LocationKind;
                searchFilters.MultiTerms.Add(multiTerms);
                isValidFilter = true;
            }
               
            if(isValidFilter)
                return searchFilters;

            return null;
        }

        public string SearchWithResponse(HTTPWebRequests webRquests, string sSearchString, SearchFilter filter, List<SortFields> sort_fields, int iLimit = 10, int iPage = 0)
        {
            // The defaults ask for page 0 with up to 10 results. sort_fields is passed through
            // unchanged and may be null.
            CurioSearchParams searchParams = new CurioSearchParams()
            {
                Query = sSearchString,
                Limit = iLimit,
                Page = iPage,
                sort_fields = sort_fields,
                filters = ProcessFilter(filter)
            };

            string SearchParamsJson = JsonConvert.SerializeObject(searchParams);
            return webRquests.Post(SearchParamsJson, m_sSearchPostRequestString);
        }

        public SearchContent Search(HTTPWebRequests webRquests, string sSearchString, SearchFilter filter, List<SortFields> sort_fields, int iLimit = 10, int iPage = 0)
        {
            string jsonSearchResults = SearchWithResponse(webRquests, sSearchString, filter, sort_fields, iLimit, iPage);
            // Only a failure while deserializing is turned into a null result; exceptions from
            // building or posting the request reach the caller.
            try
            {
                return JsonConvert.DeserializeObject<SearchContent>(jsonSearchResults);
            }
            catch (Exception)
            {
                return null;
            }
        }


    }

    /// <summary>
    /// Request body posted by SearchWithResponse; each field is written under its lower-case
    /// JsonProperty name.
    /// </summary>
    public class CurioSearchParams
    {
        [JsonProperty(PropertyName = "query")]
        public string Query;

        [JsonProperty(PropertyName = "limit")]
        public int Limit;

        [JsonProperty(PropertyName = "page")]
        public int Page;

        [JsonProperty(PropertyName = "filters")]
        public CurioSearchFilters filters;

        [JsonProperty(PropertyName = "sort_fields")]
        public List<SortFields> sort_fields;
    }


    public class SortFields
    {
        [JsonProperty(PropertyName = "field")]
        public string field;
        [JsonProperty(PropertyName = "ascending")]
        public bool ascending;
    }

    public class CurioSearchFilters
    {
        [JsonProperty(PropertyName = "multi_terms")]
        public List<CurioTerms> MultiTerms;
    }

    public class CurioTerms
    {
        [JsonProperty(PropertyName = "field")]
        public string field;
        [JsonProperty(PropertyName = "value")]
        public string value;
    }

    /// <summary>
    /// Adds no members, so it serializes exactly like CurioTerms, as a field/value pair.
    /// </summary>
    public class CurioMultiTerms : CurioTerms
    { }

    public class CurioRanges
    {
        [JsonProperty(PropertyName = "field")]
        public string field;
        [JsonProperty(PropertyName = "from")]
        public string from;
        [JsonProperty(PropertyName = "to")]
        public string to;
    }

    public class SearchFilter
    {
        public string LocationKind {get;set;}
    }
}
