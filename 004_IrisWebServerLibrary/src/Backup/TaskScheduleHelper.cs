/*
 * Manages a single Windows Task Scheduler task that runs a backup command. A BackupTaskSetting,
 * often deserialized from JSON, is checked and trimmed by Validate, which also derives Frequency
 * from the schedule text. ScheduleBackupTask then either removes the task when the setting is
 * disabled, or creates or rewrites it with one daily, weekly or monthly trigger and one exec
 * action. The public operations report through a Result rather than throwing: Success is set only
 * at the end of a completed path, and exception messages land in ErrMsg.
 */
using System;
using IrisDB;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

#pragma warning disable CA1416 // Validate platform compatibility

namespace IrisWebServerLibrary.Backup
{
    public class TaskScheduleHelper
    {
        /// <summary>
        /// Change-notifying settings bag. Each setter returns early when the value is unchanged, so
        /// OnPropertyChanged fires only on real changes. Strings are compared ordinally, so a
        /// difference only in letter case still counts as a change.
        /// </summary>
        public class BackupTaskSetting : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Values follow declaration order 0, 1, 2, which Validate relies on when it casts a
            /// name's array index to this enum.
            /// </summary>
            public enum ScheduleFrequency
            {
                DAILY = 0,
                WEEKLY,
                MONTHLY
            }

            private bool m_is_enabled;
            public bool is_enabled
            {
                get
                {
                    return m_is_enabled;
                }

                set
                {
                    if (m_is_enabled == value)
                    {
                        return;
                    }

                    m_is_enabled = value;
                    this.OnPropertyChanged(nameof(is_enabled));
                }
            }

