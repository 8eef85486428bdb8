using Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout;
using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// Root of the settings file, read and written through SeJsonContext. Every section starts as a new
/// instance, so a section missing from the JSON keeps its defaults instead of becoming null.
/// Property names are matched without regard to case, and unknown names are skipped. Renaming a
/// property therefore drops the saved value silently rather than failing the load.
/// </summary>
public partial class Settings2
{
    /// <summary>
    /// Section objects are replaced, not merged, when present in the JSON. Members a section leaves
    /// out keep their defaults, because each section class initializes them.
    /// </summary>
    public SeGeneral General { get; set; } = new();
    public SeTools Tools { get; set; } = new();
    public SeMachineTranslations MachineTranslation { get; set; } = new();
    public SeNetflix Netflix { get; set; } = new();
    public SeMpv Mpv { get; set; } = new();
    public SeVlcMediaPlayer VlcMediaPlayer { get; set; } = new();
    public SeInternal Internal { get; set; } = new();
    public SeGoogleCloud GoogleCloud { get; set; } = new();
    public SeElevenLabs ElevenLabs { get; set; } = new();
    public SePiper Piper { get; set; } = new();
    public SeAppearance Appearance { get; set; } = new();
    public SeSynchronization Synchronization { get; set; } = new();

    /// <summary>
    /// Words to ignore during spell check
    /// </summary>
    public List<string> SpellCheckAcceptedWords { get; set; } = new();

    /// <summary>
    /// Words to ignore during spell check, leave blank for normal spell check
    /// </summary>
    public List<string> SpellCheckIgnoreWords { get; set; } = new();

    /// <summary>
    /// Language to ignore (TwoLetterISO language name)
    /// </summary>
    public List<string> SpellCheckIgnoreLanguages { get; set; } = new();

    public bool ExportToTextManual { get; set; } = true;
}

public class SeGeneral
{
    public string Language { get; set; } = "en-US";
    /// <summary>
    /// These limits are kept as text, not numbers, so a malformed value still loads. It only fails
    /// where a caller parses it. Keep the same format when changing a default, e.g. "25.0" with a
    /// point.
    /// </summary>
    public string SubtitleLineMaximumLength { get; set; } = "43";
    public string MinimumMillisecondsBetweenLines { get; set; } = "100";
    public string SubtitleMaximumCharactersPerSeconds { get; set; } = "25.0";
    public string NewEmptyDefaultMs { get; set; } = "2000";
    public string ListViewLineSeparatorString { get; set; } = " - ";
    public bool ListViewShowColumnActor { get; set; } = false;
    public bool ListViewShowColumnRegion { get; set; } = false;
    public bool ListViewShowColumnLayer { get; set; } = false;
    public bool ListViewShowColumnCps { get; set; } = true;
    public bool ListViewShowColumnWpm { get; set; } = false;
    public bool ListViewShowColumnDuration { get; set; } = false;
    public bool ListViewShowColumnLanguage { get; set; } = false;
    public bool CustomErrorRulesHighlight { get; set; } = true;
    public List<SeCustomErrorRule> CustomErrorRules { get; set; } = new();

}

public class SeTools
{
    public string AudioVisualizer { get; set; } = "audiochart";
    /// <summary>
    /// Chinese - Thai - Japanese - Korean
    /// Comma separated list of TwoLetterISOLanguageName
    /// </summary>
    public string UseNewLineMergeFixModeForTheseLanguages { get; set; } = "zh,th,ja,ko";
    public bool BatchConvertOutputFolderAlwaysAsk { get; set; } = true;
    /// <summary>
    /// This token is a fixed value, not a real folder. Saved settings hold it as written, so
    /// changing the text stops old files from matching it.
    /// </summary>
    public string BatchConvertOutputFolder { get; set; } = "%%SAME-AS-INPUT%%";
    /// <summary>
    /// Only 0 to 3 have a meaning. An out-of-range number in the file still loads without
    /// complaint.
    /// </summary>
    public int BatchConvertStartMode { get; set; } = 0; // 0=ask for filenames 1=same as input 2=use filter recursive 3=use filter in input folder


}

public class SeMachineTranslations
{
    public string GoogleApiV2Json { get; set; } = string.Empty; // Can be empty, custom API key or path to Google application credentials JSON file
    public string MicrosoftAzureApi { get; set; } = string.Empty; // Can be empty, custom API key or full path to proxy script
    public decimal MicrosoftAzureApiDelayMs { get; set; } = 0.0M;
    public string MicrosoftAzureApiRegion { get; set; } = "westus";

    public string Google { get; set; } = string.Empty; // Can be empty, custom API key

    public string ChatGptApiKey { get; set; } = string.Empty;
    public string ChatGptUrl { get; set; } = string.Empty;
    public string ChatGptModel { get; set; } = string.Empty;

