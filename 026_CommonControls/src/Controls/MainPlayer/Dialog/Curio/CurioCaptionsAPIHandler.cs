/*
 * Loads caption data for one item through the shared player controller's Curio API and groups it
 * for display. The constructor calls GetCaptions only for a non-null ID and swallows any
 * exception, so a handler can end up with an empty data map. GetCaptions walks each caption track
 * and buckets its transcript entries by the track's source string. Only after that does it set
 * ItemID, which raises a property-change notification once the data is filled. If the controller's
 * API object is null, nothing is fetched and ItemID stays unset.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using CurioAPI.Data.Captions;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class CurioCaptionsAPIHandler : ObjectWithNotifyChanges
    {
        private const string m_sTokenType = null;
        
        private string m_sToken;
        private string m_sUri;
        private string _ItemID;
        CaptionsContent captionsContent;

        public string ItemID
        {
            get { return _ItemID; }
            set
            {
                // Ordinal comparison skips the notification when the same ID is assigned again, so
                // listeners hear only real changes.
                if (string.Equals(_ItemID, value, StringComparison.Ordinal))
                    return;

                _ItemID = value;
                OnPropertyChanged(nameof(ItemID));
            }
        }


        private AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);

        /// <summary>
        /// Keyed by caption source, each key holds the transcript lines of every track with that
        /// source, in API order. Two tracks with the same source append into one shared collection.
        /// </summary>
        public Dictionary<string, ObservableCollection<APIViewerData>> data = new Dictionary<string, ObservableCollection<APIViewerData>>();

        public CurioCaptionsAPIHandler(string sID)
        {
            try
            {
                if (sID != null)
                {
                    GetCaptions(sID);
                }
            }
            catch (Exception exc)
            {
            }
        }

        private void GetCaptions(string sID)
        {
            if (axPlayerController.curioManager.api != null)
            {
                try
                {
                    captionsContent = axPlayerController.curioManager.api.GetCaptions(sID);

                    if (captionsContent != null && captionsContent.captions != null && captionsContent.captions.captions != null)
                    {

                        foreach (var c in captionsContent.captions.captions)
                        {
                            var source = c.source;

                            if (!data.ContainsKey(source))
                            {
                                data[source] = new ObservableCollection<APIViewerData>();
                            }

                            ObservableCollection<APIViewerData> list = data[source];

                            foreach (var t in c.transcript)
                            {
                                // Newlines in the trimmed text are replaced with spaces,
                                // so each entry keeps a single line.
                                APIViewerData viewerData = new APIViewerData
                                {
                                    text = t.text.Trim().Replace('\n', ' '),
                                    start = t.start_at,
                                    end = t.end_at
                                };

                                list.Add(viewerData);
                            }
                        }
                    }

                    // Reached only when the fetch and the loop did not throw. A response with no
                    // captions still sets the ID.
                    ItemID = sID;

                }
                catch (Exception exc)
                {
                    // On failure the content is dropped and ItemID is not set, but entries already
                    // added to data stay.
                    captionsContent = null;

                }
            }
        }

        public enum APIWindowID
        {
            SPEECH_TO_TEXT = 0,
            CAPTIONS = 1,
            TAGS_DESCRIPTIONS = 2,
            OCR = 3

        }

    }
}