            private string m_schedule;
            public string schedule
            {
                get
                {
                    return m_schedule;
                }

                set
                {
                    if (string.Equals(m_schedule, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    m_schedule = value;
                    this.OnPropertyChanged(nameof(schedule));
                }
            }

            private string m_time;
            public string time
            {
                get
                {
                    return m_time;
                }

                set
                {
                    if (string.Equals(m_time, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    m_time = value;
                    this.OnPropertyChanged(nameof(time));
                }
            }

            /// <summary>
            /// Nullable so that a frequency not yet derived can be told apart; Validate fills it
            /// from schedule and fails when it is still null.
            /// </summary>
            private ScheduleFrequency? m_Frequency;
            public ScheduleFrequency? Frequency
            {
                get
                {
                    return m_Frequency;
                }

                set
                {
                    if (m_Frequency == value)
                    {
                        return;
                    }

                    m_Frequency = value;
                    this.OnPropertyChanged(nameof(Frequency));
                }
            }

            /// <summary>
            /// Read only when a new task is registered; an existing task is saved with its current
            /// registration.
            /// </summary>
            private bool m_RunAsSystem;
            public bool RunAsSystem
            {
                get
                {
                    return m_RunAsSystem;
                }

                set
                {
                    if (m_RunAsSystem == value)
                    {
                        return;
                    }

                    m_RunAsSystem = value;
                    this.OnPropertyChanged(nameof(RunAsSystem));
                }
            }

            private string m_ActionPath;
            public string ActionPath
            {
                get
                {
                    return m_ActionPath;
                }

                set
                {
                    if (string.Equals(m_ActionPath, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    m_ActionPath = value;
                    this.OnPropertyChanged(nameof(ActionPath));
                }
            }

            /// <summary>
            /// Optional: Validate does not require it, and it is handed unchanged to the exec
            /// action.
            /// </summary>
            private string m_ActionArgs;
            public string ActionArgs
            {
                get
                {
                    return m_ActionArgs;
                }

                set
                {
                    if (string.Equals(m_ActionArgs, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    m_ActionArgs = value;
                    this.OnPropertyChanged(nameof(ActionArgs));
                }
            }

            /// <summary>
            /// Parse and validate the string values inside prior to use in schedule task
            /// </summary>
            /// <returns></returns>
            public bool Validate()
            {
                // A disabled setting passes without any other field being checked, since
                // ScheduleBackupTask then only uninstalls the task.
                if (!is_enabled)
                {
                    return true;
                }

                if (schedule.IsNullOrEmpty(true))
                {
                    return false;
                }
                // Trimming writes back through the setter, so Validate changes the setting itself
                // and may raise change notifications.
                schedule = schedule.Trim();

                if (time.IsNullOrEmpty(true))
                {
                    return false;
                }
                // Only presence is checked here. The time format is checked later by
                // TimeSpan.Parse in ScheduleBackupTask, and a failure there becomes an ErrMsg.
                time = time.Trim();

                if (ActionPath.IsNullOrEmpty(true))
                {
                    return false;
                }
                ActionPath = ActionPath.Trim();

                // This is 'should be' set upon user setting if is_enabled.
                string[] names = Enum.GetNames(typeof(ScheduleFrequency));
                // Case-insensitive name match. For example, schedule "weekly" matches index 1 and
                // gives Frequency = WEEKLY.
                for (int i = 0; i < names.Length; ++i)
                {
                    if (schedule.Equals(names[i], StringComparison.OrdinalIgnoreCase))
                    {
                        Frequency = (ScheduleFrequency)i;
                        break;
                    }
                }

                // Frequency stays null when no name matched, unless it already held a value, for
                // example one read from JSON.
                if (!Frequency.HasValue)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Outcome of a task operation: Success defaults to false, and ErrMsg stays null on
        /// success.
        /// </summary>
        public class Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }


        /// <summary>
        /// Task path relative to the scheduler root, including a folder segment; GetTask,
        /// DeleteTask and RegisterTaskDefinition all receive this full path.
        /// </summary>
        public const string TASK_NAME = @"DorsaDexIrisAdmin\DBBackup";

        /// <summary>
        /// It may not contain the same task path and folder structure (e.g. backup or restore)
        /// </summary>
        /// <returns></returns>
        public static Result UninstallBackupTask()
        {
            var retVal = new Result();
            try
            {
                // The using block disposes the scheduler connection on every path, including when
                // an exception is thrown.
                using (TaskService ts = new TaskService())
                {
                    // Check if task exists
                    if (ts.GetTask(TASK_NAME) != null)
                    {
                        // The task is deleted only when it is found, so removing a task that was
                        // never installed still reports Success.
                        ts.RootFolder.DeleteTask(TASK_NAME, true);
                    }

                    retVal.Success = true;
                }
            }
            catch (Exception e)
            {
                retVal.ErrMsg = e.Message;
            }

            return retVal;
        }

        /// <summary>
        /// Schedule a windows task to run backup action
        /// </summary>
        /// <returns></returns>
        public static Result ScheduleBackupTask(string settingInJSON)
        {
            var retVal = new Result();
            try
            {
                // A JSON "null" gives a null setting, which the overload turns into an error
                // message; malformed JSON throws and is caught below.
                var setting = JsonConvert.DeserializeObject<BackupTaskSetting>(settingInJSON);
                return ScheduleBackupTask(setting);
            }
            catch (Exception e)
            {
                retVal.ErrMsg = e.Message;
            }

            return retVal;
        }

        /// <summary>
        /// Maps a System.DayOfWeek to the scheduler's flags enum, for example Friday to
        /// DaysOfTheWeek.Friday.
        /// </summary>
        private static DaysOfTheWeek Convert_DayOfWeek_To_DaysOfTheWeek(DayOfWeek day)
        {
            // The default is the empty flags value, which is returned only for a day not listed
            // below.
            DaysOfTheWeek dates = default(DaysOfTheWeek);

            switch (day)
            {
                case DayOfWeek.Monday: 
                    dates = DaysOfTheWeek.Monday; 
                    break;

                case DayOfWeek.Tuesday:
                    dates = DaysOfTheWeek.Tuesday;
                    break;

                case DayOfWeek.Wednesday:
                    dates = DaysOfTheWeek.Wednesday;
                    break;

                case DayOfWeek.Thursday:
                    dates = DaysOfTheWeek.Thursday;
                    break;

                case DayOfWeek.Friday:
                    dates = DaysOfTheWeek.Friday;
                    break;

                case DayOfWeek.Saturday:
                    dates = DaysOfTheWeek.Saturday;
                    break;

                case DayOfWeek.Sunday:
                    dates = DaysOfTheWeek.Sunday;
                    break;
            }

            return dates;
        }


        /// <summary>
        /// Validates first. A disabled setting is delegated to UninstallBackupTask, and that Result
        /// is returned. Otherwise the method rewrites the existing task's triggers and action in
        /// place, or builds a new definition.
        /// </summary>
        public static Result ScheduleBackupTask(BackupTaskSetting setting)
        {
            var retVal = new Result();

            if (setting == null)
            {
                retVal.ErrMsg = "Fail to parse schedule setting.";
                return retVal;
            }

            if (!setting.Validate())
            {
                retVal.ErrMsg = "Fail to parse schedule setting. Possible missing / invalid values.";
                return retVal;
            }

            if (!setting.is_enabled)
            {
                retVal = UninstallBackupTask();
                return retVal;
            }

            try
            {
                using (TaskService ts = new TaskService())
                {
                    TaskDefinition td = null;
                    Task existingTask = ts.GetTask(TASK_NAME);
                    bool update = false;

                    // Check if existing task is same which and just need a update
                    if (existingTask != null)
                    {
                        // Reusing the existing definition keeps its other properties. Clearing
                        // triggers and actions first stops the old schedule and command from
                        // remaining next to the new ones.
                        update = true;
                        td = existingTask.Definition;
                        td.Triggers.Clear();
                        td.Actions.Clear();
                    }
                    else
                    {
                        td = ts.NewTask();
                    }

                    // New repetition pattern object
                    TimeSpan timeSpan = TimeSpan.Parse(setting.time);
                    RepetitionPattern rp = new RepetitionPattern(timeSpan, TimeSpan.Zero, false);

                    // Add timing trigger
                    var tSpan = TimeSpan.Parse(setting.time);
                    var now = DateTime.Now;
                    // The start boundary is today at the configured time of day. For example, time
                    // "02:30" gives today at 02:30:00; fractions of a second and any day part of
                    // the TimeSpan are dropped.
                    var value = new DateTime(now.Year, now.Month, now.Day, tSpan.Hours, tSpan.Minutes, tSpan.Seconds);

                    // Frequency is non-null here because Validate passed with is_enabled true.
                    switch (setting.Frequency)
                    {
                        case BackupTaskSetting.ScheduleFrequency.DAILY:
                            // Fires every 1 day from the start boundary.
                            td.Triggers.Add(new DailyTrigger(1)
                            {
                                StartBoundary = value
                            });
                            break;

                        case BackupTaskSetting.ScheduleFrequency.WEEKLY:
                            // Runs weekly on the weekday on which the schedule was saved; for
                            // example, saving on a Wednesday gives a Wednesday trigger. The Sunday
                            // passed to the constructor is overwritten by DaysOfWeek.
                            td.Triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1)
                            {
                                StartBoundary = value,
                                DaysOfWeek = Convert_DayOfWeek_To_DaysOfTheWeek(now.DayOfWeek)
                            });
                            break;

                        case BackupTaskSetting.ScheduleFrequency.MONTHLY:
                            // Fires on day 1 of every month, at the time of day taken from the
                            // start boundary.
                            td.Triggers.Add(new MonthlyTrigger(1, MonthsOfTheYear.AllMonths)
                            {
                                StartBoundary = value,
                            });
                            break;
                    }

                    // Add action
                    td.Actions.Add(setting.ActionPath, setting.ActionArgs);

                    // An existing task is saved with RegisterChanges, so RunAsSystem takes effect
                    // only when the task is first created.
                    if (update)
                    {
                        existingTask.RegisterChanges();
                    }
                    else if (setting.RunAsSystem)
                    {
                        // Registers the task under the SYSTEM account with S4U logon and no
                        // password.
                        ts.RootFolder.RegisterTaskDefinition(TASK_NAME, td, TaskCreation.CreateOrUpdate, @"SYSTEM", null, TaskLogonType.S4U);
                    }
                    else
                    {
                        ts.RootFolder.RegisterTaskDefinition(TASK_NAME, td);
                    }

                    retVal.Success = true;
                }
            }
            catch (Exception e)
            {
                // Time-parse errors and scheduler failures both end here, leaving Success false.
                retVal.ErrMsg = e.Message;
            }

            return retVal;
        }
    }
}