    /// <summary>
    /// This is a local endpoint default. An empty value after loading means the user cleared it,
    /// since the initializer only applies when the key is absent.
    /// </summary>
    public string OllamaUrl { get; set; } = "http://localhost:11434/api/generate";
    public string OllamaModel { get; set; } = "llama3.1";

    public string LmStudioUrl { get; set; } = "http://localhost:1234/v1/chat/completions";
    public string LmStudioModel { get; set; } = "llama-3.2-3b-instruct"; // this can be wrong, as LM Studio allows any name, but OpenAI API will not work without model config - example 'phi-3.1-mini-128k-instruct'
    public string LmStudioSystemMessage { get; set; } = "You are a subtitle translation engine that follows strict guidelines.\nYOUR ONLY TASK:\n- Translate the given subtitle text to the requested language.\nDO NOT:\n- Provide any explanations, comments, or additional text.\n- Include phrases like \"Here is the translation\" or references to the original or target language.\n- Add greetings, warnings, or personal opinions.\n- Include any labels such as \"English:\" or similar.\n- Duplicate any words from the original text.\nDO:\n- Ensure the translation is grammatically correct and contextually appropriate.\n- Preserve the positions of <b>, <i>, <u>, and <font> tags exactly, wrapping the translated text.\n- Ensure semicolons ';' separate translated portions.\nOUTPUT:\n- ONLY the direct and accurate translation without any additional commentary.";

    /// <summary>
    /// Both nested translator settings start non-null so callers can read their members without a
    /// check. A JSON null for them would still replace the instance.
    /// </summary>
    public LibreTranslateMachineTranslator LibreTranslate { get; set; } = new LibreTranslateMachineTranslator();

    public AnthropicMachineTranslator Anthropic { get; set; } = new AnthropicMachineTranslator();
}

public class SeNetflix
{
    public bool AllowOnlyOneLineChange { get; set; } = false;

    public bool AllowTimeCodeChanges { get; set; } = false;

    /// <summary>
    /// 8350 ms is a little over eight seconds.
    /// </summary>
    public double MaximumTimecodeBetweenAdjustmentMs { get; set; } = 8350.0;
}

public class SeAppearance
{
    public string GridAlternatingRowColorDark { get; set; } = "#272727";

    public bool ShowHorizontalLineAboveToolbar { get; set; } = false;
    public bool ShowHints { get; set; } = true;
    public string Theme { get; set; } = "System";
    public string DarkModeBackgroundColor { get; set; } = "#1E1E1E";
    public string DarkModeForegroundColor { get; set; } = "#DCDCDC";
    public string SpellCheckHighlightColor { get; set; } = "#E8443A";

    public bool ToolbarShowFileNew { get; set; } = true;
    public bool ToolbarShowFileOpen { get; set; } = true;
    public bool ToolbarShowVideoFileOpen { get; set; } = true;
    public bool ToolbarShowSave { get; set; } = true;
    public bool ToolbarShowSaveAs { get; set; } = false;
    public bool ToolbarShowFind { get; set; } = false;
    public bool ToolbarShowReplace { get; set; } = false;
    public bool ToolbarShowMultipleReplace { get; set; } = true;
    public bool ToolbarShowFixCommonErrors { get; set; } = true;
    public bool ToolbarShowSpellCheck { get; set; } = true;
    public bool ToolbarShowRemoveTextForHi { get; set; } = false;

    public bool ToolbarShowVisualSync { get; set; } = true;
    public bool ToolbarShowPointSync { get; set; } = false;
    public bool ToolbarShowBeautifyTimeCodes { get; set; } = false;

    public bool ToolbarShowBurnIn { get; set; } = true;
    public bool ToolbarShowAutoTranslate { get; set; } = true;
    public bool ToolbarShowSpeechToText { get; set; } = true;

    public bool ToolbarShowSettings { get; set; } = true;
    public bool ToolbarShowLayout { get; set; } = false;
    public bool ToolbarShowSourceView { get; set; } = false;
    public bool ToolbarShowHelp { get; set; } = true;
    public bool ToolbarShowEncoding { get; set; } = false;
    public bool ToolbarShowFrameRate { get; set; } = false;

    /// <summary>
    /// These four have no initializer, so they default to false, the same as writing "= false".
    /// </summary>
    public bool ToolbarShowStyleManager { get; set; }
    public bool ToolbarShowProperties { get; set; }
    public bool ToolbarShowAttachments { get; set; }
    public bool ToolbarShowAssaDraw { get; set; }

    public bool ShowPluginsMenu { get; set; } = false;


    public bool RightToLeft { get; set; } = false;
    public bool ShowLayer { get; set; } = false;

