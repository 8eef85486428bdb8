/*
 * Converts the player's marker collection into the WebSocket Marker list. Video, audio and
 * subtitle asset markers have their extension data replaced by an Asset carrying only a path that
 * has passed through wampHostManager.StripPathsForIAWebClient. Any other extension data is sent as
 * the original object under its original type.
 */
using CommonControls.Code.MainPlayer.Data.AssetMarkers;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Markers
{
    public class MarkersHelper
    {
        /// <summary>
        /// Returns null both when data is null and when any exception occurs during conversion,
        /// because the catch discards the partial list.
        /// </summary>
        public static List<Marker> ConvertFromMarkers(System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Markers.Markers.Marker> data, WampHostManager wampHostManager)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                List<Marker> markers = new List<Marker>();
                foreach (var marker in data)
                {
                    Marker m = new Marker();
                    m.start = marker.value;
                    // The Add sits inside this block, so markers without extData are left out. For
                    // example, three markers where one has no extData give a list of two.
                    if(marker.extData != null)
                    {
                        ExtData.ExtData e = new ExtData.ExtData();
                        e.type = marker.extData.type;
                        if(marker.extData is VideoAssetMarker)
                        {
                            // A null asset passes a null path to StripPathsForIAWebClient.
                            VideoAssetMarker vam = marker.extData as VideoAssetMarker;
                            e.data = new Timeline.ExtData.Asset()
                            {
                                path = wampHostManager.StripPathsForIAWebClient(vam.asset?.path),
                            };
                        }
                        else if(marker.extData is AudioAssetMarker)
                        {
                            AudioAssetMarker aam = marker.extData as AudioAssetMarker;
                            e.data = new Timeline.ExtData.Asset()
                            {
                                path = wampHostManager.StripPathsForIAWebClient(aam.asset?.path),
                            };
                        }
                        else if (marker.extData is SubtitleAssetMarker)
                        {
                            SubtitleAssetMarker sam = marker.extData as SubtitleAssetMarker;
                            e.data = new Timeline.ExtData.Asset()
                            {
                                path = wampHostManager.StripPathsForIAWebClient(sam.asset?.path),
                            };
                        }
                        else
                        {
                            // Non-asset extension data is passed through unchanged and is
                            // serialized in its own shape.
                            e.data = marker.extData;
                        }
                        m.extData = e;
                        markers.Add(m);
                    }
                }
                return markers;
            }
            catch (Exception ex)
            {

            }
            return null;
        }
    }
}
