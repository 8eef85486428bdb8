/*
 * Fetches the OCR text found in a video item from the Curio API held by the shared
 * AXPlayerController and turns it into APIViewerData records. It can then send per-record edits
 * back. The constructor runs the fetch at once and stores the records in data under the "Video"
 * key. It also sets ItemID to the fetched item, so later UpdateOCR and DeleteSpeechToText calls
 * address that item. Every API call goes through axPlayerController.curioManager.api, and each
 * step does nothing when that is null. Exceptions from API calls are caught and show up only as a
 * false return or an absent entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.Data;
using CurioAPI.Data.Items;
using IXVELIO.Object;
using Ionic.Zip;
using System.Windows;
using Newtonsoft.Json;
using CurioAPI.Data;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.Data.Curio;
using IXVELIO;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class CurioOCRAPIHandler : ObjectWithNotifyChanges
    {
        private const string m_sTokenType = "Bearer"; // CONSTANTS
        public enum APIWindowID // IDs of the pages
        {
            SPEECH_TO_TEXT = 0,
            CAPTIONS = 1,
            TAGS_DESCRIPTIONS = 2,
            OCR = 3
        };
        private string m_sToken; // TOKENS (for authentications)
        private string m_sUri; // URI (pertaining to Curio)
        public string ItemID { get { return m_ItemID; } set { if ((m_ItemID == value) == true) { return; } m_ItemID = value; OnPropertyChanged("ItemID"); } }
        private string m_ItemID;
        private string m_sVideoSource = "Video";
        private string m_sImageSource = "Image";
        private string m_sDocumentSource = "Document";

        private AXPlayerController axPlayerController = AXPlayerController.Instance();
        public Dictionary<string, ObservableCollection<APIViewerData>> data = new Dictionary<string, ObservableCollection<APIViewerData>>();
        private OcrsContent OCRContent;
        /// <summary>
        /// A null sID skips the fetch, leaving data empty and ItemID null. Any exception from the
        /// fetch is caught, so construction does not throw.
        /// </summary>
        public CurioOCRAPIHandler(string sID)
        {
            try
            {
                if (sID != null)
                {
                    GetOCR(sID);
                }
            }
            catch (Exception)
            {
            }
        }

        private void GetOCR(string sID)
        {
            if (axPlayerController.curioManager.api != null)
            {
                try
                {
                    OCRContent = axPlayerController.curioManager.api.GetOcrs(sID);

                    if (OCRContent != null && OCRContent.contents != null && OCRContent.contents.video_frames != null)
                    {
                        // The Video list is stored before the loop, so an exception partway
                        // through leaves the records built so far in data, while the catch below
                        // clears OCRContent.
                        data[m_sVideoSource] = new ObservableCollection<APIViewerData>();
                        var dataCollection = data[m_sVideoSource];

                        APIViewerData prev = null;

                        foreach (var videoFrame in OCRContent.contents.video_frames)
                        {
                            foreach (var ocr in videoFrame.ocrs)
                            {
                                APIViewerData normalOrocrRecord = new APIViewerData()
                                {
                                    dataItemID = ocr.id,
                                    dataItemID2 = videoFrame.frame_id,
                                    text = ocr.text,
                                    start = videoFrame.time
                                };
                                // Each record ends at the time of the frame holding the following
                                // OCR entry. For frames at 0 s with entries A and B and at 5 s
                                // with entry C, A ends at 0, B ends at 5, and C gets no end.
                                if (prev != null)
                                {
                                    prev.end = videoFrame.time;
                                }
                                prev = normalOrocrRecord;
                                dataCollection.Add(normalOrocrRecord);
                            }
                        }
                    }

                    // This line is also reached when the response has no video frames, so ItemID
                    // is set even when no Video list was made. It is not set when a call threw.
                    ItemID = sID;
                }
                catch (Exception)
                {
                    OCRContent = null;
                }
            }
        }

        /// <summary>
        /// Sends each record's text as an OCR update keyed by ItemID and the record's dataItemID.
        /// It stops at the first call that throws and returns false. It returns true when the API
        /// is absent or the list is empty. The list must not be null, because it is enumerated
        /// outside the try.
        /// </summary>
        public bool UpdateOCR(List<APIViewerData> data)
        {
            bool bSucceed = true;
            if (axPlayerController.curioManager.api!= null)
            {
                foreach (var dataItem in data)
                {
                    // The flag is cleared before the call, so a record whose update fails is left
                    // unflagged too, while the records after it keep their flag.
                    dataItem.Edited = false;
                    OCRForUpdate ocrForUpdate = new OCRForUpdate()
                    {
                        item_id = this.ItemID,
                        ocr_ID = dataItem.dataItemID,
                        text = dataItem.text,
                    };
                    try
                    {
                        axPlayerController.curioManager.api.UpdateOCR(ocrForUpdate);
                    }
                    catch (Exception)
                    {
                        bSucceed = false;
                        break;
                    }
                }
            }
            return bSucceed;
        }

        /// <summary>
        /// Deletes speech-to-text entries by their dataItemID under ItemID. It uses the same
        /// clear-flag, stop-at-first-failure pattern as UpdateOCR.
        /// </summary>
        public bool DeleteSpeechToText(List<APIViewerData> data)
        {
            bool bSucceed = true;
            if (axPlayerController.curioManager.api != null)
            {
                foreach (var dataItem in data)
                {
                    dataItem.Edited = false;
                    CurioAPI.Data.SpeechToText.SpeechToTextForDelete speechToTextForDelete = new CurioAPI.Data.SpeechToText.SpeechToTextForDelete()
                    {
                        item_id = this.ItemID,
                        s2t_id = dataItem.dataItemID,
                    };
                    try
                    {
                        axPlayerController.curioManager.api.DeleteSpeechToText(speechToTextForDelete);
                    }
                    catch (Exception)
                    {
                        bSucceed = false;
                        break;
                    }
                }
            }
            return bSucceed;
        }
    } // public class CurioOCRAPIHandler
} // namespace CommonControls.Controls.MainPlayer.Dialog.Curio
