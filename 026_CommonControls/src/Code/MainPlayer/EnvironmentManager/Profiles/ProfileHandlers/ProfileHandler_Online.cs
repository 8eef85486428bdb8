/*
 * Loads, saves, overwrites, renames and deletes the logged-in user's environment profiles in the
 * database, and keeps the ProfilesManager's ProfilesOnline and ProfilesOnlineGroup collections in
 * step with each change. Every public operation reads the AnnotationProjectManager singleton and
 * stops early unless it reports a login. It then opens a fresh database instance and closes the
 * connection in a finally block. The four write operations also run inside a transaction that is
 * committed only when the result is marked successful, and rolled back otherwise. Profiles are
 * sorted into personal or group profiles by whether any of their group IDs belongs to the
 * logged-in user. Nested task-process types wrap each operation so it can run as a background task
 * that reports a TaskResult.
 */
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using IrisDB;
using static CommonControls.Code.MainPlayer.Data.IrisUser;
using IXVELIO.DataTypeHandle;
using System.Windows;
using IXVELIO.ProgramPattern.Tasks;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers
{
	/// <summary>
	/// Keeps no database connection between calls; the only state its methods share is the
	/// ProfilesManager below and the login singleton.
	/// </summary>
	public class ProfileHandler_Online
	{
		/// <summary>
		/// Owner whose two profile collections are edited after successful saves and removals, and
		/// whenever the database reports a profile as missing. Load never touches it; it returns
		/// fresh collections through its ref parameters instead.
		/// </summary>
		ProfilesManager profilesManager { get; set; }


		public ProfileHandler_Online(ProfilesManager inProfilesManager)
		{
			profilesManager = inProfilesManager;

			// Each process is bound to one of the private handlers near the end, which forward to
			// the matching public method. Those handlers use instance members, so the processes
			// are created here rather than in field initializers.
			loadTaskProcess = new LoadTaskProcess(LoadTask);
			saveNewProfileTaskProcess = new SaveNewProfileTaskProcess(SaveNewProfileTask);
			saveToProfileTaskProcess = new SaveToProfileTaskProcess(SaveToProfileTask);
			removeProfileTaskProcess = new RemoveProfileTaskProcess(RemoveProfileTask);
			renameProfileTaskProcess = new RenameProfileTaskProcess(RenameProfileTask);
		}

		/// <summary>
		/// Rebuilds both lists from the database and hands them back through the ref parameters. It
		/// returns false when the user is not logged in or any step throws. In both of those cases
		/// the caller's collections are left as they were.
		/// </summary>
		public bool Load(
			ref ObservableCollection<EnvironmentProfileOnline> ProfilesOnline,
			ref ObservableCollection<EnvironmentProfileOnlineGroup> ProfilesOnlineGroup)
		{
			var manager = Singleton<AnnotationProjectManager>.Instance;
			if (manager.IsLogin == false) return false;

			// The using block disposes the instance, and the finally below closes the connection
			// before that happens on every path, including the early returns.
			using (var db = manager.getDbNewInstance())
			{
				try
				{
					// The results go into new collections so that a failure partway through cannot
					// leave the caller with a half-filled list.
					var newProfilesOnline = new ObservableCollection<EnvironmentProfileOnline>();
					var newProfilesOnlineGroup = new ObservableCollection<EnvironmentProfileOnlineGroup>();

					var loginGroups = manager.loggedInUser.Groups;
					var loginGroupIDs = manager.loggedInUser.GroupIDs;
					// When the user belongs to no group, profileGroups stays null for every row,
					// and every profile lands in the personal list.
					var loggedInUserHasGroups = loginGroupIDs.IsNullOrEmpty() == false;

					// The query is filtered by both the user ID and the user's group IDs, so
					// shared profiles from the user's groups come back together with the user's
					// own.
					foreach (var p in db.EnvironmentProfile_GetProfiles(manager.loggedInUser.ID, manager.loggedInUser.GroupIDs))
					{
						var data = EnvironmentData.Deserialize(p.data_json);
						// A row whose JSON cannot be deserialized is skipped silently rather than
						// failing the whole load.
						if (data == null) continue;

						var fromLoggedInUserGroup = false;

						List<GroupData> profileGroups = null;
						if (loggedInUserHasGroups && p.group_ids.IsNullOrEmpty() == false)
						{
							profileGroups = new List<GroupData>();
							foreach (var g_id in p.group_ids)
							{
								// A group the user does not belong to keeps its ID but gets a null
								// name. For example, with profile groups [3, 7] and user groups
								// [7], the list holds (3, null) and (7, name), and the profile is
								// a group profile because 7 matched.
								var g_name = loginGroups.FirstOrDefault(g => g.ID == g_id)?.Name;

								profileGroups.Add(new GroupData { ID = g_id, Name = g_name });

								if (loginGroupIDs.Contains(g_id))
								{
									fromLoggedInUserGroup = true;
								}
							}
						}

						// A single shared group is enough to treat the profile as a group profile.
						// A profile with groups, none of which the user shares, is listed as
						// personal and its group list is dropped.
						if (fromLoggedInUserGroup)
						{
							newProfilesOnlineGroup.Add(new EnvironmentProfileOnlineGroup
							{
								ID = p.id,
								Name = p.description,
								Data = data,
								Groups = profileGroups,
							});
						}
						else
						{
							newProfilesOnline.Add(new EnvironmentProfileOnline
							{
								ID = p.id,
								Name = p.description,
								Data = data,
							});
						}
					}

					// The ref parameters are assigned only after every row has been processed.
					ProfilesOnline = newProfilesOnline;
					ProfilesOnlineGroup = newProfilesOnlineGroup;

					return true;
				}
				catch (Exception ex)
				{
					// Any exception, such as a query or connection error, is reported only as
					// false; the ref parameters are not assigned.
					return false;
				}
				finally
				{
					db.CloseConnection();
				}
			}
		}

		/// <summary>
		/// Fetches one profile by ID with the same visibility filter and the same personal-or-group
		/// classification as Load. It returns null when the user is not logged in, the data does
		/// not deserialize, or any exception occurs.
		/// </summary>
		public EnvironmentProfileOnline GetProfileByIDFromDb(int id)
		{
			var manager = Singleton<AnnotationProjectManager>.Instance;
			if (manager.IsLogin == false) return null;

			using (var db = manager.getDbNewInstance())
			{
				try
				{
					var loginGroups = manager.loggedInUser.Groups;
					var loginGroupIDs = manager.loggedInUser.GroupIDs;
					var loggedInUserHasGroups = loginGroupIDs.IsNullOrEmpty() == false;

					var profileInDB = db.EnvironmentProfile_GetProfile(
						manager.loggedInUser.ID,
						manager.loggedInUser.GroupIDs,
						id);

					// If the query finds no row and returns null, reading data_json throws. The
					// catch then absorbs the exception, and the method falls through to return
					// null.
					var data = EnvironmentData.Deserialize(profileInDB.data_json);
					if (data == null) return null;

					var fromLoggedInUserGroup = false;

					List<GroupData> profileGroups = null;
					if (loggedInUserHasGroups && profileInDB.group_ids.IsNullOrEmpty() == false)
					{
						profileGroups = new List<GroupData>();
						foreach (var g_id in profileInDB.group_ids)
						{
							var g_name = loginGroups.FirstOrDefault(g => g.ID == g_id)?.Name;

							profileGroups.Add(new GroupData { ID = g_id, Name = g_name });

							if (loginGroupIDs.Contains(g_id))
							{
								fromLoggedInUserGroup = true;
							}
						}
					}

					if (fromLoggedInUserGroup)
					{
						// A group profile is returned through the EnvironmentProfileOnline return
						// type, so callers must type-check the result to see its groups.
						return new EnvironmentProfileOnlineGroup
						{
							ID = profileInDB.id,
							Name = profileInDB.description,
							Data = data,
							Groups = profileGroups,
						};
					}
					else
					{
						return new EnvironmentProfileOnline
						{
							ID = profileInDB.id,
							Name = profileInDB.description,
							Data = data,
						};
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					db.CloseConnection();
				}
				return null;
			}
		}

		/// <summary>
		/// Inserts a profile as a new database row, or overwrites one when overwrite is true. On
		/// success it adds a copy of the profile to the manager's matching collection, or replaces
		/// the copy with the same ID there. Validation failures return before any database work,
		/// and each check reports its own ErrorType.
		/// </summary>
		public ProfilesManager.SaveProfileResult SaveNewProfile(
			EnvironmentProfile profile,
			bool overwrite = false)
		{
			var result = new ProfilesManager.SaveProfileResult();

			// A profile that is not one of the two online types, for example a local one, is
			// reported as ProfileIsNull as well.
			if (profile == null ||
				profile.Data == null ||
				(profile is EnvironmentProfileOnline || profile is EnvironmentProfileOnlineGroup) == false)
			{
				result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
				return result;
			}
			if (profile.Name != null)
			{
				// Trimming writes back into the caller's profile, so "  Main  " is stored and kept
				// as "Main". A name of only spaces trims to empty and fails the next check.
				profile.Name = profile.Name.Trim();
			}

			if (profile.Name.IsNullOrEmpty())
			{
				result.Error = ProfilesManager.SaveProfileResult.ErrorType.EmptyName;
				return result;
			}

			var manager = Singleton<AnnotationProjectManager>.Instance;
			if (manager.IsLogin == false)
			{
				result.Error = ProfilesManager.SaveProfileResult.ErrorType.NotLogin;
				return result;
			}
			// A group profile needs three things, checked in this order: a logged-in user in some
			// group, at least one selected group, and every selected group being one of the user's
			// own.
			if (profile is EnvironmentProfileOnlineGroup)
			{
				if (manager.loggedInUser?.IsInGroup != true)
				{
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.NoLoginGroup;
					return result;
				}

				var profileInGroup = profile as EnvironmentProfileOnlineGroup;
				if (profileInGroup.HasGroups == false)
				{
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.NoSelectedGroup;
					return result;
				}

				if (profileInGroup.CheckGroupsAppearedInLoggedInUserGroups(manager.loggedInUser) == false)
				{
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.SomeGroupIDNotMatchLoggedInGroups;
					return result;
				}
			}

			using (var db = manager.getDbNewInstance())
			{
				try
				{
					// The transaction covers the save call; the finally block commits or rolls it
					// back depending on result.Success.
					db.BeginTransaction();

					var saveProfileData = new IrisDB.cPostGresDatabase.EnvironmentProfile_Data
					{
						user_id = manager.loggedInUser.ID,
						description = profile.Name,
						data_json = profile.Data.Serialize(),
					};

					IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult saveResult;

					if (profile is EnvironmentProfileOnlineGroup)
					{
						var profileInGroup = profile as EnvironmentProfileOnlineGroup;
						// The profile's group IDs go to the group variant of the save; a null
						// Groups list is passed as null.
						saveResult = db.EnvironmentProfile_SaveNew_InGroup(
							manager.loggedInUser.ID,
							saveProfileData,
							profileInGroup.Groups?.Select(g => g.ID).ToList(),
							overwrite);
					}
					else
					{
						saveResult = db.EnvironmentProfile_SaveNew(
							manager.loggedInUser.ID,
							saveProfileData,
							overwrite);
					}

					// Only SUCCESS changes the in-memory lists. Every other state leaves Success
					// false, which makes the finally block roll back.
					if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.SUCCESS)
					{
						if (profile is EnvironmentProfileOnlineGroup)
						{
							// A clone is stored, so the caller's object never enters the
							// collection and never gets its ID set here.
							var newProfile = (profile as EnvironmentProfileOnlineGroup).Clone();
							if (saveResult.saveOverwriteID.HasValue)
							{
								// When the save overwrote a row, saveOverwriteID carries that
								// row's ID. The existing entry with that ID is then replaced
								// rather than a second entry being added.
								newProfile.ID = saveResult.saveOverwriteID;

								// Dispatcher.Invoke runs the edit synchronously on the UI thread,
								// which the collection needs when this runs on a background task.
								// The edit happens before the commit in the finally block.
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnlineGroup.Replace(newProfile, (p, idx) => p.ID == newProfile.ID);
								});
							}
							else
							{
								newProfile.ID = saveResult.saveNewID;

								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnlineGroup.Add(newProfile);
								});
							}
						}
						else
						{
							var newProfile = (profile as EnvironmentProfileOnline).Clone();

							if (saveResult.saveOverwriteID.HasValue)
							{
								newProfile.ID = saveResult.saveOverwriteID;

								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnline.Replace(newProfile, (p, idx) => p.ID == newProfile.ID);
								});
							}
							else
							{
								newProfile.ID = saveResult.saveNewID;

								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnline.Add(newProfile);
								});
							}
						}

						result.Success = true;
					}
					else if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.SAME_DESCRIPTION_EXIST)
					{
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.SameNameExists;
					}
					else if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.FAIL)
					{
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
					}
					else if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.PROFILE_ID_NOT_EXIST)
					{
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileNotExist;
					}
				}
				catch (Exception ex)
				{
					// Any exception is reported as NetworkError, and the transaction is rolled
					// back.
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					if (result.Success)
					{
						db.Commit();
					}
					else
					{
						db.Rollback();
					}
					db.CloseConnection();
				}
			}
			return result;
		}

		/// <summary>
		/// Writes new data into an existing profile row, identified by the profile's ID, keeping
		/// its current name. On success the profile's Data is replaced with a copy of data. When
		/// the row is gone, the profile is removed from the manager's collections and
		/// ProfileNotExist is returned.
		/// </summary>
		public ProfilesManager.SaveProfileResult SaveToProfile(
			EnvironmentProfile profile,
			EnvironmentData data,
			bool savedFromIrisAnywhere = false)
		{
			var result = new ProfilesManager.SaveProfileResult();
			if (profile == null || profile.Data == null ||
				(profile is EnvironmentProfileOnline || profile is EnvironmentProfileOnlineGroup) == false)
			{
				result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
				return result;
			}

			// Group profiles pass this cast too, as GetProfileByIDFromDb's return type shows. A
			// profile that was never saved has no ID and is rejected.
			var profileID = ((EnvironmentProfileOnline)profile).ID;
			if (profileID.HasValue == false)
			{
				result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileIsNull;
				return result;
			}

			var manager = Singleton<AnnotationProjectManager>.Instance;
			if (manager.IsLogin == false)
			{
				result.Error = ProfilesManager.SaveProfileResult.ErrorType.NotLogin;
				return result;
			}
			if (profile is EnvironmentProfileOnlineGroup)
			{
				if (manager.loggedInUser?.IsInGroup != true)
				{
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.NoLoginGroup;
					return result;
				}

				if ((profile as EnvironmentProfileOnlineGroup).HasGroups == false)
				{
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.NoSelectedGroup;
					return result;
				}
			}

			using (var db = manager.getDbNewInstance())
			{
				try
				{
					db.BeginTransaction();

					// The stored row is read again inside the transaction to confirm it still
					// exists and to get its stored settings.
					var profileInDB = db.EnvironmentProfile_GetProfile(
						manager.loggedInUser.ID,
						manager.loggedInUser.GroupIDs,
						profileID.Value);
					// Returning here still runs the finally block, which rolls back because
					// Success is false.
					if (profileInDB == null)
					{
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileNotExist;

						if (profile is EnvironmentProfileOnlineGroup)
						{
							// Like the updates in SaveNewProfile, this removal is dispatched to the
							// UI thread.
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnlineGroup.Remove(profile as EnvironmentProfileOnlineGroup);
							});
						}
						else if (profile is EnvironmentProfileOnline)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnline.Remove(profile as EnvironmentProfileOnline);
							});
						}
						return result;
					}

					// Unless the save comes from the IrisAnywhere path, the stored
					// IrisAnywhereSetting is copied into data, so this save keeps that setting
					// unchanged. This writes into the caller's data object.
					if (savedFromIrisAnywhere == false)
					{
						var profile_data = EnvironmentData.Deserialize(profileInDB.data_json);
						if (profile_data != null)
						{
							data.IrisAnywhereSetting = profile_data.IrisAnywhereSetting;
						}
					}

					var saveProfileData = new IrisDB.cPostGresDatabase.EnvironmentProfile_Data
					{
						user_id = manager.loggedInUser.ID,
						description = profile.Name,
						data_json = data.Serialize(),
					};

					// The profile's current Name is sent as the description, so this call changes
					// only the stored data and not the name.
					var saveResult = db.EnvironmentProfile_SaveTo(
						manager.loggedInUser.ID,
						saveProfileData,
						profileID.Value,
						true);
					if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.SUCCESS)
					{
						// A clone is stored, so later edits to the caller's data object do not
						// change the profile.
						profile.Data = data.Clone();

						result.Success = true;
					}
					else if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.SAME_DESCRIPTION_EXIST)
					{
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.SameNameExists;
					}
					else if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.FAIL)
					{
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
					}
					else if (saveResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.PROFILE_ID_NOT_EXIST)
					{
						// The row vanished between the earlier read and the write; the stale entry
						// is dropped from whichever collection holds it.
						result.Error = ProfilesManager.SaveProfileResult.ErrorType.ProfileNotExist;

						if (profile is EnvironmentProfileOnlineGroup)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnlineGroup.Remove(profile as EnvironmentProfileOnlineGroup);
							});
						}
						else if (profile is EnvironmentProfileOnline)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnline.Remove(profile as EnvironmentProfileOnline);
							});
						}
					}
				}
				catch (Exception ex)
				{
					result.Error = ProfilesManager.SaveProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					if (result.Success)
					{
						db.Commit();
					}
					else
					{
						db.Rollback();
					}
					db.CloseConnection();
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes several profiles in one database call and one transaction. The in-memory entries
		/// are removed only if the whole delete succeeds.
		/// </summary>
		public ProfilesManager.RemoveProfileResult RemoveProfile(IEnumerable<EnvironmentProfile> profiles)
		{
			var result = new ProfilesManager.RemoveProfileResult();

			if (profiles.IsNullOrEmpty())
			{
				result.Error = ProfilesManager.RemoveProfileResult.ErrorType.ProfileIsNull;
				return result;
			}

			// All IDs are collected before the login check; a single profile without an ID fails
			// the whole request, and nothing is deleted.
			var profileIDs = new List<int>();
			foreach (var p in profiles)
			{
				var profileID = ((EnvironmentProfileOnline)p).ID;
				if (profileID.HasValue == false)
				{
					result.Error = ProfilesManager.RemoveProfileResult.ErrorType.ProfileIsNull;
					return result;
				}

				profileIDs.Add(profileID.Value);
			}

			var manager = Singleton<AnnotationProjectManager>.Instance;
			if (manager.IsLogin == false)
			{
				result.Error = ProfilesManager.RemoveProfileResult.ErrorType.NotLogin;
				return result;
			}
			// Only a batch that contains at least one group profile needs the user to be in a
			// group.
			if (profiles.Any(p => p is EnvironmentProfileOnlineGroup))
			{
				if (manager.loggedInUser?.IsInGroup != true)
				{
					result.Error = ProfilesManager.RemoveProfileResult.ErrorType.NoLoginGroup;
					return result;
				}
			}

			using (var db = manager.getDbNewInstance())
			{
				try
				{
					db.BeginTransaction();

					var deleteResult = db.EnvironmentProfile_Delete(manager.loggedInUser.ID, profileIDs);
					// Only SUCCESS is handled; any other state leaves Success false and Error at
					// its default, and the delete is rolled back.
					if (deleteResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_RemoveProfileResult.State.SUCCESS)
					{
						foreach (var profile in profiles)
						{
							// The group collection is checked first, and each profile is removed
							// from at most one collection. A profile found in neither is skipped.
							if (profilesManager.ProfilesOnlineGroup.IsNullOrEmpty() == false &&
								profilesManager.ProfilesOnlineGroup.Contains(profile))
							{
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnlineGroup.Remove(profile as EnvironmentProfileOnlineGroup);
								});
							}
							else if (profilesManager.ProfilesOnline.IsNullOrEmpty() == false &&
								profilesManager.ProfilesOnline.Contains(profile))
							{
								Application.Current.Dispatcher.Invoke(() =>
								{
									profilesManager.ProfilesOnline.Remove(profile as EnvironmentProfileOnline);
								});
							}
						}

						result.Success = true;
					}
				}
				catch (Exception ex)
				{
					result.Error = ProfilesManager.RemoveProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					if (result.Success)
					{
						db.Commit();
					}
					else
					{
						db.Rollback();
					}
					db.CloseConnection();
				}
			}
			return result;
		}

		/// <summary>
		/// Renames a stored profile; on success it updates the caller's profile Name in place. The
		/// name is trimmed and checked before anything else, so an empty name is reported even when
		/// the profile is also invalid.
		/// </summary>
		public ProfilesManager.RenameProfileResult RenameProfile(EnvironmentProfile profile, string description)
		{
			var result = new ProfilesManager.RenameProfileResult();

			if (description != null)
			{
				description = description.Trim();
			}
			if (description.IsNullOrEmpty())
			{
				result.Error = ProfilesManager.RenameProfileResult.ErrorType.EmptyName;
				return result;
			}

			if (profile == null || profile.Data == null || 
				(profile is EnvironmentProfileOnline || profile is EnvironmentProfileOnlineGroup) == false)
			{
				result.Error = ProfilesManager.RenameProfileResult.ErrorType.ProfileIsNull;
				return result;
			}

			var profileID = ((EnvironmentProfileOnline)profile).ID;
			if (profileID.HasValue == false)
			{
				result.Error = ProfilesManager.RenameProfileResult.ErrorType.ProfileIsNull;
				return result;
			}

			var manager = Singleton<AnnotationProjectManager>.Instance;
			// Stays null for personal profiles; for group profiles it is filled with the profile's
			// group IDs, which go to the rename call.
			List<int> groupIDs = null;
			if (manager.IsLogin == false)
			{
				result.Error = ProfilesManager.RenameProfileResult.ErrorType.NotLogin;
				return result;
			}
			if (profile is EnvironmentProfileOnlineGroup)
			{
				if (manager.loggedInUser?.IsInGroup != true)
				{
					result.Error = ProfilesManager.RenameProfileResult.ErrorType.NoLoginGroup;
					return result;
				}

				groupIDs = (profile as EnvironmentProfileOnlineGroup).Groups?.Select(g => g.ID).ToList();
			}

			using (var db = manager.getDbNewInstance())
			{
				try
				{
					db.BeginTransaction();

					var renameResult = db.EnvironmentProfile_Rename(
						manager.loggedInUser.ID,
						profileID.Value,
						description,
						groupIDs);
					if (renameResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_RenameProfileResult.State.SUCCESS)
					{
						// The trimmed description is written back only after the database accepted
						// it, so a failed rename leaves the old name in place.
						profile.Name = description;

						result.Success = true;
					}
					else if (renameResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_RenameProfileResult.State.SAME_DESCRIPTION_EXIST)
					{
						result.Error = ProfilesManager.RenameProfileResult.ErrorType.SameNameExists;
					}
					else if (renameResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_RenameProfileResult.State.FAIL)
					{
						result.Error = ProfilesManager.RenameProfileResult.ErrorType.NetworkError;
					}
					else if (renameResult.state == IrisDB.cPostGresDatabase.EnvironmentProfile_RenameProfileResult.State.PROFILE_ID_NOT_EXIST)
					{
						// As in SaveToProfile, a missing row removes the stale profile from the
						// manager's collections on the UI thread.
						result.Error = ProfilesManager.RenameProfileResult.ErrorType.ProfileNotExist;

						if (profile is EnvironmentProfileOnlineGroup)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnlineGroup.Remove(profile as EnvironmentProfileOnlineGroup);
							});
						}
						else if (profile is EnvironmentProfileOnline)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								profilesManager.ProfilesOnline.Remove(profile as EnvironmentProfileOnline);
							});
						}
					}
				}
				catch (Exception ex)
				{
					result.Error = ProfilesManager.RenameProfileResult.ErrorType.NetworkError;
				}
				finally
				{
					if (result.Success)
					{
						db.Commit();
					}
					else
					{
						db.Rollback();
					}
					db.CloseConnection();
				}
			}
			return result;
		}


		#region Process
		#region LoadProcess
		/// <summary>
		/// Carries Load's two collections out of the background task. Each setter raises a change
		/// notification only when the reference actually changes.
		/// </summary>
		public class LoadTaskResult : TaskResult
		{
			private ObservableCollection<EnvironmentProfileOnline> _ProfilesOnline;
			public ObservableCollection<EnvironmentProfileOnline> ProfilesOnline
			{
				get => _ProfilesOnline;
				set
				{
					if (object.Equals(_ProfilesOnline, value)) return;
					_ProfilesOnline = value;
					OnPropertyChanged(nameof(ProfilesOnline));
				}
			}

			private ObservableCollection<EnvironmentProfileOnlineGroup> _ProfilesOnlineGroup;
			public ObservableCollection<EnvironmentProfileOnlineGroup> ProfilesOnlineGroup
			{
				get => _ProfilesOnlineGroup;
				set
				{
					if (object.Equals(_ProfilesOnlineGroup, value)) return;
					_ProfilesOnlineGroup = value;
					OnPropertyChanged(nameof(ProfilesOnlineGroup));
				}
			}
		}

		public LoadTaskProcess loadTaskProcess { get; set; }
		/// <summary>
		/// Runs LoadTask; its base class receives the handler and an optional callback for the
		/// result.
		/// </summary>
		public class LoadTaskProcess : TaskProcessWithSingleRun<LoadTaskResult>
		{
			public LoadTaskProcess(
				Func<CancellationToken, LoadTaskResult> inAction,
				Action<LoadTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{
			}
		}
		/// <summary>
		/// Maps a false return from Load to Aborted, covering both the logged-out case and a failed
		/// load.
		/// </summary>
		private LoadTaskResult LoadTask(CancellationToken cancelToken)
		{
			return TaskHelper.WrapperForTaskResult<LoadTaskResult>((rs) =>
			{
				ObservableCollection<EnvironmentProfileOnline> profilesOnline = null;
				ObservableCollection<EnvironmentProfileOnlineGroup> profilesOnlineGroup = null;
				if (Load(ref profilesOnline, ref profilesOnlineGroup) == false)
				{
					rs.status = TaskResult.Status.Aborted;
					return;
				}

				rs.ProfilesOnline = profilesOnline;
				rs.ProfilesOnlineGroup = profilesOnlineGroup;

				// Cancellation is checked only after Load finished, so it cannot interrupt the
				// query. It only keeps the status from being set to Success.
				cancelToken.ThrowIfCancellationRequested();

				rs.status = TaskResult.Status.Success;
			});
		}
		#endregion

		#region SaveNewProfileProcess
		public class SaveNewProfileTaskResult : TaskResult
		{
			private ProfilesManager.SaveProfileResult _SaveProfileResult;
			public ProfilesManager.SaveProfileResult SaveProfileResult
			{
				get => _SaveProfileResult;
				set
				{
					if (object.Equals(_SaveProfileResult, value)) return;
					_SaveProfileResult = value;
					OnPropertyChanged(nameof(SaveProfileResult));
				}
			}
		}

		/// <summary>
		/// Mirrors SaveNewProfile's two arguments so they can travel as one task parameter.
		/// </summary>
		public struct SaveNewProfileParam
		{
			public EnvironmentProfile profile { get; set; }
			public bool overwrite { get; set; }
		}
		public SaveNewProfileTaskProcess saveNewProfileTaskProcess { get; set; }
		public class SaveNewProfileTaskProcess : TaskProcessWithSingleRun<SaveNewProfileTaskResult, SaveNewProfileParam>
		{
			public SaveNewProfileTaskProcess(
				Func<CancellationToken, SaveNewProfileParam, SaveNewProfileTaskResult> inAction,
				Action<SaveNewProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{
			}
		}
		/// <summary>
		/// Success here means only that the call completed; whether the profile was saved is in
		/// SaveProfileResult.
		/// </summary>
		private SaveNewProfileTaskResult SaveNewProfileTask(CancellationToken cancelToken, SaveNewProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<SaveNewProfileTaskResult>((rs) =>
			{
				rs.SaveProfileResult = SaveNewProfile(
					param.profile,
					param.overwrite);

				// By this point the transaction and any collection edits are already done, so a
				// late cancel does not undo them.
				cancelToken.ThrowIfCancellationRequested();

				rs.status = TaskResult.Status.Success;
			});
		}
		#endregion

		#region SaveToProfileProcess
		public class SaveToProfileTaskResult : TaskResult
		{
			private ProfilesManager.SaveProfileResult _SaveProfileResult;
			public ProfilesManager.SaveProfileResult SaveProfileResult
			{
				get => _SaveProfileResult;
				set
				{
					if (object.Equals(_SaveProfileResult, value)) return;
					_SaveProfileResult = value;
					OnPropertyChanged(nameof(SaveProfileResult));
				}
			}
		}

		/// <summary>
		/// Has no IrisAnywhere flag, so saves through this task always keep the stored
		/// IrisAnywhereSetting.
		/// </summary>
		public struct SaveToProfileParam
		{
			public EnvironmentProfile profile { get; set; }
			public EnvironmentData data { get; set; }
		}
		public SaveToProfileTaskProcess saveToProfileTaskProcess { get; set; }
		public class SaveToProfileTaskProcess : TaskProcessWithSingleRun<SaveToProfileTaskResult, SaveToProfileParam>
		{
			public SaveToProfileTaskProcess(
				Func<CancellationToken, SaveToProfileParam, SaveToProfileTaskResult> inAction,
				Action<SaveToProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{
			}
		}
		/// <summary>
		/// The status is set to Success even when SaveProfileResult holds an error; callers must
		/// read SaveProfileResult itself.
		/// </summary>
		private SaveToProfileTaskResult SaveToProfileTask(CancellationToken cancelToken, SaveToProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<SaveToProfileTaskResult>((rs) =>
			{
				rs.SaveProfileResult = SaveToProfile(
					param.profile,
					param.data);

				cancelToken.ThrowIfCancellationRequested();

				rs.status = TaskResult.Status.Success;
			});
		}
		#endregion

		#region RemoveProfileProcess
		public class RemoveProfileTaskResult : TaskResult
		{
			private ProfilesManager.RemoveProfileResult _RemoveProfileResult;
			public ProfilesManager.RemoveProfileResult RemoveProfileResult
			{
				get => _RemoveProfileResult;
				set
				{
					if (object.Equals(_RemoveProfileResult, value)) return;
					_RemoveProfileResult = value;
					OnPropertyChanged(nameof(RemoveProfileResult));
				}
			}
		}

		public struct RemoveProfileParam
		{
			public IEnumerable<EnvironmentProfile> profiles { get; set; }
		}
		public RemoveProfileTaskProcess removeProfileTaskProcess { get; set; }
		public class RemoveProfileTaskProcess : TaskProcessWithSingleRun<RemoveProfileTaskResult, RemoveProfileParam>
		{
			public RemoveProfileTaskProcess(
				Func<CancellationToken, RemoveProfileParam, RemoveProfileTaskResult> inAction,
				Action<RemoveProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{
			}
		}
		/// <summary>
		/// Forwards the profiles to RemoveProfile; RemoveProfileResult carries the outcome, and the
		/// task status reflects only completion.
		/// </summary>
		private RemoveProfileTaskResult RemoveProfileTask(CancellationToken cancelToken, RemoveProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<RemoveProfileTaskResult>((rs) =>
			{
				rs.RemoveProfileResult = RemoveProfile(param.profiles);

				cancelToken.ThrowIfCancellationRequested();

				rs.status = TaskResult.Status.Success;
			});
		}
		#endregion

		#region RenameProfileProcess
		public class RenameProfileTaskResult : TaskResult
		{
			private ProfilesManager.RenameProfileResult _RenameProfileResult;
			public ProfilesManager.RenameProfileResult RenameProfileResult
			{
				get => _RenameProfileResult;
				set
				{
					if (object.Equals(_RenameProfileResult, value)) return;
					_RenameProfileResult = value;
					OnPropertyChanged(nameof(RenameProfileResult));
				}
			}
		}

		/// <summary>
		/// Mirrors RenameProfile's arguments; the description is trimmed inside RenameProfile, not
		/// here.
		/// </summary>
		public struct RenameProfileParam
		{
			public EnvironmentProfile profile { get; set; }
			public string description { get; set; }
		}
		public RenameProfileTaskProcess renameProfileTaskProcess { get; set; }
		public class RenameProfileTaskProcess : TaskProcessWithSingleRun<RenameProfileTaskResult, RenameProfileParam>
		{
			public RenameProfileTaskProcess(
				Func<CancellationToken, RenameProfileParam, RenameProfileTaskResult> inAction,
				Action<RenameProfileTaskResult> inResultCallback = null) : base(inAction, inResultCallback)
			{
			}
		}
		/// <summary>
		/// As with the other handlers, the cancel check follows the database work, so a rename that
		/// already committed stays committed.
		/// </summary>
		private RenameProfileTaskResult RenameProfileTask(CancellationToken cancelToken, RenameProfileParam param)
		{
			return TaskHelper.WrapperForTaskResult<RenameProfileTaskResult>((rs) =>
			{
				rs.RenameProfileResult = RenameProfile(
					param.profile,
					param.description);

				cancelToken.ThrowIfCancellationRequested();

				rs.status = TaskResult.Status.Success;
			});
		}
		#endregion
		#endregion

	}
}
