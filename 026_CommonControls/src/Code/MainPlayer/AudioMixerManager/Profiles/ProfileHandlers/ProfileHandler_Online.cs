/*
 * Loads, saves, overwrites, removes and renames mixing profiles stored in the database for the
 * logged-in user, and keeps the owning ProfilesManager's ProfilesOnline and ProfilesOnlineGroup
 * collections in step with those changes. Each operation is a public synchronous method that
 * checks its input and the login state and then opens its own database instance. Save, remove and
 * rename run in a transaction that is committed only when the result's Success flag was set, and
 * rolled back otherwise. On success, the manager's collections are changed through the application
 * dispatcher. For each operation, the constructor also builds a task process that calls the method
 * under a cancellation token and reports the outcome as a TaskResult.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.Data;
using IrisDB;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfileHandlers
{
	public class ProfileHandler_Online
	{
		/// <summary>
		/// Owner whose ProfilesOnline and ProfilesOnlineGroup collections are changed after
		/// successful saves, removals and renames, and after database replies that a profile no
		/// longer exists.
		/// </summary>
		private ProfilesManager profilesManager { get; set; }

		public ProfileHandler_Online(ProfilesManager inProfilesManager)
		{
			this.profilesManager = inProfilesManager;

			// Each task process gets a lambda that captures this instance, so the task runs
			// against this handler and its profilesManager.
			loadTaskProcess = new LoadTaskProcess(
				(cancelToken) => { return this.LoadTask(cancelToken); }
			);
			saveNewProfileTaskProcess = new SaveNewProfileTaskProcess(
				(cancelToken, param) => { return this.SaveNewProfileTask(cancelToken, param); }
			);
			saveToProfileTaskProcess = new SaveToProfileTaskProcess(
				(cancelToken, param) => { return this.SaveToProfileTask(cancelToken, param); }
			);
			removeProfileTaskProcess = new RemoveProfileTaskProcess(
				(cancelToken, param) => { return this.RemoveProfileTask(cancelToken, param); }
			);
			renameProfileTaskProcess = new RenameProfileTaskProcess(
				(cancelToken, param) => { return this.RenameProfileTask(cancelToken, param); }
			);
		}

		#region Load
		public LoadTaskProcess loadTaskProcess { get; set; }
		/// <summary>
		/// Carries the two collections produced by Load. Each setter raises a change notification
		/// only when a different collection reference is assigned.
		/// </summary>
		public class LoadTaskResult : TaskResult
		{
			private ObservableCollection<MixingProfileOnline> profilesOnline;
			private ObservableCollection<MixingProfileOnlineGroup> profilesOnlineGroup;
			public ObservableCollection<MixingProfileOnline> ProfilesOnline
			{
				get
				{
					return this.profilesOnline;
				}
				set
				{
					if (object.Equals(this.profilesOnline, value))
					{
						return;
					}
					this.profilesOnline = value;
					this.OnPropertyChanged("ProfilesOnline");
				}
			}

			public ObservableCollection<MixingProfileOnlineGroup> ProfilesOnlineGroup
			{
				get
				{
					return this.profilesOnlineGroup;
				}
				set
				{
					if (object.Equals(this.profilesOnlineGroup, value))
					{
						return;
					}
					this.profilesOnlineGroup = value;
					this.OnPropertyChanged("ProfilesOnlineGroup");
				}
			}
		}
		public class LoadTaskProcess : TaskProcessWithSingleRun<LoadTaskResult>
		{
			public LoadTaskProcess(Func<CancellationToken, LoadTaskResult> inAction, Action<LoadTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{

			}
		}
		/// <summary>
		/// Runs Load and sets the status to fault when Load returns false. Cancellation is checked
		/// only after Load has finished and both collections are stored, so a cancel request does
		/// not stop the query itself.
		/// </summary>
		private LoadTaskResult LoadTask(CancellationToken cancelToken)
		{
			return TaskHelper.WrapperForTaskResult<LoadTaskResult>(
				rs =>
				{
					ObservableCollection<MixingProfileOnline> profilesOnline;
					ObservableCollection<MixingProfileOnlineGroup> profilesOnlineGroup;
					if (!Load(out profilesOnline, out profilesOnlineGroup))
					{
						rs.status = TaskResult.Status.fault;
						return;
					}
					rs.ProfilesOnline = profilesOnline;
					rs.ProfilesOnlineGroup = profilesOnlineGroup;

					cancelToken.ThrowIfCancellationRequested();
					rs.status = TaskResult.Status.success;
				}
			);
		}
		#endregion

		#region SaveNewProfile
		public SaveNewProfileTaskProcess saveNewProfileTaskProcess { get; set; }
		public class SaveNewProfileTaskResult : TaskResult
		{
			private ProfilesManager.SaveProfileResult saveProfileResult;
			public ProfilesManager.SaveProfileResult SaveProfileResult
			{
				get
				{
					return this.saveProfileResult;
				}
				set
				{
					if (EqualityComparer<ProfilesManager.SaveProfileResult>.Default.Equals(this.saveProfileResult, value))
					{
						return;
					}
					this.saveProfileResult = value;
					this.OnPropertyChanged("SaveProfileResult");
				}
			}
		}
		public class SaveNewProfileTaskProcess : TaskProcessWithSingleRun<SaveNewProfileTaskResult, SaveNewProfileParam>
		{
			public SaveNewProfileTaskProcess(Func<CancellationToken, SaveNewProfileParam, SaveNewProfileTaskResult> inAction, Action<SaveNewProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{

			}
		}
		/// <summary>
		/// The overwrite flag is passed unchanged to the database save call, which decides whether
		/// an existing entry is reused.
		/// </summary>
		public struct SaveNewProfileParam
		{
			public MixingProfile profile { get; set; }
			public bool overwrite { get; set; }
		}
		private SaveNewProfileTaskResult SaveNewProfileTask(CancellationToken cancelToken, SaveNewProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<SaveNewProfileTaskResult>(
				rs =>
				{
					// The save outcome, including failures such as SameNameExists, is stored in
					// the result while status is still set to success. The status means that the
					// task ran, so callers must read SaveProfileResult.Success or Error to know
					// whether anything was saved.
					rs.SaveProfileResult = SaveNewProfile(param.profile, param.overwrite);

					cancelToken.ThrowIfCancellationRequested();
					rs.status = TaskResult.Status.success;
				}
			);
		}
		#endregion

		#region SaveToProfile
		public SaveToProfileTaskProcess saveToProfileTaskProcess { get; set; }
		/// <summary>
		/// Same shape as SaveNewProfileTaskResult: the setter compares with the default equality
		/// comparer and raises a notification only on a change.
		/// </summary>
		public class SaveToProfileTaskResult : TaskResult
		{
			private ProfilesManager.SaveProfileResult saveProfileResult;
			public ProfilesManager.SaveProfileResult SaveProfileResult
			{
				get
				{
					return this.saveProfileResult;
				}
				set
				{
					if (EqualityComparer<ProfilesManager.SaveProfileResult>.Default.Equals(this.saveProfileResult, value))
					{
						return;
					}
					this.saveProfileResult = value;
					this.OnPropertyChanged("SaveProfileResult");
				}
			}
		}
		public class SaveToProfileTaskProcess : TaskProcessWithSingleRun<SaveToProfileTaskResult, SaveToProfileParam>
		{
			public SaveToProfileTaskProcess(Func<CancellationToken, SaveToProfileParam, SaveToProfileTaskResult> inAction, Action<SaveToProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{

			}
		}
		/// <summary>
		/// profile supplies the ID and name of the existing entry, and mixing is the track data
		/// written into it.
		/// </summary>
		public struct SaveToProfileParam
		{
			public MixingProfile profile { get; set; }
			public MixingTrack mixing { get; set; }
		}
		private SaveToProfileTaskResult SaveToProfileTask(CancellationToken cancelToken, SaveToProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<SaveToProfileTaskResult>(
				rs =>
				{
					// As in the other task wrappers, the status becomes success whatever error the
					// save itself reports.
					rs.SaveProfileResult = SaveToProfile(param.profile, param.mixing);

					cancelToken.ThrowIfCancellationRequested();
					rs.status = TaskResult.Status.success;
				}
			);
		}
		#endregion

		#region RemoveProfile
		public RemoveProfileTaskProcess removeProfileTaskProcess { get; set; }
		public class RemoveProfileTaskResult : TaskResult
		{
			private ProfilesManager.RemoveProfileResult removeProfileResult;
			public ProfilesManager.RemoveProfileResult RemoveProfileResult
			{
				get
				{
					return this.removeProfileResult;
				}
				set
				{
					if (EqualityComparer<ProfilesManager.RemoveProfileResult>.Default.Equals(this.removeProfileResult, value))
					{
						return;
					}
					this.removeProfileResult = value;
					this.OnPropertyChanged("RemoveProfileResult");
				}
			}
		}
		public class RemoveProfileTaskProcess : TaskProcessWithSingleRun<RemoveProfileTaskResult, RemoveProfileParam>
		{
			public RemoveProfileTaskProcess(Func<CancellationToken, RemoveProfileParam, RemoveProfileTaskResult> inAction, Action<RemoveProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{

			}
		}
		/// <summary>
		/// Every profile in the sequence must already have a database ID, or the whole removal is
		/// refused.
		/// </summary>
		public struct RemoveProfileParam
		{
			public IEnumerable<MixingProfile> profiles { get; set; }
		}
		private RemoveProfileTaskResult RemoveProfileTask(CancellationToken cancelToken, RemoveProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<RemoveProfileTaskResult>(
				rs =>
				{
					// The result carries the removal outcome, and the status is success even when
					// the removal failed.
					rs.RemoveProfileResult = RemoveProfile(param.profiles);

					cancelToken.ThrowIfCancellationRequested();
					rs.status = TaskResult.Status.success;
				}
			);
		}
		#endregion

		#region RenameProfile
		public RenameProfileTaskProcess renameProfileTaskProcess { get; set; }
		public class RenameProfileTaskResult : TaskResult
		{
			private ProfilesManager.RenameProfileResult renameProfileResult;
			public ProfilesManager.RenameProfileResult RenameProfileResult
			{
				get
				{
					return this.renameProfileResult;
				}
				set
				{
					if (EqualityComparer<ProfilesManager.RenameProfileResult>.Default.Equals(this.renameProfileResult, value))
					{
						return;
					}
					this.renameProfileResult = value;
					this.OnPropertyChanged("RenameProfileResult");
				}
			}
		}
		public class RenameProfileTaskProcess : TaskProcessWithSingleRun<RenameProfileTaskResult, RenameProfileParam>
		{
			public RenameProfileTaskProcess(Func<CancellationToken, RenameProfileParam, RenameProfileTaskResult> inAction, Action<RenameProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{

			}
		}
		/// <summary>
		/// description is the new name. It is trimmed by RenameProfile before use.
		/// </summary>
		public struct RenameProfileParam
		{
			public MixingProfile profile { get; set; }
			public string description { get; set; }
		}
		private RenameProfileTaskResult RenameProfileTask(CancellationToken cancelToken, RenameProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<RenameProfileTaskResult>(
				rs =>
				{
					// The rename outcome is carried in the result, separately from the task
					// status.
					rs.RenameProfileResult = RenameProfile(param.profile, param.description);

					cancelToken.ThrowIfCancellationRequested();
					rs.status = TaskResult.Status.success;
				}
			);
		}
		#endregion

		/// <summary>
		/// Both out values are null whenever this returns false, which happens when nobody is
		/// logged in or when any exception occurs while reading. No transaction is used here, and
		/// the connection is closed in finally whatever the outcome.
		/// </summary>
		public bool Load(out ObservableCollection<MixingProfileOnline> ProfilesOnline, out ObservableCollection<MixingProfileOnlineGroup> ProfilesOnlineGroup)
		{
			ProfilesOnline = null;
			ProfilesOnlineGroup = null;
			AnnotationProjectManager aProjM = Singleton<AnnotationProjectManager>.Instance;
			if (!aProjM.IsLogin)
			{
				return false;
			}

			using (var db = aProjM.getDbNewInstance())
			{
				try
				{
					var resultProfilesOnline = new ObservableCollection<MixingProfileOnline>();
					var resultProfilesOnlineGroup = new ObservableCollection<MixingProfileOnlineGroup>();

					var userGroups = aProjM.loggedInUser.Groups;
					var userGroupIDs = aProjM.loggedInUser.GroupIDs;
					// When the user belongs to no group, no profile is treated as a group profile,
					// so every readable profile ends up in ProfilesOnline.
					bool userHasGroups = !userGroupIDs.IsNullOrEmpty();

					// The query is keyed by the user ID and the user's group IDs. Which rows come
					// back is decided by the database call.
					var profiles = db.AudioMixingsProfiles_GetProfiles(aProjM.loggedInUser.ID, aProjM.loggedInUser.GroupIDs);
					foreach (var profile in profiles)
					{
						// A profile whose data_json deserializes to null is skipped and appears in
						// neither collection.
						var mixing = MixingTrack.Deserialize(profile.data_json);
						if (mixing != null)
						{
							bool includeCurrentUser = false;

							List<IrisUser.GroupData> groupDatas = null;
							if (userHasGroups && !profile.group_ids.IsNullOrEmpty())
							{
								groupDatas = new List<IrisUser.GroupData>();
								foreach (var g_id in profile.group_ids)
								{
									// The group name is looked up only among the user's own
									// groups, so an ID the user is not a member of gets a null
									// Name. For example, group_ids [3, 7] with user groups [7]
									// yields {3, null} and {7, name}, and includeCurrentUser
									// becomes true because 7 matches.
									string g_name = userGroups.FirstOrDefault(g => g.ID == g_id)?.Name;
									groupDatas.Add(new IrisUser.GroupData
									{
										ID = g_id,
										Name = g_name,
									});
									if (userGroupIDs.Contains(g_id))
									{
										includeCurrentUser = true;
									}
								}
							}

							// A profile becomes a group profile only if at least one of its group
							// IDs is one of the user's groups. Otherwise it is listed as a plain
							// online profile and its group data is dropped.
							if (includeCurrentUser)
							{
								resultProfilesOnlineGroup.Add(new MixingProfileOnlineGroup
								{
									ID = profile.id,
									Name = profile.description,
									Mixing = mixing,
									Groups = groupDatas,
								});
							}
							else
							{
								resultProfilesOnline.Add(new MixingProfileOnline
								{
									ID = profile.id,
									Name = profile.description,
									Mixing = mixing,
								});
							}
						}
					}

					ProfilesOnline = resultProfilesOnline;
					ProfilesOnlineGroup = resultProfilesOnlineGroup;
					return true;
				}
				catch (Exception)
				{
					return false;
				}
				finally
				{
					db.CloseConnection();
				}
			}
		}
		/// <summary>
		/// Checks run in this order: profile type and mixing present, then non-empty name, then
		/// login, then group rules for group profiles. Each failure returns its own error before
		/// any database work.
		/// </summary>
		public ProfilesManager.SaveProfileResult SaveNewProfile(MixingProfile profile, bool overwrite = false)
		{
			ProfilesManager.SaveProfileResult ret = new ProfilesManager.SaveProfileResult();

			if (profile == null || profile.Mixing == null || !(profile is MixingProfileOnline || profile is MixingProfileOnlineGroup))
			{
				ret.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
				return ret;
			}

			// Trims the name of the caller's object in place. A null name stays null and is caught
			// as EmptyName just below.
			if (profile.Name != null) profile.Name = profile.Name.Trim();
			if (profile.Name.IsNullOrEmpty())
			{
				ret.Error = ProfilesManager.SaveProfileResult.ErrorType.EmptyName;
				return ret;
			}

			AnnotationProjectManager aProjM = Singleton<AnnotationProjectManager>.Instance;
			if (!aProjM.IsLogin)
			{
				ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NotLogin;
				return ret;
			}

			// Saving a group profile requires the logged-in user to be in a group and the profile
			// to have at least one group selected.
			if (profile is MixingProfileOnlineGroup)
			{
				if (aProjM.loggedInUser?.IsInGroup != true)
				{
					ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NoLoginGroup;
					return ret;
				}

				if (!(profile as MixingProfileOnlineGroup).HasGroups)
				{
					ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NoSelectedGroup;
					return ret;
				}
			}

			using (var db = aProjM.getDbNewInstance())
			{
				try
				{
					// The transaction opened here is closed by the finally block below, which
					// commits only when ret.Success was set inside this try.
					db.BeginTransaction();
					var param = new cPostGresDatabase.AudioMixingsProfiles_Data
					{
						user_id = aProjM.loggedInUser.ID,
						description = profile.Name,
						data_json = profile.Mixing.Serialize(),
					};
					cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult dbRes;
					if (profile is MixingProfileOnlineGroup profileOnlineGroup)
					{
						// The group IDs come from the profile's own Groups list, and null is
						// passed when that list is null.
						dbRes = db.AudioMixingsProfiles_SaveNew_InGroup(aProjM.loggedInUser.ID, param, profileOnlineGroup.Groups?.Select(g => g.ID).ToList(), overwrite);
					}
					else
					{
						dbRes = db.AudioMixingsProfiles_SaveNew(aProjM.loggedInUser.ID, param, overwrite);
					}
					if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.SUCCESS)
					{
						// A clone of the caller's profile, carrying the database-assigned ID, is
						// what enters the manager's collection, so the object passed in keeps its
						// old ID. When the database reports an overwrite ID, the existing entry
						// with that ID is replaced instead of a new one being added.
						if (profile is MixingProfileOnlineGroup profileData)
						{
							var newProfile = profileData.Clone();
							if (dbRes.saveOverwriteID.HasValue)
							{
								newProfile.ID = dbRes.saveOverwriteID;
								// Dispatcher.Invoke runs the change synchronously on the UI
								// thread, so the collection is updated before Success is set and
								// the transaction commits.
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnlineGroup.Replace(newProfile, (p, idx) => p.ID == newProfile.ID);
								});
							}
							else
							{
								newProfile.ID = dbRes.saveNewID;
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnlineGroup.Add(newProfile);
								});
							}
						}
						else
						{
							var newProfile = (profile as MixingProfileOnline).Clone();
							if (dbRes.saveOverwriteID.HasValue)
							{
								newProfile.ID = dbRes.saveOverwriteID;
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnline.Replace(newProfile, (p, idx) => p.ID == newProfile.ID);
								});
							}
							else
							{
								newProfile.ID = dbRes.saveNewID;
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnline.Add(newProfile);
								});
							}
						}

						ret.Success = true;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST)
					{
						ret.Error = ProfilesManager.SaveProfileResult.ErrorType.SameNameExists;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.FAIL)
					{
						ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.PROFILE_ID_NOT_EXIST)
					{
						ret.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileNotExist;
					}
				}
				catch (Exception)
				{
					// Every exception, whatever its cause, is reported as NetworkError and leads
					// to a rollback.
					ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					// Whether to commit or roll back depends only on ret.Success, so any new
					// success path must set it before leaving the try.
					if (ret.Success) db.Commit();
					else db.Rollback();
					db.CloseConnection();
				}
			}
			return ret;
		}
		/// <summary>
		/// Replaces the stored mixing of an existing profile, identified by its ID, with the given
		/// track. The profile's current name is sent along with it, and the same login and group
		/// checks as SaveNewProfile apply.
		/// </summary>
		public ProfilesManager.SaveProfileResult SaveToProfile(MixingProfile profile, MixingTrack mixing)
		{
			ProfilesManager.SaveProfileResult ret = new ProfilesManager.SaveProfileResult();

			if (profile == null || profile.Mixing == null || !(profile is MixingProfileOnline || profile is MixingProfileOnlineGroup))
			{
				ret.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
				return ret;
			}
			// A profile that has never been saved has no ID and is rejected with the same
			// ProfileIsNull error as a null profile.
			int? profileId = (profile as MixingProfileOnline).ID;
			if (profileId == null)
			{
				ret.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
				return ret;
			}

			AnnotationProjectManager aProjM = Singleton<AnnotationProjectManager>.Instance;
			if (!aProjM.IsLogin)
			{
				ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NotLogin;
				return ret;
			}

			if (profile is MixingProfileOnlineGroup)
			{
				if (aProjM.loggedInUser?.IsInGroup != true)
				{
					ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NoLoginGroup;
					return ret;
				}

				if (!(profile as MixingProfileOnlineGroup).HasGroups)
				{
					ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NoSelectedGroup;
					return ret;
				}
			}

			using (var db = aProjM.getDbNewInstance())
			{
				try
				{
					db.BeginTransaction();

					var param = new cPostGresDatabase.AudioMixingsProfiles_Data
					{
						user_id = aProjM.loggedInUser.ID,
						description = profile.Name,
						data_json = mixing.Serialize(),
					};
					var dbRes = db.AudioMixingsProfiles_SaveTo(aProjM.loggedInUser.ID, param, profileId.Value, true);
					if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.SUCCESS)
					{
						// The local profile takes the new mixing only after the database reports
						// success, so a failed save leaves it unchanged.
						profile.Mixing = mixing.Clone();

						ret.Success = true;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.SAME_DESCRIPTION_EXIST)
					{
						ret.Error = ProfilesManager.SaveProfileResult.ErrorType.SameNameExists;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.FAIL)
					{
						ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_SaveProfileResult.State.PROFILE_ID_NOT_EXIST)
					{
						// The database no longer has this ID, so the profile is also removed from
						// the manager's matching collection to keep the list shown to the user in
						// step.
						ret.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileNotExist;
						if (profile is MixingProfileOnlineGroup)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnlineGroup.Remove(profile as MixingProfileOnlineGroup);
							});
						}
						else if (profile is MixingProfileOnline)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnline.Remove(profile as MixingProfileOnline);
							});
						}
					}
				}
				catch (Exception)
				{
					ret.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					if (ret.Success) db.Commit();
					else db.Rollback();
					db.CloseConnection();
				}
			}
			return ret;
		}
		/// <summary>
		/// All IDs are collected before any database work, and one delete call removes them
		/// together. On success, each profile is removed from whichever manager collection holds
		/// it. Any other database state leaves Success false and rolls back.
		/// </summary>
		public ProfilesManager.RemoveProfileResult RemoveProfile(IEnumerable<MixingProfile> profiles)
		{
			ProfilesManager.RemoveProfileResult ret = new ProfilesManager.RemoveProfileResult();

			// A null or empty sequence is refused with ProfileIsNull.
			if (profiles.IsNullOrEmpty())
			{
				ret.Error = ProfilesManager.RemoveProfileResult.ErrorType.ProfileIsNull;
				return ret;
			}

			List<int> profileIds = new List<int>();
			foreach (var profile in profiles)
			{
				// One profile without an ID stops the whole removal, so none of the profiles are
				// deleted.
				int? profileId = (profile as MixingProfileOnline).ID;
				if (profileId == null)
				{
					ret.Error = ProfilesManager.RemoveProfileResult.ErrorType.ProfileIsNull;
					return ret;
				}
				profileIds.Add(profileId.Value);
			}

			AnnotationProjectManager aProjM = Singleton<AnnotationProjectManager>.Instance;
			if (!aProjM.IsLogin)
			{
				ret.Error = ProfilesManager.RemoveProfileResult.ErrorType.NotLogin;
				return ret;
			}

			// Group membership is required only when at least one of the profiles is a group
			// profile.
			if (profiles.Any(p => p is MixingProfileOnlineGroup))
			{
				if (aProjM.loggedInUser?.IsInGroup != true)
				{
					ret.Error = ProfilesManager.RemoveProfileResult.ErrorType.NoLoginGroup;
					return ret;
				}
			}

			using (var db = aProjM.getDbNewInstance())
			{
				try
				{
					db.BeginTransaction();

					var dbRes = db.AudioMixingsProfiles_Delete(aProjM.loggedInUser.ID, profileIds);
					if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_RemoveProfileResult.State.SUCCESS)
					{
						foreach (var profile in profiles)
						{
							// The group collection is checked first. A profile found in neither
							// collection is still counted as deleted, because Success is set after
							// the loop.
							if (profilesManager.ProfilesOnlineGroup.Contains(profile))
							{
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnlineGroup.Remove(profile as MixingProfileOnlineGroup);
								});
							}
							else if (profilesManager.ProfilesOnline.Contains(profile))
							{
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnline.Remove(profile as MixingProfileOnline);
								});
							}
						}
						ret.Success = true;
					}
				}
				catch (Exception)
				{
					ret.Error = ProfilesManager.RemoveProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					if (ret.Success) db.Commit();
					else db.Rollback();
					db.CloseConnection();
				}
			}
			return ret;
		}
		/// <summary>
		/// The description is trimmed and checked before the profile itself, so an empty name is
		/// reported even when the profile is also invalid. On success, the local profile's Name is
		/// set to the trimmed value.
		/// </summary>
		public ProfilesManager.RenameProfileResult RenameProfile(MixingProfile profile, string description)
		{
			ProfilesManager.RenameProfileResult ret = new ProfilesManager.RenameProfileResult();

			if (description != null) description = description.Trim();
			if (description.IsNullOrEmpty())
			{
				ret.Error = ProfilesManager.RenameProfileResult.ErrorType.EmptyName;
				return ret;
			}
			if (profile == null || profile.Mixing == null || !(profile is MixingProfileOnline || profile is MixingProfileOnlineGroup))
			{
				ret.Error = ProfilesManager.RenameProfileResult.ErrorType.ProfileIsNull;
				return ret;
			}
			int? profileId = (profile as MixingProfileOnline).ID;
			if (profileId == null)
			{
				ret.Error = ProfilesManager.RenameProfileResult.ErrorType.ProfileIsNull;
				return ret;
			}

			AnnotationProjectManager aProjM = Singleton<AnnotationProjectManager>.Instance;
			// Stays null for plain online profiles, so the rename call gets group IDs only for
			// group profiles.
			List<int> userGroupIds = null;
			if (!aProjM.IsLogin)
			{
				ret.Error = ProfilesManager.RenameProfileResult.ErrorType.NotLogin;
				return ret;
			}

			if (profile is MixingProfileOnlineGroup)
			{
				if (aProjM.loggedInUser?.IsInGroup != true)
				{
					ret.Error = ProfilesManager.RenameProfileResult.ErrorType.NoLoginGroup;
					return ret;
				}

				// Taken from the profile's own group list rather than from the user's groups, and
				// null when that list is null.
				userGroupIds = (profile as MixingProfileOnlineGroup).Groups?.Select(g => g.ID).ToList();
			}

			using (var db = aProjM.getDbNewInstance())
			{
				try
				{
					db.BeginTransaction();

					// The trimmed description is sent. The local Name is changed only if this call
					// returns SUCCESS.
					var dbRes = db.AudioMixingsProfiles_Rename(aProjM.loggedInUser.ID, profileId.Value, description, userGroupIds);
					if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_RenameProfileResult.State.SUCCESS)
					{
						profile.Name = description;

						ret.Success = true;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_RenameProfileResult.State.SAME_DESCRIPTION_EXIST)
					{
						ret.Error = ProfilesManager.RenameProfileResult.ErrorType.SameNameExists;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_RenameProfileResult.State.FAIL)
					{
						ret.Error = ProfilesManager.RenameProfileResult.ErrorType.NetworkError;
					}
					else if (dbRes.state == cPostGresDatabase.AudioMixingsProfiles_RenameProfileResult.State.PROFILE_ID_NOT_EXIST)
					{
						// As in SaveToProfile, a profile the database no longer knows is dropped
						// from the manager's collection.
						ret.Error = ProfilesManager.RenameProfileResult.ErrorType.ProfileNotExist;
						if (profile is MixingProfileOnlineGroup)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnlineGroup.Remove(profile as MixingProfileOnlineGroup);
							});
						}
						else if (profile is MixingProfileOnline)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnline.Remove(profile as MixingProfileOnline);
							});
						}
					}
				}
				catch (Exception)
				{
					ret.Error = ProfilesManager.RenameProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					// Same commit rule as the other writes: the transaction commits only when
					// Success was set.
					if (ret.Success) db.Commit();
					else db.Rollback();
					db.CloseConnection();
				}
			}
			return ret;
		}
	}
}