    public bool ShowUpDownStartTime { get; set; } = false;
    public bool ShowUpDownEndTime { get; set; } = true;
    public bool ShowUpDownDuration { get; set; } = true; // show and set duration controls in subtitle grid
    public bool ShowUpDownLabels { get; set; } = true; // show labels for up/down buttons

    /// <summary>
    /// Created up front so a settings file without saved layout positions still yields a usable
    /// object.
    /// </summary>
    public LayoutPositions CurrentLayoutPositions { get; set; } = new LayoutPositions();

    public bool TextBoxShowButtonAutoBreak { get; set; } = true;
    public bool TextBoxShowButtonUnbreak { get; set; } = true;
    public bool TextBoxShowButtonItalic { get; set; } = true;
    public bool TextBoxShowButtonColor { get; set; } = true;
    public bool TextBoxShowButtonRemoveFormatting { get; set; } = true;
    public bool TextBoxShowButtonAiAssistant { get; set; } = true;
    public bool TextBoxShowButtonRecordSpeech { get; set; } = true;
}

public class SeMpv
{
    /// <summary>
    /// Using Direct3D - OpenGL interop for video rendering improves performance
    /// </summary>
    public bool UseD3dInterop { get; set; } = true;

    /// <summary>
    /// Use HDR color range
    /// </summary>
    public bool UseHdr { get; set; } = true;

    /// <summary>
    /// Moved the cursor to the video display from bottom right corner
    /// </summary>
    public bool MoveControlsToVideoDisplay { get; set; } = false;

    /// <summary>
    /// Shows the video with the subtitle going back and forth between start and end time
    /// </summary>
    public bool ShowBackForthDuringAdjust { get; set; } = false;
}

public class SeVlcMediaPlayer
{
    /// <summary>
    /// Empty or "path" to VLC
    /// </summary>
    public string VlcLocation { get; set; } = string.Empty;

    /// <summary>
    /// Empty or "path" to VLC x64
    /// </summary>
    public string VlcLocationRelativeAppDir { get; set; } = string.Empty;
}

public class SeInternal
{
    /// <summary>
    /// This holds DateTime ticks in UTC. 0 means no value has been stored yet, because the property
    /// has no initializer.
    /// </summary>
    public long TranslatedWebapiLastUtcTicks { get; set; }

    public string YoutubeUploadOauthClientId { get; set; } = string.Empty;

    public string YoutubeUploadOauthClientSecret { get; set; } = string.Empty;

    public bool ListViewShowColumnTextSingleLine { get; set; } = true; // 55.1 behavior - default to show single line text in list view. Was a testing option, but no one has changed it for ~2 years

    public bool DisableVideoAutoLoading { get; set; } = false;

    public bool DisableVisualSyncFlashAfterSync { get; set; } = false;

    public string DownloadedSubtitleFolder { get; set; } = string.Empty;
}

public class SeGoogleCloud
{
    /// <summary>
    /// // Can be empty or path
    /// </summary>
    public string ApplicationCredentialsJson { get; set; } = string.Empty;
}

public class SeElevenLabs
{
    public string ApiKey { get; set; } = string.Empty; // Can be empty or api key

    /// <summary>
    /// Both Silero values default to 0 because they have no initializer.
    /// </summary>
    public int SileroRemoveSilenceIndex { get; set; }

    public int SileroRemoveSilenceExtraLength { get; set; }

    public string SileroRemoveSilenceUrl { get; set; } = "http://localhost:7788/download.wav";
}

public class SePiper
{
    /// <summary>
    /// Empty or full path to piper.exe and associated voices
    /// </summary>
    public string PiperFolder { get; set; } = string.Empty;
}

public class SeAudioToText
{
    /// <summary>
    /// Empty or custom Xxx (smart joiner)
    /// </summary>
    public bool PostProcessing { get; set; } = false;

    /// <summary>
    /// Empty or custom Xxx (whisper / whispercpp / faster-whisper / whisperx / whisperx-cpp)
    /// </summary>
    public string WhisperChoice { get; set; } = "whisper.cpp";

    /// <summary>
    /// Add language code like es, en, th to file name
    /// </summary>
    public bool WhisperAddLanguageCodeToFileName { get; set; } = false;

    public string WhisperPostProcessingPath { get; set; } = string.Empty; // i.e. replace periods, remove stop words, split long lines etc
    public string WhisperExtraSettings { get; set; } = string.Empty;

    public bool LimitWordsPerLine { get; set; } = true;
    public bool BreakLongLines { get; set; } = false;
    public bool ForceMinGap { get; set; } = false;

    /// <summary>
    /// Only meaningful while LimitWordsPerLine is true. With the default of 7, an eighth word would
    /// start a new line.
    /// </summary>
    public int LimitWordsPerLineMax { get; set; } = 7;
}
