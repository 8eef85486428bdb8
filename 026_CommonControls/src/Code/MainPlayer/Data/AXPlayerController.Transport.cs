/*
 * Implements the player's transport commands. These cover timecode search, conversion between
 * frame numbers and regular or control timecode, jog, variable-speed and shuttle play, and
 * repeated-press fast forward and rewind. It also handles custom frame steps and seeking helpers,
 * and loads side files (metadata XML and external subtitles) for the current asset package. Jog,
 * Var and Shuttle cancel any cue, then either start playback through Play or change speed and
 * slowMode on the running player, and vtrStatus records the resulting mode. GoToPosition and the
 * step methods only act on a loaded, paused player, so Search and the seek helpers pause first.
 * Rewind and Forward also relay the command to the sync host when instanceSyncManager is set, and
 * step sizes and the control timecode offset are read from application settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using CommonClass.Applications;
using CommonClass.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using WCFService;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController : AXPlayerWrapper
    {
        private bool _UseSearchWithErrorPrompt;
        /// <summary>
        /// Raises a property change only when the value actually changes. SearchWithErrorPrompt
        /// sets it to true before searching, and it is not reset here.
        /// </summary>
        public bool UseSearchWithErrorPrompt {
            get { return _UseSearchWithErrorPrompt; }
            set {
                if (_UseSearchWithErrorPrompt == value) return;

                _UseSearchWithErrorPrompt = value;
                OnPropertyChanged(nameof(UseSearchWithErrorPrompt));
            }
        }

        /// <summary>
        /// The flag is set before Search runs, so its property change is raised before any seeking
        /// starts.
        /// </summary>
        public void SearchWithErrorPrompt(short nHH, short nMM, short nSS, short nFF, SearchTC_Mode mode, long? frame = null) {
            UseSearchWithErrorPrompt = true;

            Search(nHH, nMM, nSS, nFF, mode, frame);
        }

        public void Search(short nHH, short nMM, short nSS, short nFF, SearchTC_Mode mode, long? frame = null) {
            // A call while vtrStatus is Searching is dropped. This includes the time after a
            // non-blocking search that returned a positive result, because that path does not set
            // SearchFinished here.
            if (vtrStatus == VTRStatus.Searching)
                return;

            // A stopped player is started and then paused below, since GoToPosition only moves a
            // loaded, paused player.
            if (playState == PlayState.Stop) {
                Play(1, 1);
            }

            Pause();

            if (mode == SearchTC_Mode.TCR_NON_BLOCKING ||
                mode == SearchTC_Mode.CTC_NON_BLOCKING || mode == SearchTC_Mode.TIME_NON_BLOCKING) {
                vtrStatus = VTRStatus.Searching;

                //对用户界面显示出来的时间码进行搜索
                if (SearchTC_ForCurrentDisplay(nHH, nMM, nSS, nFF, mode) <= 0) {
                    // Zero or a negative value means no frame was found for the typed timecode, so
                    // the search ends here. On a positive result vtrStatus stays Searching.
                    vtrStatus = VTRStatus.SearchFinished;
                    return;
                }

            } else if (mode == SearchTC_Mode.FRAME) {
                // In FRAME mode the timecode fields are ignored and only frame counts. A null
                // frame leaves the player paused where it was.
                if (frame != null) {
                    vtrStatus = VTRStatus.Searching;
                    GoToPosition((long)frame);
                    vtrStatus = VTRStatus.SearchFinished;
                    return;
                }

            } else if (mode == SearchTC_Mode.TCR_BLOCKING || mode == SearchTC_Mode.CTC_BLOCKING ||
                        mode == SearchTC_Mode.TIME_BLOCKING) {
                vtrStatus = VTRStatus.Searching;
                // SearchTC returns the frame directly. A negative value means not found, so the
                // position is kept, but the status still becomes SearchFinished.
                long rframe = SearchTC(nHH, nMM, nSS, nFF, mode);

                if (rframe >= 0)
                    GoToPosition(rframe);
                vtrStatus = VTRStatus.SearchFinished;
            }
        }

        /// <summary>
        /// Parses "HH:MM:SS:FF", so "01:02:03:04" gives 1, 2, 3, 4. A string that does not split
        /// into exactly four parts on ':' returns null, which rejects a ';' separator. A
        /// non-numeric or out-of-range part makes Convert.ToInt16 throw.
        /// </summary>
        public long? GetFrameNoBySearch(SearchTC_Mode mode, string value) {
            string[] arr = value.Split(':');
            if (arr.Length != 4) return null;
            return GetFrameNoBySearch(Convert.ToInt16(arr[0]), Convert.ToInt16(arr[1]),
                Convert.ToInt16(arr[2]), Convert.ToInt16(arr[3]), mode);
        }

        /// <summary>
        /// Resolves a timecode to a frame without moving the player. Only the three non-blocking
        /// modes are handled, and blocking or FRAME modes return null. Any result of zero or less
        /// also returns null, so frame 0 comes back as null too.
        /// </summary>
        public long? GetFrameNoBySearch(short nHH, short nMM, short nSS, short nFF, SearchTC_Mode mode) {
            if (mode == SearchTC_Mode.TCR_NON_BLOCKING ||
                mode == SearchTC_Mode.CTC_NON_BLOCKING || mode == SearchTC_Mode.TIME_NON_BLOCKING) {
                long rframe = SearchTC_ForCurrentDisplay(nHH, nMM, nSS, nFF, mode);
                if (rframe <= 0)
                    return null;
                else
                    return rframe;
            }

            return null;
        }

        /// <summary>
        /// Pure arithmetic with the clip's FrameRate and startTimecode, so no search is sent to the
        /// player.
        /// </summary>
        public long? GetFrameNoFromTimecodeByCalculation(string timecodeStr) {
            var tcr = IXVELIO.Video.TimecodeData.ParseFromString(timecodeStr);
            return GetFrameNoFromTimecodeByCalculation(tcr);
        }

        public long? GetFrameNoFromTimecodeByCalculation(IXVELIO.Video.TimecodeData tcr) {
            return IXVELIO.Video.VideoHelper.GetFrameFromTimecode(
                tcr, FrameRate,
                this.startTimecode);
        }

        /// <summary>
        /// Frame-to-timecode counterpart of GetFrameNoFromTimecodeByCalculation, using the same
        /// FrameRate and startTimecode plus the drop-frame flag.
        /// </summary>
        public string GetCurrentTimecodeString_ForCurrentDisplay_ByCalculation(long position) {
            return IXVELIO.Video.VideoHelper.GetTimecodeStringFromFrame(position, FrameRate, isDropFrame, startTimecode);
        }

        /// <summary>
        /// Builds the control timecode shown for a frame. The frame becomes a zero-based timecode
        /// (null start), and then the controlTimeCodeStart offset is added: frames via
        /// AddFramesToTimecode so they carry at the frame rate, seconds and minutes by hand with a
        /// carry of one. Example at 25 fps: 00:00:50:10 with offset 01:00:20:05 becomes
        /// 00:00:50:15. Seconds 50+20=70 give 10 and carry a minute, so the result is 01:01:10:15.
        /// </summary>
        public IXVELIO.Video.TimecodeData GetCurrentControlTimecodeString_ForCurrentDisplay_ByCalculation(long position) {
            var ctcValue = AppSettingsManager.Instance.data.playback.controlTimeCodeStart;

            string strTimecode = IXVELIO.Video.VideoHelper.GetTimecodeStringFromFrame(position, FrameRate, isDropFrame, null);
            strTimecode = IXVELIO.Util.VideoMaths.AddFramesToTimecode(ctcValue.frame, strTimecode, FrameRate);

            var tcrbtw = IXVELIO.Video.TimecodeData.ParseFromString(strTimecode);
            // A string that cannot be parsed yields null, which is returned as is.
            if (tcrbtw != null) {
                //修正 sec帧
                int min = 0;
                int hour = 0;
                int nextVal = tcrbtw.seconds + ctcValue.sec;
                // Only a single carry is taken, which covers sums up to 119.
                if (nextVal >= 60) {
                    //min
                    min++;
                    nextVal -= 60;
                }
                min = min + tcrbtw.minutes + ctcValue.min;
                if (min >= 60) {
                    //hour
                    hour++;
                    min -= 60;
                }
                // Hours are not wrapped at 24, so a large offset can give 24 or more.
                hour = hour + tcrbtw.hours + ctcValue.hour;
                tcrbtw.hours = hour;
                tcrbtw.minutes = min;
                tcrbtw.seconds = nextVal;

            }

            return tcrbtw;
        }

        /// <summary>
        /// Inverse of GetCurrentControlTimecodeString_ForCurrentDisplay_ByCalculation. It subtracts
        /// controlTimeCodeStart (frames via a negated AddFramesToTimecode, then seconds and minutes
        /// with a borrow of one) and converts with no start timecode. Tracing back the earlier
        /// example: 01:01:10:15 minus 5 frames is 01:01:10:10. Seconds 10-20 borrow to 50, minutes
        /// -1+1-0 give 0 and hours 1-1 give 0, so the result is 00:00:50:10.
        /// </summary>
        public long? GetFrameNoFromControlTimecodeByCalculation(IXVELIO.Video.TimecodeData ctc) {
            var ctcValue = AppSettingsManager.Instance.data.playback.controlTimeCodeStart;

            string strTimecode = ctc.getDisplayString;
            strTimecode = IXVELIO.Util.VideoMaths.AddFramesToTimecode(-1 * ctcValue.frame, strTimecode, FrameRate);

            var tcrbtw = IXVELIO.Video.TimecodeData.ParseFromString(strTimecode);
            // An adjusted string that cannot be parsed gives null instead of a frame.
            if (tcrbtw == null)
                return null;

            int min = 0;
            int hour = 0;
            int nextVal = tcrbtw.seconds - ctcValue.sec;
            if (nextVal < 0) {
                //min
                min--;
                nextVal += 60;
            }
            min = min + tcrbtw.minutes - ctcValue.min;
            if (min < 0) {
                //hour
                hour--;
                min += 60;
            }
            // A control timecode earlier than the offset leaves hours negative, and that value is
            // passed on as is.
            hour = hour + tcrbtw.hours - ctcValue.hour;
            tcrbtw.hours = hour;
            tcrbtw.minutes = min;
            tcrbtw.seconds = nextVal;

            return IXVELIO.Video.VideoHelper.GetFrameFromTimecode(tcrbtw, FrameRate, null);
        }

        /// <summary>
        /// Cues in the numbering the display currently uses: control timecode in CTC mode,
        /// otherwise regular timecode. Either way it goes through a non-blocking search.
        /// </summary>
        public void Cue(short nHH, short nMM, short nSS, short nFF) {
            SearchTC_Mode mode = positionDisplayMode == PositionDisplayMode.CTC ? SearchTC_Mode.CTC_NON_BLOCKING : SearchTC_Mode.TCR_NON_BLOCKING;
            Search(nHH, nMM, nSS, nFF, mode);
        }

        /// <summary>
        /// Turns remote jog input into whole-frame moves. Each step is scaled by jogSensitivity
        /// percent and added to jogAccumulator. Once the total reaches one frame it is capped at
        /// maxJogFrames, rounded and jogged, and whatever JogFrames did not cover is kept. Example:
        /// sensitivity 50 with step 3 adds 1.5, which rounds to 2 frames; if JogFrames moves both,
        /// the accumulator returns to 0. Amounts under one frame keep building across calls.
        /// </summary>
        public void JogRemote(double step, bool isForward = true) {
            CancelCue();
            if (isPlaying)
                Pause();

            vtrStatus = VTRStatus.JogStill;

            double sensitivity = jogSensitivity / 100.0;
            step *= sensitivity;
            jogAccumulator += step;
            if (jogAccumulator >= 1) {
                if (jogAccumulator > maxJogFrames)
                    jogAccumulator = maxJogFrames;

                // The cast rounds the magnitude first, and the direction sign is applied
                // afterwards.
                int frames = (int)(jogAccumulator + 0.5) * (isForward ? 1 : -1);
                int jogged = JogFrames(frames);
                jogAccumulator = Math.Abs(frames - jogged);
            }

            if (step == 0)
                jogAccumulatorCountdown = 2;
        }

        /// <summary>
        /// Derives a jog step from how fast jog commands arrive. Time since the previous call is
        /// counted in 150000-tick (15 ms) units, capped at maxJogFrames - 1 and subtracted from
        /// maxJogFrames, so the step runs from 1 to maxJogFrames and rapid presses jump further.
        /// With maxJogFrames of 10, a 45 ms gap gives 3 units and a step of 7. Each call resets
        /// JogPrevTime to now.
        /// </summary>
        int GetStepByJogTimeTicks() {
            long elapsed = (DateTime.UtcNow.Ticks - JogPrevTime) / 150000;
            if (elapsed >= maxJogFrames)
                elapsed = maxJogFrames - 1;

            JogPrevTime = DateTime.UtcNow.Ticks;
            return maxJogFrames - (int)elapsed;
        }

        /// <summary>
        /// Shows the player and cancels any cue even when it then returns because the player is not
        /// paused. Without an explicit step, the size comes from GetStepByJogTimeTicks. The status
        /// reads JogReverse only while JogFrames runs.
        /// </summary>
        void JogRewind(int? step = null) {
            OnShowPlayer(new ShowPlayerEventArgs { show = true });
            CancelCue();
            if (playState != PlayState.Pause)
                return;

            vtrStatus = VTRStatus.JogReverse;
            if (step == null)
                step = GetStepByJogTimeTicks();

            JogFrames(step.Value * -1);
            vtrStatus = VTRStatus.JogStill;
        }

        /// <summary>
        /// Mirror of JogRewind moving forward. Here the status switches to JogForward after the
        /// step size is worked out.
        /// </summary>
        void JogForward(int? step = null) {
            OnShowPlayer(new ShowPlayerEventArgs { show = true });
            CancelCue();
            if (playState != PlayState.Pause)
                return;

            if (step == null)
                step = GetStepByJogTimeTicks();

            vtrStatus = VTRStatus.JogForward;
            JogFrames(step.Value);
            vtrStatus = VTRStatus.JogStill;
        }

        /// <summary>
        /// Maps a signed speed fraction to a slow-motion divisor. Zero pauses and sets VarStill.
        /// Otherwise the sign picks the direction, and the magnitude in percent picks the first
        /// threshold reached: 100 gives 1, 50 gives 2, 25 gives 4, 12.5 gives 8, lower gives 16.
        /// Example: -0.3 is -30 percent, reverse, and 30 reaches 25, so slow mode 4. Anything above
        /// 100 percent still maps to 1.
        /// </summary>
        public void Var(double inSpeed) {
            CancelCue();
            var slowModes = new Dictionary<int, double> { { 1, 100 }, { 2, 50 }, { 4, 25 }, { 8, 12.5 }, { 16, 0 } };
            double percent = inSpeed * 100;
            int slowModeValue = 0;

            if (percent == 0) {
                if (isPlaying)
                    Pause();
                vtrStatus = VTRStatus.VarStill;
                return;
            }

            bool isReverse = percent < 0;
            vtrStatus = isReverse ? VTRStatus.VarReverse : VTRStatus.VarForward;

            // The search relies on the entries enumerating in the listed order, largest threshold
            // first. The final 0 threshold catches every remaining positive percentage.
            foreach (var pair in slowModes) {
                double threshold = pair.Value;
                if (percent * (isReverse ? -1 : 1) >= threshold) {
                    slowModeValue = pair.Key;
                    break;
                }
            }

            // From stop, pause or normal play a new slow playback is started. In any other state
            // only the slow mode of the running player is changed.
            if (playState == PlayState.Stop || playState == PlayState.Pause || playState == PlayState.PlayNormal) {
                PlayInSlowMode(slowModeValue, isReverse);
            } else {
                SetSlowMode(slowModeValue, isReverse);
            }

            // Set again after the play calls, so the final status is VarForward or VarReverse even
            // if those calls changed vtrStatus.
            vtrStatus = isReverse ? VTRStatus.VarReverse : VTRStatus.VarForward;
        }

        /// <summary>
        /// Rounds the input to an integer speed and snaps its magnitude down to an allowed shuttle
        /// speed. A magnitude below 2 becomes 1; otherwise it takes the largest of 48, 32, 24, 16,
        /// 8, 4, 2 not above it. Examples: 30 gives 24, -5 gives -4, 100 gives 48, and 0.4 rounds
        /// to 0 and pauses.
        /// </summary>
        public void Shuttle(double inSpeed) {
            CancelCue();
            int shuttleSpeed = (int)Math.Round(inSpeed);

            if (shuttleSpeed == 0) {
                if (isPlaying)
                    Pause();
                vtrStatus = VTRStatus.ShuttleStill;
                return;
            }

            var speeds = new List<int> { 48, 32, 24, 16, 8, 4, 2 };
            int absSpeed = Math.Abs(shuttleSpeed);
            int sign = Math.Sign(shuttleSpeed);

            if (absSpeed < 2) {
                shuttleSpeed = sign;
            } else {
                foreach (int s in speeds) {
                    if (absSpeed >= s) {
                        shuttleSpeed = s * sign;
                        break;
                    }
                }
            }

            if (shuttleSpeed >= 1) {
                PlayAndForwardOrStepForward(shuttleSpeed);
                vtrStatus = VTRStatus.ShuttleForward;
                return;
            }

            if (shuttleSpeed <= -1) {
                PlayAndRewindOrStepRewind(shuttleSpeed);
                vtrStatus = VTRStatus.ShuttleReverse;
            }
        }

        /// <summary>将改快进变速播放。
        /// 如果inSpeed相同且正在播放，则会保持当前进度
        /// 如果是暂停状态，那么快进会以给定参数开始播放
        /// </summary>
        public void PlayAndRewindOrStepRewind(int inSpeed) {
            // A loaded player that is not playing starts at inSpeed with slow mode 1. Otherwise an
            // unchanged speed is ignored. A new speed resets slow mode to 1 and goes to
            // RewindOrStepRewind, which jogs instead when the player is paused.
            if (isLoadedAndNotPlaying) {
                Play(inSpeed, 1, false);
            } else {
                if (inSpeed == this.speed)
                    return;

                slowMode = 1;
                RewindOrStepRewind(inSpeed);
            }
        }

        /// <summary>
        /// Forward counterpart of PlayAndRewindOrStepRewind with the same rules.
        /// </summary>
        public void PlayAndForwardOrStepForward(int inSpeed) {
            if (isLoadedAndNotPlaying) {
                Play(inSpeed, 1, false);
            } else {
                if (inSpeed == this.speed)
                    return;

                slowMode = 1;
                ForwardOrStepForward(inSpeed);
            }
        }

        /// <summary>
        /// When paused, inSpeed is ignored and one backward jog step, sized by
        /// GetStepByJogTimeTicks, is taken. Otherwise Rewind applies the speed.
        /// </summary>
        public void RewindOrStepRewind(int? inSpeed = null) {
            if (playState == PlayState.Pause)
                JogRewind();
            else
                Rewind(inSpeed);
        }

        /// <summary>
        /// When paused, inSpeed is ignored and one forward jog step is taken; otherwise Forward
        /// applies the speed.
        /// </summary>
        public void ForwardOrStepForward(int? inSpeed = null) {
            if (playState == PlayState.Pause)
                JogForward();
            else
                Forward(inSpeed);
        }

        /// <summary>
        /// Repeated-press rewind. Without an explicit speed, forward motion switches to -1 and each
        /// further call doubles the reverse speed (-1, -2, -4 … -64), then it stays at -64; an
        /// explicit inSpeed is used as given. In slow mode the divisor is halved instead (8 to 4,
        /// never below 2), and a forward slow play flips to reverse at divisor 16.
        /// </summary>
        public void Rewind(int? inSpeed = null) {
            if (isLoaded == false) return;

            // The same command, with the original inSpeed, is relayed to the sync host before
            // local handling.
            if (instanceSyncManager != null) {
                instanceSyncManager.host.DoAction((service) => {
                    service.Rewind(inSpeed);
                });
            }

            int inSlowMode = slowMode;
            int myspeed = speed;

            // When not playing, speed and slow mode are treated as 1, so a rewind without a speed
            // starts at -1.
            if (isPlaying == false) {
                inSlowMode = 1;
                myspeed = 1;
            }

            if (isInSlowMode) {
                /// 相当于FCP X里的J/L逻辑，*/-16是直接播放固定速率，就跟退出慢放一样，非特殊情况不调用
                int inSlowSpeed = inSlowMode / 2;
                if (inSlowSpeed < 2)
                    inSlowSpeed = 2;

                if (myspeed > 0) {
                    myspeed = -1;
                    inSlowSpeed = 16;
                }

                inSlowMode = inSlowSpeed;
            } else {
                if (inSpeed == null) {
                    /// 相当于FCP X里的J/L/K逻辑，*2是下限双倍，~1/-64是下限是-64倍，>1/2是直接播放固定速率
                    if (myspeed > 0) {
                        myspeed = -1;
                    } else if (myspeed > -64) {
                        myspeed *= 2;
                    }
                }
                else {
                    myspeed = (int)inSpeed;
                }
            }
            
            // A player that is not playing is started through Play with the computed values. A
            // playing one has its cue cancelled and speed and slowMode assigned directly.
            if (isPlaying == false) {
                Play(myspeed, inSlowMode, true);
            } else {
                CancelCue();
                this.speed = myspeed;
                this.slowMode = inSlowMode;
            }

            // Outside slow mode the status becomes FastRewind and a playState property change is
            // raised explicitly.
            if (!isInSlowMode) {
                vtrStatus = VTRStatus.FastRewind;
                base.OnPropertyChanged("playState");
            }
        }

        /// <summary>
        /// Forward counterpart of Rewind. Without a speed, anything at or below 1, reverse
        /// included, jumps to 2, and further calls double it up to 64. In slow mode the divisor is
        /// halved down to 2, and a reverse slow play flips to forward speed 1 at divisor 16.
        /// </summary>
        public void Forward(int? inSpeed = null) {
            if (isLoaded == false) return;

            if (instanceSyncManager != null) {
                instanceSyncManager.host.DoAction((service) => {
                    service.Forward(inSpeed);
                });
            }

            int inSlowMode = slowMode;
            int myspeed = speed;

            if (isPlaying == false) {
                inSlowMode = 1;
                myspeed = 1;
            }

            // Unlike Rewind, a player that is not playing is first started at normal speed before
            // the new speed is worked out. The local speed was already reset to 1, so a bare
            // Forward from stop goes to 2.
            if (isPlaying == false) {
                Play(1, 1, true);
            }
            CancelCue();

            if (isInSlowMode) {
                /// 相当于FCP X里的J/L逻辑，*/-16是直接播放固定速率，就跟退出慢放一样，非特殊情况不调用
                int inSlowSpeed = inSlowMode / 2;
                if (inSlowSpeed < 2)
                    inSlowSpeed = 2;

                if (myspeed < 0) {
                    myspeed = 1;
                    inSlowSpeed = 16;
                }

                inSlowMode = inSlowSpeed;
            }
            else {
                if (inSpeed == null) {
                    /// 相当于FCP X里的J/L/K逻辑，*2是下限双倍，~/64下限是64倍，>=1是直接播放固定速率
                    if (myspeed <= 1) {
                        myspeed = 2;
                       
                    } else if (myspeed < 64) {
                        myspeed *= 2;
                    }
                }
                else {
                    myspeed = (int)inSpeed;
                }
            }

            if (isPlaying == false) {
                Play(myspeed, inSlowMode, true);
            } else {
                CancelCue();

                this.speed = myspeed;
                this.slowMode = inSlowMode;
            }

            if (!isInSlowMode) {
                vtrStatus = VTRStatus.FastForward;
                base.OnPropertyChanged("playState");
            }
        }

        /// <summary>
        /// Loaded players that are not stopped are paused first, which StepRewind needs. Steps
        /// larger than maxJogFrames move currentPosition directly by the full count; smaller steps
        /// jog. A null step compares as not greater, so it takes the jog path with a time-derived
        /// size.
        /// </summary>
        public void StepRewindAuto(int? step = null) {
            if (isLoadedAndNotStopped)
                Pause();
            if (step > maxJogFrames) {
                currentPosition -= step.Value;
            } else {
                StepRewind(step);
            }
        }

        /// <summary>
        /// 以step帧单位手动倒退
        /// </summary>
        public void StepRewind(int? step = null) {
            // Requires a loaded, paused player. StepRewindAuto pauses first to meet this.
            if (!isLoadedAndPause) return;

            CancelCue();
            JogRewind(step);
        }

        /// <summary>
        /// Forward mirror of StepRewindAuto: large steps move currentPosition directly, others jog
        /// through StepForward.
        /// </summary>
        public void StepForwardAuto(int? step = null) {
            if (isLoadedAndNotStopped)
                Pause();
            if (step > maxJogFrames) {
                currentPosition += step.Value;
            } else {
                StepForward(step);
            }
        }

        /// <summary>
        /// 以step帧单位手动快进
        /// </summary>
        public void StepForward(int? step = null) {
            if (!isLoadedAndPause) return;

            CancelCue();
            JogForward(step);
        }

        /// <summary>
        /// Turns a custom step setting into a frame count. FRAME mode returns frameValue as is.
        /// TIME mode converts milliseconds to seconds (2000 ms becomes 2.0) and then to frames at
        /// FrameRate, truncated to int. A null setting, a TIME setting without a value, or any
        /// other mode gives null, which callers treat as no step.
        /// </summary>
        int? GetActualStep(StepJogCustomParam param) {
            if (param == null)
                return null;
            if (param.mode == StepJogCustomParam.Mode.FRAME)
                 return param.frameValue;
            else if (param.mode == StepJogCustomParam.Mode.TIME) {
                if (!param.timeValueInMilliSeconds.HasValue)
                    return null;
                // frame rate计算
                return (int)IXVELIO.Util.VideoMaths.GetFrameNoFromTimeInSeconds(param.timeValueInMilliSeconds.Value / 1000.0, FrameRate);
            }
            return null;
            
        }

        /// <summary>
        /// GENERAL.STEP快捷键专用
        /// </summary>
        public void StepRewind_Custom1() {
            // The rewind and forward shortcuts share the stepCustom1 to stepCustom3 slots, so each
            // slot steps the same amount in both directions. A setting that yields no step does
            // nothing.
            var param = AppSettingsManager.Instance.data.general.stepCustom1;

            int? step = GetActualStep(param);
            if (step == null)
                return;

            StepRewindAuto(step);
        }

        public void StepRewind_Custom2() {
            // Same as StepRewind_Custom1, using the second slot.
            var param = AppSettingsManager.Instance.data.general.stepCustom2;

            int? step = GetActualStep(param);
            if (step == null)
                return;

            StepRewindAuto(step);
        }

        public void StepRewind_Custom3() {
            var param = AppSettingsManager.Instance.data.general.stepCustom3;

            int? step = GetActualStep(param);
            if (step == null)
                return;

            StepRewindAuto(step);
        }

        /// <summary>
        /// Forward counterpart, reading the same first slot as StepRewind_Custom1.
        /// </summary>
        public void StepForward_Custom1() {
            var param = AppSettingsManager.Instance.data.general.stepCustom1;

            int? step = GetActualStep(param);
            if (step == null)
                return;

            StepForwardAuto(step);
        }

        public void StepForward_Custom2() {
            var param = AppSettingsManager.Instance.data.general.stepCustom2;

            int? step = GetActualStep(param);
            if (step == null)
                return;

            StepForwardAuto(step);
        }

        public void StepForward_Custom3() {
            var param = AppSettingsManager.Instance.data.general.stepCustom3;

            int? step = GetActualStep(param);
            if (step == null)
                return;

            StepForwardAuto(step);
        }
        /// <summary>
        /// After the base class flips the mode, the new value is written to playback settings and
        /// saved immediately.
        /// </summary>
        public override void ToggleInterlaceJogMode() {
            base.ToggleInterlaceJogMode();
            var st = AppSettingsManager.Instance.data;
            st.playback.interlaceJogMode = interlaceJogMode;
            st.Save();
        }
        #region 根据时间码或输入域搜索
        /// <summary>
        /// Searches by an "HH:MM:SS:FF" string with the same parsing as GetFrameNoBySearch. A
        /// string without exactly four parts is ignored without any report.
        /// </summary>
        public void SearchByTimeOrTimecodeString(SearchTC_Mode mode, string value) {
            string[] arr = value.Split(':');
            if (arr.Length != 4) return;
            Search(Convert.ToInt16(arr[0]), Convert.ToInt16(arr[1]),
                Convert.ToInt16(arr[2]), Convert.ToInt16(arr[3]), mode);
        }
        #endregion

        /// <summary>
        /// Seeks even from stop: a stopped player is started and paused. The position is assigned
        /// directly rather than through GoToPosition, so neither the paused check nor the
        /// show-player event applies. Playback resumes only if it was in normal play before the
        /// call and bResumePlayback is set; fast and slow modes are not restored.
        /// </summary>
        public void PlayIfStoppedAndGoToPosition(long pos, bool bResumePlayback = false) {
            var oldPlayState = playState;
            if (playState == PlayState.Stop) {
                Play(1, 1);
                Pause();
            }

            Pause();
            currentPosition = pos;

            if (oldPlayState == PlayState.PlayNormal && bResumePlayback) {
                Play(1, 1);
            }
        }

        public void PauseAndGoToPosition(long pos) {
            Pause();
            GoToPosition(pos);
        }

        /// <summary>
        /// Only a loaded, paused player is moved; otherwise nothing happens. The show-player event
        /// is raised through the UI dispatcher synchronously, so the position is set only after its
        /// handlers return, even when called from a worker thread.
        /// </summary>
        public void GoToPosition(long pos) {
            if (!isLoadedAndPause) return;
            Application.Current.Dispatcher.Invoke(() => {
                OnShowPlayer(new ShowPlayerEventArgs { show = true });
            });
            currentPosition = pos;
        }

        /// <summary>
        /// Blocks the caller while pumping UI messages with DoEvents until positionForTrack reports
        /// the requested frame. If 40 seconds pass first, it returns with no indication.
        /// </summary>
        public void PauseAndGoToPositionAndWaitItFinish(long pos) {
            PauseAndGoToPosition(pos);

            var start = DateTime.Now;
            //timeout 40s
            while (DateTime.Now.Subtract(start).TotalSeconds < 40) {
                IXVELIO.DataTypeHandle.ApplicationExtensions.DoEvents(Application.Current);
                if (positionForTrack == pos) break;
            }
        }

        /// <summary>
        /// Leaving slow mode also pauses. Entering it calls Var with 1 percent, which maps to
        /// forward slow mode 16.
        /// </summary>
        public void ToggleSlowMode() {
            if (isLoaded) {
                if (isInSlowMode) {
                    UnsetSlowMode();
                    Pause();
                } else {
                    Var(0.01);
                }
            }
        }

        /// <summary>
        ///载入相关杜比视界元数据文件，目前可以从现有作品包中加载杜比视界元数据文件，并加载杜比视界的 XML 文件
        /// </summary>
        /// <param name="assetPackage"></param>
        void LoadDolbyVisionMetadataFilesFromAssetPackage(AssetPackage assetPackage) {
            // The metadata XML is loaded only when there is a package and a manager, the package
            // allows such a file, and it has a path. The file is opened on the UI thread, and any
            // error messages it reports are joined by newlines and logged as a warning.
            if (assetPackage == null)
                return;

            if (dolbyVisionMgr == null)
                return;
            if (!assetPackage.canHaveDolbyVisionMetadataFile)
                return;
            string path = assetPackage?.dolbyVisionMetadataFilePath;
            if (path.IsNullOrEmpty())
                return;

            Application.Current.Dispatcher.Invoke(() => {
                try {
                    var ret = dolbyVisionMgr.OpenXMLFile(path);
                    if (ret != null) {
                        if (!ret.ErrMsgs.IsNullOrEmpty()) {
                            var errMsg = ret.ErrMsgs.sJoin(Environment.NewLine);
                            logHandler?.LogData(errMsg, Logger.LogState.WARNING);
                        }

                    }
                } catch (Exception) {

                }
            });
        }

        /// <summary>
        /// 自动加载相关联的文件
        /// </summary>
        void AutoLoadRelatedFiles() {
            encompassMgr.AutoLoadMetadataXMLFile(currentAssetPackage);
        }

        /// <summary>
        /// Finds subtitle files beside a single-video source and loads them. It runs only when the
        /// feature is enabled and both the preprocessing and auto-load settings are on. The current
        /// package must have isOpenedFromPackage false and at most one video, whose file and folder
        /// exist.
        /// </summary>
        void AutoLoadExternalSubtitleFiles(List<string> unresolvedSCCFiles,
            List<string> unresolvedPACFiles) {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.F1601_SubtitlePreProcessing))
                return;

            var data = AppSettingsManager.Instance.data;
            if (!data.subtitle.enableSubtitlePreProcessing)
                return;
            if (!data.subtitle.enableAutoLoadExternalSubtitleFiles)
                return;

            if (currentAssetPackage == null)
                return;
            if (currentAssetPackage.isOpenedFromPackage)
                return;

            if (currentAssetPackage.videos.Count > 1)
                return;

            var firstVideo = currentAssetPackage.videos.FirstOrDefault();
            if (firstVideo == null)
                return;

            string fullpath = firstVideo.path;
            if (fullpath.IsNullOrEmpty(false))
                return;
            if (!File.Exists(fullpath))
                return;


            var dir = new DirectoryInfo(Path.GetDirectoryName(fullpath));
            if (!dir.Exists)
                return;

            // Matches files in the same folder only that start with the video's base name and end
            // in each auto-load extension. If an extension is ".srt", a video clip.mov matches
            // clip.srt and clip.en.srt. Results follow the filter list's extension order, shortest
            // path first within each extension.
            var filename = Path.GetFileNameWithoutExtension(fullpath);
            var exts = CommonControls.Code.MainPlayer.ApplicationSettings.Config
                .FileDialogFilters.SUBTITLE_FORMATS_AUTOLOAD
                .SelectMany(f => f.exts);

            var files = exts.SelectMany(ext => dir.GetFiles(filename + "*" + ext, SearchOption.TopDirectoryOnly)
                    .Select(fi => fi.FullName)
                    .OrderBy(f => f.Length));


            // Files already listed as subtitles of the package are dropped, comparing full paths
            // without regard to case.
            var subtitleAssets = currentAssetPackage.subtitles;
            if (!subtitleAssets.IsNullOrEmpty()) {
                files = files.Where(f => !subtitleAssets.Any(s => String.Equals(s.path, f, StringComparison.OrdinalIgnoreCase)));
            }

            // files is a deferred query, so each enumeration of it lists the folder again.
            if (files.IsNullOrEmpty())
                return;

            if (subtitles != null) {
                // Reading happens on the UI thread, with the unresolved SCC and PAC lists passed
                // through to ReadExternalSubtitleFiles. ChangedSubtitles follows only if reading
                // does not throw.
                Application.Current.Dispatcher.Invoke(() => {
                    try {
                        subtitles.ReadExternalSubtitleFiles(files.ToList(), true, unresolvedSCCFiles, unresolvedPACFiles, false);

                        ChangedSubtitles();
                    } catch (Exception) {

                    }
                });
            }
        }

        /// <summary>
        /// Wraps one media file in a package holding a single video asset. Embedded audio and
        /// subtitle flags come from state settings, and subtitle preprocessing flags from
        /// application settings. A test pattern always has embedded subtitles and deep scan turned
        /// off.
        /// </summary>
        public AssetPackage CreateAssetPackageForSingleFile(string filepath, bool isTestPattern = false) {
            var st = StateSettingsManager.Instance.data;
            var st2 = AppSettingsManager.Instance.data;
            return new AssetPackage {
                openFilePath = filepath,
                videos = new System.Collections.ObjectModel.ObservableCollection<CommonClass.Data.AssetPackage.VideoAsset> {
                    new CommonClass.Data.AssetPackage.VideoAsset { path = filepath }
                },
                enableEmbeddedAudio = st.browseAssets.enableEmbeddedAudio,
                enableEmbeddedSubtitle = isTestPattern ? false : st.browseAssets.enableEmbeddedSubtitle,
                enableSubtitlePreProcessing = st2.subtitle.enableSubtitlePreProcessing,
                enableSubtitlePreProcessingForVideoSourceFile = st2.subtitle.enableSubtitlePreProcessingForVideoSourceFile,
                enableSubtitlesDeepScan = isTestPattern ? false : st2.subtitle.deepScan,

            };
        }

        /// <summary>
        /// 用状态设置来初始化作品包，在对话框设置中可以修改的那些东西
        /// </summary>
        /// <param name="assetPackage"></param>
        public void ApplyStateSettingsToAssetPackage(AssetPackage assetPackage) {
            // Copies only the three subtitle preprocessing flags from application settings onto an
            // existing package. The embedded audio and subtitle flags set by
            // CreateAssetPackageForSingleFile are left unchanged.
            var stateSettings = StateSettingsManager.Instance.data;
            var st = AppSettingsManager.Instance.data;
            assetPackage.enableSubtitlePreProcessing = st.subtitle.enableSubtitlePreProcessing;
            assetPackage.enableSubtitlePreProcessingForVideoSourceFile = st.subtitle.enableSubtitlePreProcessingForVideoSourceFile;
            assetPackage.enableSubtitlesDeepScan = st.subtitle.deepScan;
        }

    }
}
