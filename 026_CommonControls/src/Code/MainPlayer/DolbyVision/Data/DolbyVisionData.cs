/*
 * Collects the parsed Dolby Vision metadata entries for the player and runs the follow-up prompts
 * once parsing is done. PrepareAfterParsed calls the validation report, then the frame rate
 * mismatch question, then the first-shot offset question. Each may show a modal window through the
 * WPF dispatcher, so the caller waits for each answer before the next appears. The answers are
 * stored back on this object: a Yes to the frame rate question marks every entry for conversion,
 * and a Yes to the offset question copies the first shot's In value into AdjustedFrameOffset.
 */
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace CommonControls.Code.MainPlayer.DolbyVision.Data
{
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Controls.CustomMessageBox;
    using CommonControls.Controls.MainPlayer;
    using CommonControls.Controls.MainPlayer.Dialog.DolbyVisionValidateByMetafier;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using EachData = DolbyVisionEachData;

    public class DolbyVisionData : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Starts at 0; within this class it is set only when the user accepts the offset prompt.
        /// </summary>
        long adjustedFrameOffset;
        bool matchCurrentAssetPackageVideos;
        List<EachData> dolbyVisionEachDatas;

        public long AdjustedFrameOffset
        {
            get => adjustedFrameOffset;
            set
            {
                if (adjustedFrameOffset == value) return;
                adjustedFrameOffset = value;
                OnPropertyChanged(nameof(AdjustedFrameOffset));
            }
        }

        /// <summary>
        /// Null when the list is empty, the first entry has no shots, or its first shot has no
        /// record; e.g. a first shot Record.In of 86400 gives 86400.
        /// </summary>
        public long? FirstShotFrameOffset =>
            FirstDolbyVisionEachData?.Shots?.FirstOrDefault()?.Record?.In;

        [JsonIgnore]
        public EachData FirstDolbyVisionEachData => DolbyVisionEachDatas.FirstOrDefault();

        /// <summary>
        /// CVHEIC DolbyVision XML 作成時の TargetDisplay 情報
        /// </summary>
        public List<EachData.TargetDisplay> TargetDisplays =>
            FirstDolbyVisionEachData?.TargetDisplays;

        [DefaultValue(true)]
        public bool MatchCurrentAssetPackageVideos
        {
            get => matchCurrentAssetPackageVideos;
            set
            {
                if (matchCurrentAssetPackageVideos == value) return;
                matchCurrentAssetPackageVideos = value;
                OnPropertyChanged(nameof(MatchCurrentAssetPackageVideos));
            }
        }

        #region DolbyVisionEachDatas
        public List<EachData> DolbyVisionEachDatas
        {
            get => dolbyVisionEachDatas;
            set
            {
                // List equality here is by reference, so assigning the same instance does nothing
                // and editing the list in place raises no change events; replace the list to
                // refresh bindings. The three derived properties are announced too because they
                // are computed from this list and have no setters of their own.
                if (Equals(dolbyVisionEachDatas, value)) return;
                dolbyVisionEachDatas = value;
                OnPropertyChanged(nameof(FirstDolbyVisionEachData));
                OnPropertyChanged(nameof(FirstShotFrameOffset));
                OnPropertyChanged(nameof(TargetDisplays));
                OnPropertyChanged(nameof(DolbyVisionEachDatas));
            }
        }
        #endregion DolbyVisionEachDatas

        public DolbyVisionData()
        {
            // Starts with an empty list so the First… getters and the IsNullOrEmpty checks have a
            // list to work on.
            DolbyVisionEachDatas = new List<EachData>();
        }

        public void PrepareAfterParsed(AXPlayerController axPlayerController)
        {
            // The user sees these in this order, and each blocks until its dialog is closed.
            ValidateByMetafier(axPlayerController);
            ConvertForNotMatchFrameRatePrompt(axPlayerController);
            FirstShotFrameOffsetNotStartWithZeroPrompt(axPlayerController);
        }

        /// <summary>
        /// ValidateByMetafier の検査結果を1つのstringにまとめる
        /// </summary>
        public string GetValidateByMetafierResultContentString()
        {
            if (DolbyVisionEachDatas.IsNullOrEmpty())
                return null;

            // This filter only decides whether any report is produced; the text below is built
            // from every entry, so an entry without a result still gets its File header with an
            // empty body.
            var hasValidateByMetafierResultDatas = DolbyVisionEachDatas.Where(d => !d.ValidateByMetafierResult.IsNullOrEmpty());
            if (hasValidateByMetafierResultDatas.IsNullOrEmpty())
                return null;

            var datas = DolbyVisionEachDatas;

            // Removes ANSI terminal codes from the tool output: reset (ESC[0m), erase to end of
            // line (ESC[K) and bold colour forms such as ESC[31;1m.
            var regex_stripANSI = new Regex(@"(\x1b\[0m)|(\x1b\[K)|(\x1b\[0m)|(\x1b\[\d{1,};1m)");
            // Each entry becomes "File : path", a blank line, the stripped result and a newline;
            // entries are joined with a further newline and Trim drops the trailing whitespace.
            // Example: path a.xml with result ESC[32;1mPASS gives "File : a.xml", a blank line,
            // then "PASS".
            return datas.Select(d => $"File : {d.FilePath}{Environment.NewLine}{Environment
                    .NewLine}{regex_stripANSI.Replace(d.ValidateByMetafierResult ?? "", "")}{Environment.NewLine}")
                .sJoin(Environment.NewLine, "", "", "")
                .Trim();
        }

        public void ValidateByMetafier(AXPlayerController axPlayerController)
        {
            // Outside GUI mode there is no window to show, so the report is skipped.
            if (!axPlayerController.isGUIMode()) return;

            var contentString = GetValidateByMetafierResultContentString();
            if (contentString.IsNullOrEmpty()) return;

            // Dispatcher.Invoke runs the dialog on the UI thread and returns only after ShowDialog
            // closes, so the next prompt in PrepareAfterParsed waits for it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                new DolbyVisionValidateByMetafier() 
                {
                    contentString = contentString,
                    Owner = axPlayerController.mainWindowAsOwner,
                    SizeToContent = SizeToContent.Manual,
                    Width = 800,
                    Height = 600,
                }
                .ShowDialog();
            });
        }

        /// <summary>
        /// Each alternative pairs a PASS, WARNING, ERROR or FAIL opening tag with its own closing
        /// tag; the lazy value group stops at the first closing tag, does not cross line breaks and
        /// needs at least one character, so empty tag pairs stay in the text.
        /// </summary>
        static readonly Regex regexValidateByMetafierResult = new(@"(?<start><PASS>)(?<value>.+?)(?<end></PASS>)|(?<start><WARNING>)(?<value>.+?)(?<end></WARNING>)|(?<start><ERROR>)(?<value>.+?)(?<end></ERROR>)|(?<start><FAIL>)(?<value>.+?)(?<end></FAIL>)");
        public static string GetValidateByMetafierResultWithoutHtmlTags(string validateByMetafierResult)
        {
            if (validateByMetafierResult.IsNullOrEmpty(true)) return validateByMetafierResult;

            // Each match is replaced by its inner text only, e.g. "<WARNING>low level</WARNING>
            // ok" becomes "low level ok".
            return regexValidateByMetafierResult.Replace(validateByMetafierResult, 
                (m) => m.Groups["value"].Value);
        }

        public void FirstShotFrameOffsetNotStartWithZeroPrompt(AXPlayerController axPlayerController)
        {
            if (!axPlayerController.isGUIMode()) return;
            // The property pattern both rejects null and unwraps the long; a first shot starting
            // at 0 needs no correction.
            if (FirstShotFrameOffset is not { } firstShotFrameOffset) return;
            if (firstShotFrameOffset == 0) return;

            // xml@In の先頭が 0 じゃない場合
            // → ユーザーに補正を問うメッセージ

            var msg = string.Format(CommonControls.resources.Strings.DolbyVisionMetadata_FrameOffsetIsNonZeroWarning_MessageBoxContent, firstShotFrameOffset);
            Application.Current.Dispatcher.Invoke(() =>
            {
                var msgTitle = resources.Strings.DolbyVisionMetadata_FrameOffsetIsNonZeroWarning_MessageBoxTitle;

                var dialog = new CustomMessageBox();
                dialog.Title = msgTitle;
                dialog.Content = new TextBlock()
                {
                    Text = msg,
                    Margin = new Thickness(0, 0, 0, 20),
                    TextWrapping = TextWrapping.Wrap
                };

                dialog.Width = 400;
                dialog.SizeToContent = SizeToContent.Height;
                dialog.icon = MessageBoxImage.Exclamation;
                dialog.button = MessageBoxButton.OKCancel;
                dialog.TEXT_Okay = CommonControls.resources.Strings.Yes;
                dialog.TEXT_Cancel = CommonControls.resources.Strings.No;
                dialog.Owner = axPlayerController.mainWindowAsOwner;
                dialog.CanMaximize = false;
                dialog.CanMinimize = false;

	            // GUI mode is checked again before showing. The OK and Cancel buttons carry the
	            // Yes and No texts, so only Yes stores the offset: a first In of 86400 sets
	            // AdjustedFrameOffset to 86400, while No leaves it unchanged.
	            if (axPlayerController.isGUIMode() && dialog.ShowDialog() == MessageBoxResult.OK)
                {
                    AdjustedFrameOffset = firstShotFrameOffset;
                }
            });
        }

        public void ConvertForNotMatchFrameRatePrompt(AXPlayerController axPlayerController)
        {
            if (DolbyVisionEachDatas.IsNullOrEmpty()) return;

            var currentFrameRate = axPlayerController.FrameRate;

            // A single entry whose FrameRate differs from the player's current rate is enough to
            // ask.
            var isFrameRateNotMatched = DolbyVisionEachDatas.Any(d => d.FrameRate != currentFrameRate);
            // GUI mode is read from AXPlayerController.Instance() here; without it nothing is
            // asked and no entry is marked.
            if (isFrameRateNotMatched && AXPlayerController.Instance().isGUIMode())
            {
                // Stays null when the dialog is not shown; Invoke is synchronous, so the answer is
                // set before the check below.
                MessageBoxResult? mrs = null;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    mrs = MessageBox.Show(axPlayerController.mainWindowAsOwner,
                        CommonControls.resources.Strings.DolbyVisionFrameRateNotMatched_PromptConvertFrameRate_MessageBoxContent,
                        CommonControls.resources.Strings.DolbyVisionFrameRateNotMatched_PromptConvertFrameRate_MessageBoxTitle,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning
                        );
                });

                if (mrs == MessageBoxResult.Yes)
                {
                    // Marks every entry, not only the mismatched ones; the list instance is
                    // unchanged, so no change event for DolbyVisionEachDatas is raised here.
                    DolbyVisionEachDatas.ForEach(d => d.ConvertForNotMatchFrameRate = true);
                }
            }
        }
    }
}
