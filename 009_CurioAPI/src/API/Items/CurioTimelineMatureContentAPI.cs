/*
 * Fetches an item's mature-content timeline and maps it by hand into TimelineMatureContent. The
 * response is parsed as a JObject, and each property under "mature_content" becomes a
 * MatureContentType named by its key. Each element of that property's value becomes a
 * MatureContentRange with its start and end. The steps match the audio mapper.
 */
using CurioAPI.Data;
using CurioAPI.Data.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace CurioAPI.API.Items
{
    public class CurioTimelineMatureContentAPI
    {
        public static String m_sMatureContentGetRequestString = "/api/data/v3/items/{0}/timeline/mature-content";

        // Retrieves mature content for a specific item
        public string GetMatureContentWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            String sGetRequest = string.Format(m_sMatureContentGetRequestString, sItemID);

            return webRequest.Get(sGetRequest, null, null);
        }

        public TimelineMatureContent GetMatureContent(HTTPWebRequests webRequest, string sItemID)
        {
            // JObject.Parse throws if the response is not a JSON object, for example an array or
            // empty text.
            JObject jObject = JObject.Parse(GetMatureContentWithResponse(webRequest, sItemID));
            List<MatureContentType> matureContentTypeList = new List<MatureContentType>();
            // If the response has no "mature_content" key the indexer returns null and the list
            // stays empty.
            if (jObject["mature_content"] != null)
            foreach (var data in jObject["mature_content"])
            {
                // Each child of an object is a JProperty, so a "mature_content" array would fail
                // this cast.
                JProperty matureContentData = (JProperty)data;
                MatureContentType matureContentType = new MatureContentType();
                matureContentType.MatureContentTypeName = matureContentData.Name;
                if (!string.IsNullOrEmpty(matureContentType.MatureContentTypeName))
                {
                    JToken matureContentRangeValue = matureContentData.Value;
                    if (matureContentRangeValue != null)
                    {
                        List<MatureContentRange> matureContentRangeList = new List<MatureContentRange>();
                        // Because the list is attached first, a range value with no elements still
                        // leaves an empty list rather than none.
                        matureContentType.matureContentRange = matureContentRangeList;
                        foreach (var item in matureContentRangeValue)
                        {
                            // For example, {"start": 12.5, "end": 20} yields a range from 12.5 to
                            // 20, while a missing key throws.
                            double dStart = (double)item.SelectToken("start");
                            double dEnd = (double)item.SelectToken("end");

                            MatureContentRange matureContentRange = new MatureContentRange();
                            matureContentRange.start = dStart;
                            matureContentRange.end = dEnd;
                            matureContentRangeList.Add(matureContentRange);
                        }
                    }
                }
                // Entries with an empty name are kept, but with no range list.
                matureContentTypeList.Add(matureContentType);
            }

            TimelineMatureContent myResult = new TimelineMatureContent();
            myResult.matureContent = matureContentTypeList;
            return myResult;
        }
    }
}
