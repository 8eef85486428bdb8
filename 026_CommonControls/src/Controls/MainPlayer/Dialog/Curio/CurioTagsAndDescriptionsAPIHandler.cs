/*
 * Loads the descriptions and tags of a video item from the Curio API and merges them into one
 * time-ordered list of APIViewerData records, stored in data under the "Video" key. The
 * constructor fetches descriptions; when they hold video frames, GetVideoTags fetches tags and
 * joins them to the descriptions by frame id. Each record then carries an index, used as the
 * segment index when descriptions are added or updated. It also carries the frame id in
 * dataItemID2, used as the metadata id when tags are added or deleted. All API calls go through
 * axPlayerController.curioManager.api, and API exceptions are caught and reported as a false
 * return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonControls.Code.MainPlayer.Data;
using CurioAPI.Data.Items;
using IXVELIO.Object;
using Ionic.Zip;
using System.Windows;
using Newtonsoft.Json;
using CurioAPI.Data;
using CurioAPI.Data.TagnDescription;
using System.Windows.Threading;
using Tag = CommonControls.Controls.MainPlayer.Dialog.Curio.Tag;
using CommonControls.Code.MainPlayer.Data.Curio;
using IXVELIO;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class CurioTagsAndDescriptionsAPIHandler : ObjectWithNotifyChanges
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
        public Dictionary<string, ObservableCollection<APIViewerData>> data
        {
            get
            {
                return m_data;
            }
            set
            {
                if (Object.Equals(m_data, value) == true)
                {
                    return;
                }
                m_data = value;
                OnPropertyChanged("data");
            }
        }
        private Dictionary<string, ObservableCollection<APIViewerData>> m_data;
        private string m_sVideoSource = "Video";
        private string m_sImageSource = "Image";
        private string m_sDocumentSource = "Document";

        private AXPlayerController axPlayerController = AXPlayerController.Instance();
        private DescriptionContent descriptionContent;
        private TagContent tagContent;
        /// <summary>
        /// A null sID leaves data null as well as ItemID, so callers reading data must allow for
        /// that. Any exception during the fetch is caught.
        /// </summary>
        public CurioTagsAndDescriptionsAPIHandler(string sID)
        {
            try
            {
                if (sID != null)
                {
                    data = new Dictionary<string, ObservableCollection<APIViewerData>>();
                    GetTagsAndDescriptions(sID);
                }
            }
            catch (Exception)
            {
            }
        }

        private void GetVideoTags(string sID)
        {
            // The Video entry is reset to an empty list first, so if GetTag throws below, data
            // holds an empty Video list rather than older records.
            data[m_sVideoSource] = new ObservableCollection<APIViewerData>();
            // Descriptions are gathered in this working list first. Frames matched by tags are
            // taken out of it, and what remains is added afterwards.
            var dataCollection = new ObservableCollection<APIViewerData>();

            foreach (var videoFrame in descriptionContent.contents.video_frames)
            {
                // Description frames without a frame id cannot be matched to tags and are left
                // out.
                if (videoFrame.frame_id != null)
                {
                    APIViewerData normalOrocrRecord = new APIViewerData()
                    {
                        dataItemID = videoFrame.description.id,
                        dataItemID2 = videoFrame.frame_id,
                        text = videoFrame.description.text,
                        start = videoFrame.time
                    };
                    dataCollection.Add(normalOrocrRecord);
                }
            }
            // Tags are fetched only after descriptions returned video frames, and with the same
            // item id.
            tagContent = axPlayerController.curioManager.api.GetTag(sID);

            var result = new ObservableCollection<APIViewerData>();
            // Groups tags by frame id, so several tag frames with the same id fill one shared
            // list.
            var tags = new Dictionary<string, ObservableCollection<Tag>>();
            if (tagContent != null && tagContent.contents != null && tagContent.contents.video_frames != null)
            {
                foreach (var videoFrame in tagContent.contents.video_frames)
                {
                    string id = videoFrame.frame_id;
                    ObservableCollection<Tag> tagList = null;
                    if (id != null)
                    {
                        if (tags.ContainsKey(id))
                        {
                            tagList = tags[id];
                        }
                        else
                        {
                            tagList = new ObservableCollection<Tag>();
                            tags[id] = tagList;
                        }

                        if (videoFrame.tags != null)
                        {
                            foreach (var tag in videoFrame.tags)
                            {
                                Tag tag1 = new Tag()
                                {
                                    ID = tag.id,
                                    confidence = tag.confidence,
                                    text = tag.text,
                                };
                                tagList.Add(tag1);
                            }
                        }
                        // A description with the same frame id takes the tag list and leaves the
                        // working list, so it is added only once. A later tag frame with that id
                        // no longer finds it and gets a fresh record that shares the same list.
                        var record = dataCollection.FirstOrDefault(x => x.dataItemID2 == videoFrame.frame_id);
                        if (record != null)
                        {
                            record.tags = tagList;
                            dataCollection.Remove(record);
                        }
                        else
                        {
                            // A frame that has tags but no description becomes a record with empty
                            // text and a null dataItemID. UpdateDescriptions later treats that as
                            // a description to add.
                            record = new APIViewerData()
                            {
                                dataItemID = null,
                                dataItemID2 = id,
                                text = "",
                                start = videoFrame.time,
                                tags = tagList
                            };
                        }
                        result.Add(record);
                    }
                }
            }


            // The leftover descriptions, those no tag frame matched, are added whether or not tag
            // data came back.
            for(int i = dataCollection.Count - 1; i >= 0; --i)
            {
                // Walking backwards reverses the leftover order. This only shows among records
                // with equal start times, since OrderBy below keeps ties in insertion order.
                var record = dataCollection[i];
                result.Add(record);
            }

            // After sorting by start, each record's end is chained to the next start and the
            // records are numbered from 0. Starts 10, 0 and 5 become the order 0, 5, 10, with ends
            // 5 and 10 and no end on the last, and indexes 0, 1 and 2.
            List<APIViewerData> records = result.OrderBy(i => i.start).ToList();
            result = new ObservableCollection<APIViewerData>();
            APIViewerData prev = null;
            int nIndex = 0;
            foreach (var record in records)
            {
                result.Add(record);
                if (prev != null)
                {
                    prev.end = record.start;
                }
                prev = record;
                record.index = nIndex++;
            }
            // The finished list replaces the empty Video entry set at the top.
            data[m_sVideoSource] = result;
        }


        private void GetTagsAndDescriptions(string sID)
        {
            // Nothing is fetched while the API object is null, which leaves data empty and ItemID
            // unset.
            if (axPlayerController.curioManager.api != null)
            {
                try
                {
                    descriptionContent = axPlayerController.curioManager.api.GetDescription(sID);
                    if (descriptionContent != null && descriptionContent.contents != null && descriptionContent.contents.video_frames != null)
                    {
                        GetVideoTags(sID);
                    }

                    // ItemID is set even when the response had no video frames, but not when a
                    // call threw.
                    ItemID = sID;
                }
                catch (Exception)
                {
                    descriptionContent = null;
                }
            }
        }
        
        /// <summary>
        /// Deletes a description by sending empty text through UpdateDescriptions. The text is
        /// cleared on every record before any call, so it stays cleared even if the update fails. A
        /// record with no dataItemID is sent as an add with empty text.
        /// </summary>
        public bool DeleteDescriptions(List<APIViewerData> data)
        {
            foreach (var record in data)
            {
                record.text = "";
            }
            return UpdateDescriptions(data);
        }
        /// <summary>
        /// A record with a null dataItemID is added and takes the id the API returns; other records
        /// are updated in place. The first failing call stops the loop and returns false, leaving
        /// later records unsent and still flagged as edited. A null list or an absent API returns
        /// true without any call.
        /// </summary>
        public bool UpdateDescriptions(List<APIViewerData> data)
        {
            bool bSucceed = true;
            if (axPlayerController.curioManager.api != null && data != null)
            {
                // The item type is always video, so segment_index is record.index and
                // image_index is always -1.
                DescriptionForUpdate.ItemType type = DescriptionForUpdate.ItemType.video;
                foreach (var record in data)
                {
                    // The flag is cleared before the call, so the record whose call fails is
                    // unflagged as well.
                    record.Edited = false;
                    if (record.dataItemID == null) // It is an add
                    {
                        CurioAPI.Data.TagnDescription.DescriptionForAdd descriptionForAdd = new CurioAPI.Data.TagnDescription.DescriptionForAdd()
                        {
                            segment_index = (float)(type == DescriptionForUpdate.ItemType.audio ? -1 : record.index),
                            image_index = (type == DescriptionForUpdate.ItemType.image ? record.index : -1),
                            text = record.text,
                            item_type = type.ToString()
                        };
                        try
                        {
                            var result = axPlayerController.curioManager.api.AddDescriptions(ItemID, descriptionForAdd);
                            // Storing the returned id is what turns later saves of this record
                            // into updates instead of new adds.
                            record.dataItemID = result.description.id;
                        }
                        catch (Exception)
                        {
                            bSucceed = false;
                            break;
                        }
                    }
                    else
                    {
                        DescriptionForUpdate descriptionForUpdate = new DescriptionForUpdate()
                        {
                            item_id = ItemID,
                            desc_id = record.dataItemID,
                            dataToUpdate = new DescriptionForUpdate.UpdateData()
                            {
                                text = record.text,
                                segment_index = (double)(type == DescriptionForUpdate.ItemType.audio ? -1 : record.index),
                                image_index = (type == DescriptionForUpdate.ItemType.image ? record.index : -1),
                                item_type = type.ToString()
                            }
                        };
                        try
                        {
                            axPlayerController.curioManager.api.UpdateDescriptions(descriptionForUpdate);
                        }
                        catch (Exception)
                        {
                            bSucceed = false;
                            break;
                        }
                    }
                }
            }
            return bSucceed;
        }

        /// <summary>
        /// Sends the texts of only the tags flagged Changed for this frame, using dataItemID2 as
        /// the metadata id. It then replaces data.tags with every tag in the response, flattened
        /// over all returned frames. When the response has no frames, data.tags is left as it was,
        /// Changed flags included. data.tags must be non-null, because it is filtered before the
        /// try.
        /// </summary>
        public bool AddTag(APIViewerData data)
        {
            bool bSucceed = true;
            if (axPlayerController.curioManager.api != null && data != null)
            {

                List<Tag> changesInTag = data.tags.Where(x => x.Changed == true).ToList();
                TagForAdding tagForAdding = new TagForAdding();
                tagForAdding.item_id = ItemID;
                tagForAdding.dataToAdd = new AddData();
                tagForAdding.dataToAdd.metadata_id = data.dataItemID2;
                tagForAdding.dataToAdd.tags = changesInTag.Select(x => x.text).ToList();


                try
                {
                    var result = axPlayerController.curioManager.api.AddTag(tagForAdding);

                    if (result != null && result.contents != null && result.contents.video_frames != null)
                    {
                        ObservableCollection<Tag> tagList = new ObservableCollection<Tag>();
                        foreach (var videoFrame in result.contents.video_frames)
                        {
                            string id = videoFrame.frame_id;
                            if (id != null)
                            {


                                if (videoFrame.tags != null)
                                {
                                    foreach (var tag in videoFrame.tags)
                                    {
                                        Tag tag1 = new Tag()
                                        {
                                            ID = tag.id,
                                            confidence = tag.confidence,
                                            text = tag.text,
                                        };
                                        tagList.Add(tag1);
                                    }
                                }
                            }
                        }
                        data.tags = tagList;
                    }
                }
                catch (Exception)
                {
                    bSucceed = false;
                }
            }
            return bSucceed;
        }

        /// <summary>
        /// Deletes each tag flagged Delete with one call per tag, then keeps only the unflagged
        /// tags in data.tags. If any call throws, the loop stops and data.tags is not filtered.
        /// Tags already deleted remotely then still show locally, and the method returns false.
        /// </summary>
        public bool DeleteTag(APIViewerData data)
        {
            bool bSucceed = true;
            if (axPlayerController.curioManager.api != null && data != null)
            {
                try
                {
                    foreach (var tag in data.tags)
                    {
                        if (tag.Delete == true)
                        {
                            TagForDeleting tagForAdding = new TagForDeleting();
                            tagForAdding.item_id = ItemID;
                            tagForAdding.tag_id = tag.ID;
                            tagForAdding.metadata_id = data.dataItemID2;
                            tagForAdding.tagText = tag.text;
                            axPlayerController.curioManager.api.DeleteTag(tagForAdding);
                        }
                    }
                    ObservableCollection<Tag> tagCollection = new ObservableCollection<Tag>(data.tags.Where(x => x.Delete == false));
                    data.tags = tagCollection;
                }
                catch (Exception)
                {
                    bSucceed = false;
                }
            }
            return bSucceed;
        }
    } // public class CurioTagsAndDescriptionsAPIHandler
} // namespace CommonControls.Controls.MainPlayer.Dialog.Curio
