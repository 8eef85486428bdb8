/*
 * Fetches an item's audio timeline and maps it by hand into TimelineAudioContent instead of using
 * typed deserialization. Each property under "audio" becomes one AudioType named by its key. That
 * type holds the start and end pairs found in the property's value.
 */
using CurioAPI.Data;
using CurioAPI.Data.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace CurioAPI.API.Items
{
    public class CurioTimelineAudioAPI
    {
        public static String m_sTimelineAudioGetRequestString = "/api/data/v3/items/{0}/timeline/audio";

        // Retrieves timeline audio for a specific item
        public string GetTimelineAudioWithResponse(HTTPWebRequests webRequests, string sItemID)
        {
            string sGetRequest = string.Format(m_sTimelineAudioGetRequestString, sItemID);

            return webRequests.Get(sGetRequest, null, null);
        }

        public TimelineAudioContent GetTimelineAudio(HTTPWebRequests webRequests, string sItemID)
        {
            // Untyped deserialization yields a JToken, so jObject.audio resolves at run time. It
            // is null when the key is absent, which leaves the result with an empty list.
            dynamic jObject = JsonConvert.DeserializeObject(GetTimelineAudioWithResponse(webRequests, sItemID));
            List<AudioType> audioTypeList = new List<AudioType>();
            if (jObject.audio != null)
            foreach (var data in jObject.audio)
            {
                // The cast assumes "audio" is an object, so that each of its children is a
                // property.
                JProperty audioTypeData = (JProperty)data;
                AudioType audioType = new AudioType();
                audioType.AudioTypeName = audioTypeData.Name;
                if (!string.IsNullOrEmpty(audioType.AudioTypeName))
                {
                    JToken audioRangeValue = audioTypeData.Value;
                    if (audioRangeValue != null)
                    {
                        List<AudioRange> audioRangeList = new List<AudioRange>();
                        // The list is attached before it is filled, so the type holds the same
                        // list the loop adds to.
                        audioType.audioRange = audioRangeList;
                        foreach (var item in audioRangeValue)
                        {
                            // A missing start or end makes the double conversion throw instead of
                            // giving zero.
                            double dStart = (double)item.SelectToken("start");
                            double dEnd = (double)item.SelectToken("end");

                            AudioRange audioRange = new AudioRange();
                            audioRange.start = dStart;
                            audioRange.end = dEnd;
                            audioRangeList.Add(audioRange);
                        }
                    }
                }
                // Types with an empty name are still added, but without a range list.
                audioTypeList.Add(audioType);
            }

            TimelineAudioContent myResult = new TimelineAudioContent();
            myResult.audio = audioTypeList;
            return myResult;
        }
    }
}
