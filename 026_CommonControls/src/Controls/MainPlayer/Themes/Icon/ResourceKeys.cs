/*
 * Central table of icon resource keys, each a ComponentResourceKey owned by ResourceKeys and
 * identified by a string ID. The keys are built once when the class initializes and are read-only,
 * so code and XAML can reference them through x:Static. WPF resolves such keys against
 * dictionaries of the assembly that defines the owner type. Two keys are equal only when both type
 * and ID match, so an icon is found only if a dictionary entry uses the same owner type and
 * exactly the same ID string. Changing an ID here without changing the matching XAML entry leaves
 * the lookup empty.
 */
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Themes.Icon
{
  /// <summary>
  /// Static so the keys exist without an instance and so the class can serve as the owner type
  /// named in every key.
  /// </summary>
  public static class ResourceKeys
  {
    /// <summary>
    /// Asset-kind icons: one key for each kind named in the IDs, video, audio, subtitle, image
    /// sequence and IMF marker, all resolved by ID in the same theme dictionaries.
    /// </summary>
    public static readonly ComponentResourceKey Icon_Asset_Video = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Asset_Video");
    public static readonly ComponentResourceKey Icon_Asset_Audio = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Asset_Audio");
    public static readonly ComponentResourceKey Icon_Asset_Subtitle = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Asset_Subtitle");
    public static readonly ComponentResourceKey Icon_Asset_ImageSequence = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Asset_ImageSequence");
    public static readonly ComponentResourceKey Icon_Asset_IMFMarker = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Asset_IMFMarker");
    /// <summary>
    /// The ID string repeats the field name. Renaming only the field keeps XAML entries resolving,
    /// while renaming the string requires the matching dictionary entry to be renamed too.
    /// </summary>
    public static readonly ComponentResourceKey Icon_DolbyVision = new ComponentResourceKey(typeof(ResourceKeys), "Icon_DolbyVision");
    /// <summary>
    /// The SOM and EOM segment icons are separate keys with distinct IDs, so each needs its own
    /// dictionary entry even if both show the same image.
    /// </summary>
    public static readonly ComponentResourceKey Icon_Encompass_Segment_SOM = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Encompass_Segment_SOM");
    public static readonly ComponentResourceKey Icon_Encompass_Segment_EOM = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Encompass_Segment_EOM");
    /// <summary>
    /// Status icons for OK, error, warning and spinner. Because the fields are readonly they cannot
    /// be replaced at run time, so a different look comes only from a different dictionary entry
    /// under the same ID.
    /// </summary>
    public static readonly ComponentResourceKey Icon_OK = new ComponentResourceKey(typeof(ResourceKeys), "Icon_OK");
    public static readonly ComponentResourceKey Icon_Error = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Error");
    public static readonly ComponentResourceKey Icon_Warning = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Warning");
    public static readonly ComponentResourceKey Icon_Spinner = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Spinner");
    /// <summary>
    /// Sign-in and sign-out icons are distinct keys, so switching between them means changing which
    /// key a resource reference points at.
    /// </summary>
    public static readonly ComponentResourceKey Icon_SignIn = new ComponentResourceKey(typeof(ResourceKeys), "Icon_SignIn");
    public static readonly ComponentResourceKey Icon_SignOut = new ComponentResourceKey(typeof(ResourceKeys), "Icon_SignOut");

    /// <summary>
    /// Each ID in this block is the full field name with the Icon_TitleIcon_ prefix included, so a
    /// XAML entry keyed only by the part after the prefix would not match.
    /// </summary>
    public static readonly ComponentResourceKey Icon_TitleIcon_AssetMetadata = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AssetMetadata");
    /// <summary>
    /// This is a separate key from the one above despite the shared prefix, because
    /// ComponentResourceKey compares the whole ID string, not a prefix.
    /// </summary>
    public static readonly ComponentResourceKey Icon_TitleIcon_AssetMetadata_CompareSource = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AssetMetadata_CompareSource");
    public static readonly ComponentResourceKey Icon_TitleIcon_AssetMetadataTemplate = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AssetMetadataTemplate");
    public static readonly ComponentResourceKey Icon_TitleIcon_AudioMeter = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AudioMeter");
    public static readonly ComponentResourceKey Icon_TitleIcon_AudioPhaseMeter = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AudioPhaseMeter");
    public static readonly ComponentResourceKey Icon_TitleIcon_AudioRouting = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AudioRouting");
    public static readonly ComponentResourceKey Icon_TitleIcon_AudioWaveforms = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AudioWaveforms");
    public static readonly ComponentResourceKey Icon_TitleIcon_LoudnessMonitor = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_LoudnessMonitor");
    public static readonly ComponentResourceKey Icon_TitleIcon_AudioMixer = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AudioMixer");
    public static readonly ComponentResourceKey Icon_TitleIcon_SubtitleViewer = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_SubtitleViewer");
    /// <summary>
    /// IDs are compared as exact strings, so a difference in letter case alone makes a XAML entry
    /// miss.
    /// </summary>
    public static readonly ComponentResourceKey Icon_TitleIcon_Playlist = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_Playlist");
    public static readonly ComponentResourceKey Icon_TitleIcon_Timeline = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_Timeline");
    public static readonly ComponentResourceKey Icon_TitleIcon_TimelineForFileDifference = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_TimelineForFileDifference");
    public static readonly ComponentResourceKey Icon_TitleIcon_DocumentViewer = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_DocumentViewer");
    public static readonly ComponentResourceKey Icon_TitleIcon_StatusPanel = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_StatusPanel");
    public static readonly ComponentResourceKey Icon_TitleIcon_SpectraScope = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_SpectraScope");
    public static readonly ComponentResourceKey Icon_TitleIcon_VectorScope = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_VectorScope");
    public static readonly ComponentResourceKey Icon_TitleIcon_Waveforms = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_Waveforms");
    /// <summary>
    /// This key and the ForSource2 key further down have distinct IDs, so each needs its own entry.
    /// </summary>
    public static readonly ComponentResourceKey Icon_TitleIcon_OpenFile = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_OpenFile");
    public static readonly ComponentResourceKey Icon_TitleIcon_PlayerControls = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_PlayerControls");
    public static readonly ComponentResourceKey Icon_TitleIcon_ManageWorkspace = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_ManageWorkspace");
    public static readonly ComponentResourceKey Icon_TitleIcon_ShowHideMessagingWindow = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_ShowHideMessagingWindow");
    public static readonly ComponentResourceKey Icon_TitleIcon_AnnotationToolbox = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_AnnotationToolbox");
    public static readonly ComponentResourceKey Icon_TitleIcon_ShowHideCurioWindow = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_ShowHideCurioWindow");
    public static readonly ComponentResourceKey Icon_TitleIcon_CaptionsTerminalWindow = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_CaptionsTerminalWindow");
    public static readonly ComponentResourceKey Icon_TitleIcon_NameDropper = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_NameDropper");
    public static readonly ComponentResourceKey Icon_TitleIcon_ProjectWorklist = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_ProjectWorklist");
    public static readonly ComponentResourceKey Icon_TitleIcon_VideoToolbar = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_VideoToolbar");
    /// <summary>
    /// Timeline icons under the CurioIcon prefix, one key for each category named in its ID. Adding
    /// a category means adding both a field here and a dictionary entry with the same ID.
    /// </summary>
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_Peoples = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_Peoples");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_Logos = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_Logos");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_Insights = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_Insights");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_Locations = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_Locations");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_Audio = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_Audio");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_MatureContent = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_MatureContent");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_TechnicalCues = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_TechnicalCues");
    public static readonly ComponentResourceKey Icon_CurioIcon_Timeline_Sports = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Timeline_Sports");
    /// <summary>
    /// Panel icons under the same prefix, kept apart from the timeline set by the Panel segment of
    /// their IDs.
    /// </summary>
    public static readonly ComponentResourceKey Icon_CurioIcon_Panel_Search = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Panel_Search");
    public static readonly ComponentResourceKey Icon_CurioIcon_Panel_SpeechToText = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Panel_SpeechToText");
    public static readonly ComponentResourceKey Icon_CurioIcon_Panel_Captions = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Panel_Captions");
    public static readonly ComponentResourceKey Icon_CurioIcon_Panel_TagsAndDescriptions = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Panel_TagsAndDescriptions");
    public static readonly ComponentResourceKey Icon_CurioIcon_Panel_OCR = new ComponentResourceKey(typeof(ResourceKeys), "Icon_CurioIcon_Panel_OCR");

    /// <summary>
    /// This ID adds a ForSource2 suffix to the OpenFile ID, so the two icons resolve independently.
    /// </summary>
    public static readonly ComponentResourceKey Icon_TitleIcon_OpenFile_ForSource2 = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_OpenFile_ForSource2");
    public static readonly ComponentResourceKey Icon_TitleIcon_Comparison_CompareSource = new ComponentResourceKey(typeof(ResourceKeys), "Icon_TitleIcon_Comparison_CompareSource");
    public static readonly ComponentResourceKey Icon_TitleIcon_Comparison_CompareResult = new ComponentResourceKey(typeof(ResourceKeys), "Comparison_CompareResult");


    // Video Toolbar
    public static readonly ComponentResourceKey Icon_ImageSequenceFolder = new ComponentResourceKey(typeof(ResourceKeys), "Icon_ImageSequenceFolder");
    /// <summary>
    /// New keys can go anywhere in the class, since lookup depends only on owner type and ID, not
    /// on field order.
    /// </summary>
    public static readonly ComponentResourceKey Icon_NetworkStream = new ComponentResourceKey(typeof(ResourceKeys), "Icon_NetworkStream");
  }
}
