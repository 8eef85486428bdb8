/*
 * Fetches an item's technical-cues timeline and maps it by hand into TimelineTechnicalCues. Each
 * property under "technical_cues" becomes one TechnicalCuesType named by its key. Unlike the audio
 * and mature-content mappers, the ranges sit one level deeper. They are under an "all" array for
 * slates and under a "histogram" array for every other cue.
 */
using CurioAPI.Data;
using CurioAPI.Data.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace CurioAPI.API.Items
{
    public class CurioTimelineTechnicalCuesAPI
    {
        public static String m_sTechnicalCuesGetRequestString = "/api/data/v3/items/{0}/timeline/technical-cues";

        // Retrieves technical cues for a specific item
        public string GetTechnicalCuesWithResponse(HTTPWebRequests webRequest, string sItemID)
        {
            String sGetRequest = string.Format(m_sTechnicalCuesGetRequestString, sItemID);

            return webRequest.Get(sGetRequest, null, null);
        }

        public TimelineTechnicalCues GetTechnicalCues(HTTPWebRequests webRequest, string sItemID)
        {
            JObject jObject = JObject.Parse(GetTechnicalCuesWithResponse(webRequest, sItemID));
            List<TechnicalCuesType> technicalCuesTypeList = new List<TechnicalCuesType>();
            if (jObject["technical_cues"] != null)
            foreach (var data in jObject["technical_cues"])
            {
                JProperty technicalCuesData = (JProperty)data;
                TechnicalCuesType technicalCuesType = new TechnicalCuesType();
                technicalCuesType.TechnicalCuesTypeName = technicalCuesData.Name;
                if (!string.IsNullOrEmpty(technicalCuesType.TechnicalCuesTypeName))
                {
                    List<TechnicalCuesRange> techRangeList = new List<TechnicalCuesRange>();
                    // HasValues is false for an empty object, an empty array or a plain value, so
                    // such cues get no range list.
                    if (technicalCuesData.Value.HasValues)
                    {
                        JToken technicalCuesRangeValue = null;
                        // For example, "slates": {"all": [{"start": 3, "end": 4.5}]} gives one
                        // range from 3 to 4.5. Any other name reads its "histogram" array instead.
                        if (technicalCuesData.Name == "slates")
                        {
                            technicalCuesRangeValue = technicalCuesData.Value["all"];
                        }
                        else
                        {
                            technicalCuesRangeValue = technicalCuesData.Value["histogram"];
                        }

                        // If the chosen child key is absent, the indexer returns null and the cue
                        // is added without a range list.
                        if (technicalCuesRangeValue != null)
                        {
                            foreach (var item in technicalCuesRangeValue)
                            {
                                double dStart = (double)item.SelectToken("start");
                                double dEnd = (double)item.SelectToken("end");

                                TechnicalCuesRange techRange = new TechnicalCuesRange();
                                techRange.start = dStart;
                                techRange.end = dEnd;
                                techRangeList.Add(techRange);
                            }
                            // The list is assigned only after it is filled and only when the child
                            // key exists. A present but empty array therefore leaves an empty
                            // list, not none.
                            technicalCuesType.technicalCuesRange = techRangeList;
                        }
                    }
                }
                technicalCuesTypeList.Add(technicalCuesType);
            }

            TimelineTechnicalCues myResult = new TimelineTechnicalCues();
            myResult.technicalCues = technicalCuesTypeList;
            return myResult;
        }
    }
}
