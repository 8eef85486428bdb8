/*
 * Loads the speech-to-text transcripts of one item through the controller's API client and groups
 * their lines into viewer rows keyed by transcript source. It then sends edits and deletions of
 * given rows back through the same client. Construction does the fetch synchronously; a null id or
 * a null API client leaves data empty and ItemID null. ItemID is set only after the fetch call
 * returns without throwing, and the update and delete methods use it as the item_id of every
 * request they send.
 */
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using CurioAPI;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    using Code.MainPlayer;
    using Code.MainPlayer.Data;
    using CommonClass;
    using resources;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Windows;
    using System.Windows.Controls;

    public class CurioSpeeachToTextAPIHandler : ObjectWithNotifyChanges
    {
        public enum APIWindowID
        {
            SPEECH_TO_TEXT,
            CAPTIONS,
            TAGS_DESCRIPTIONS,
            OCR
        }
        #region Members

        private const string m_sTokenType = null;
        /// <summary>
        /// Authentication token.
        /// </summary>
        private string m_sToken;
        private string m_sUri;

        private string itemIDMember;
        private CurioAPI.Data.SpeechToText.SpeechToTextContent speechToTextContent;
        #endregion

        #region Properties

        /// <summary>
        /// Raises a change notification only when the new id differs by ordinal comparison, so
        /// assigning the same id twice notifies once.
        /// </summary>
        public string ItemID
        {
            get { return itemIDMember; }
            set
            {
                if (String.Equals(itemIDMember, value, StringComparison.Ordinal))
                    return;
                itemIDMember = value;
                OnPropertyChanged(nameof(ItemID));
            }
        }

        #endregion

        private AXPlayerController axPlayerController = AXPlayerController.Instance();

        /// <summary>
        /// Maps each transcript source to its rows. Example: transcripts with sources A, B, A give
        /// two keys, and A's collection holds the lines of both A transcripts in the order
        /// received.
        /// </summary>
        public Dictionary<string, ObservableCollection<APIViewerData>> data = new Dictionary<string, ObservableCollection<APIViewerData>>();

        #region Constructors

        /// <summary>
        /// Exceptions that escape the fetch are swallowed, so a caller always gets an instance,
        /// possibly with empty data and a null ItemID.
        /// </summary>
        public CurioSpeeachToTextAPIHandler(string sID)
        {
            try
            {
                if (sID != null)
                {
                    GetSpeechToText(sID);
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void GetSpeechToText(string sID)
        {
            if (axPlayerController.curioManager.api != null)
            {
                try
                {
                    speechToTextContent = axPlayerController.curioManager.api.GetSpeechToText(sID);
                    if (speechToTextContent != null && speechToTextContent.transcripts != null)
                    {
                        foreach (var item in speechToTextContent.transcripts)
                        {
                            var tmpserviceName = item.source;
                            // A null source makes ContainsKey throw; the catch below then keeps
                            // the rows already added and leaves ItemID unset.
                            if (!data.ContainsKey(tmpserviceName))
                            {
                                data[tmpserviceName] = new ObservableCollection<APIViewerData>();
                            }

                            var tmpData = data[tmpserviceName];
                            foreach (var tmpTranscript in item.transcript)
                            {
                                var tmpContent = new APIViewerData
                                {
                                    dataItemID = tmpTranscript.id,
                                    text = tmpTranscript.text,
                                    start = tmpTranscript.start_at,
                                    end = tmpTranscript.end_at,
                                };
                                tmpData.Add(tmpContent);
                            }
                        }
                    }
                    // Runs even when the API returned null content or no transcripts, so a set
                    // ItemID marks a call that completed, not a non-empty result.
                    ItemID = sID;
                }
                catch (Exception ex)
                {
                    // data is not cleared here, so rows added before the exception stay visible to
                    // callers.
                    speechToTextContent = null;
                }
            }
        }

        #endregion

        #region Methods - API

        /// <summary>
        /// Sends one update per row, in list order. Edited is cleared before each request is
        /// attempted, and the first exception stops the loop and returns false. Rows already sent
        /// stay updated, the failing row has lost its Edited flag, and later rows are neither sent
        /// nor changed. An empty list or a null API client returns true without any request. The
        /// API's return value is not inspected, so only an exception counts as failure.
        /// </summary>
        public bool UpdateSpeechToText(List<APIViewerData> data)
        {
            var tmpResult = true;
            if (axPlayerController.curioManager.api != null)
            {
                foreach (var item in data)
                {
                    item.Edited = false;
                    var tmpUpdate = new CurioAPI.Data.SpeechToText.SpeechToTextForUpdate
                    {
                        item_id = this.ItemID,
                        s2t_id = item.dataItemID,
                        dataToUpdate = new CurioAPI.Data.SpeechToText.SpeechToTextForUpdate.UpdateData
                        {
                            text = item.text
                        },
                    };
                    try
                    {
                        var tmpUpdateResult = axPlayerController.curioManager.api.UpdateSpeechToText(tmpUpdate);
                    }
                    catch (Exception ex)
                    {
                        tmpResult = false;
                        break;
                    }
                }
            }
            return tmpResult;
        }

        /// <summary>
        /// Follows the same order and failure rules as UpdateSpeechToText, but each request carries
        /// only the item id and the row id.
        /// </summary>
        public bool DeleteSpeechToText(List<APIViewerData> data)
        {
            var tmpResult = true;
            if (axPlayerController.curioManager.api != null)
            {
                foreach (var item in data)
                {
                    item.Edited = false;
                    var tmpUpdate = new CurioAPI.Data.SpeechToText.SpeechToTextForDelete()
                    {
                        item_id = this.ItemID,
                        s2t_id = item.dataItemID,
                    };
                    try
                    {
                        var tmpUpdateResult = axPlayerController.curioManager.api.DeleteSpeechToText(tmpUpdate);
                    }
                    catch (Exception ex)
                    {
                        tmpResult = false;
                        break;
                    }
                }
            }
            return tmpResult;
        }
        #endregion

        #region Methods - Utilities

        #endregion
    }
}
