/*
 * Watches the device address book and turns new or changed email and phone rows into contacts for
 * ContactManager.ImportContacts. OnChange decides whether a change is dropped, remembered as
 * dirty, deferred by a timer or queued at once. A single background loop started by the
 * constructor takes queued signals and runs one scan at a time through the shared message
 * processor. Each scan reads high-water marks for contact and data ids from the "contactsync"
 * preferences, skips rows whose stored data version is unchanged, and then saves the new marks and
 * versions. Contacts that showed only a name row among the changed rows are fetched again in
 * batches so that all of their email and phone rows are read.
 */
using System;
using System.Linq;
using Android.App;
using Android.Database;
using Android.Provider;
using Core;
using Core.Messaging;
using Core.Model;
using System.Collections.Generic;
using Android.Text.Format;
using Android.Content;
using Android.Net;
using String = System.String;
using Thread = System.Threading.Thread;
using ThreadPriority = System.Threading.ThreadPriority;
using System.Threading.Tasks;

namespace App.Droid.ContactSyncAdapter
{

	public class ContactContentObserver : ContentObserver
	{
		/// <summary>
		/// Lazily created by Instance, so every caller that goes through Instance shares one
		/// observer and one worker loop.
		/// </summary>
		private static ContactContentObserver _instance;

		/// <summary>
		/// Minimum gap, in the milliseconds of JavaMilliTime.Now, between the end of one scan and
		/// the start of the next scan that OnChange lets through.
		/// </summary>
		private static long ONCE_PER_PERIOD = 30 * 1000;
		/// <summary>
		/// Largest number of contact ids placed in one IN (...) list during the second, name-only
		/// pass.
		/// </summary>
		private static int BATCH_SIZE = 50;

		/// <summary>
		/// Set after the first scan has waited for application startup, so only the first scan pays
		/// that delay.
		/// </summary>
		private bool _RanOnce;
		private long _LastRun = JavaMilliTime.Now;
		/// <summary>
		/// True while a deferred dispatch is pending, so that bursts of changes inside the throttle
		/// window start only one timer.
		/// </summary>
		private bool _Scheduled;
		/// <summary>
		/// Starts true so that the first TriggerIfNecessary call dispatches a change even if
		/// OnChange never ran.
		/// </summary>
		private bool _Dirty = true;

		/// <summary>
		/// Projection for the first pass; ScanForContactsWithStorage reads these columns by
		/// position 0 to 7, so the order must not change.
		/// </summary>
		private readonly string[] _ContactSelection = new string[] {
			ContactsContract.CommonDataKinds.CommonColumns.Id,
			ContactsContract.CommonDataKinds.CommonColumns.DataVersion,
			ContactsContract.CommonDataKinds.CommonColumns.ContactId,
			ContactsContract.CommonDataKinds.CommonColumns.RawContactId,
			ContactsContract.CommonDataKinds.CommonColumns.Mimetype,
			ContactsContract.CommonDataKinds.CommonColumns.Data1,
			ContactsContract.Contacts.InterfaceConsts.DisplayName,
			ContactsContract.Contacts.InterfaceConsts.LookupKey
		};

		/// <summary>
		/// Builds "(DataVersion&gt;0 OR ContactId&gt;? OR Id&gt;?) AND Mimetype IN (?,?,?)"; the
		/// first two placeholders take the saved contact and data id marks and the last three take
		/// the name, email and phone item types, so with both marks at -1 every row of those three
		/// types matches.
		/// </summary>
		private readonly string _ContactQuery = string.Format("({0}>0 OR {1}>? OR {2}>?) AND {3} IN (?,?,?)",
			ContactsContract.CommonDataKinds.CommonColumns.DataVersion,
			ContactsContract.CommonDataKinds.CommonColumns.ContactId,
			ContactsContract.CommonDataKinds.CommonColumns.Id,
			ContactsContract.CommonDataKinds.CommonColumns.Mimetype
		);

		/// <summary>
		/// Projection for the second pass, read by position 0 to 4; column 2 is the raw contact id
		/// and column 3 is the mimetype.
		/// </summary>
		private readonly string[] _DataSelection = new string[] {
			ContactsContract.CommonDataKinds.CommonColumns.Data1,
			ContactsContract.Contacts.InterfaceConsts.DisplayName,
			ContactsContract.CommonDataKinds.CommonColumns.RawContactId,
			ContactsContract.CommonDataKinds.CommonColumns.Mimetype,
			ContactsContract.CommonDataKinds.CommonColumns.LookupKey
		};

		/// <summary>
		/// Carries wake-up signals from OnChange to RefreshWorker; the bool value itself is never
		/// read.
		/// </summary>
		private readonly AsyncProducerConsumerCollection<bool> _Queue
			= new AsyncProducerConsumerCollection<bool>();

		/// <summary>
		/// Passing null gives ContentObserver no handler, and the worker loop starts here and runs
		/// for the life of the object.
		/// </summary>
		public ContactContentObserver()
			: base(null)
		{
			// With -1 the check _LastRun + ONCE_PER_PERIOD > now in OnChange is false whenever Now
			// is above 29999, so the first change is queued at once.
			_LastRun = -1;
			ExceptionSupport.IgnoreExceptions(Task.Run(() => RefreshWorker()));
		}

		public static ContactContentObserver Instance
		{
			get
			{
				// Locking on the type makes concurrent first calls create only one observer.
				lock (typeof(ContactContentObserver))
				{
					if (_instance == null)
					{
						_instance = new ContactContentObserver();
					}
				}
				return _instance;
			}
		}

		public void RegisterContentObserver()
		{
			// Passing true also reports changes to URIs below the contacts URI, not only the exact
			// URI.
			global::Android.App.Application.Context.ContentResolver.RegisterContentObserver(
				ContactsContract.Contacts.ContentUri,
				true,
				this
				);
		}

		public void UnregisterContentObserver()
		{
			global::Android.App.Application.Context.ContentResolver.UnregisterContentObserver(
				this
				);
		}

		/// <summary>
		/// Returns a task that completes once, after the given number of milliseconds, because the
		/// timer period is Infinite.
		/// </summary>
		Task Delay(long milliseconds)
		{
			var tcs = new TaskCompletionSource<object>();
			new System.Threading.Timer((_) =>
			{
				tcs.SetResult(null);
			}).Change(milliseconds, System.Threading.Timeout.Infinite);
			return tcs.Task;
		}

		/// <summary>
		/// Replays a change that OnChange stored as dirty while no screen was resumed;
		/// DispatchChange(false) calls back into OnChange, which checks the preference and the
		/// throttle again.
		/// </summary>
		public void TriggerIfNecessary()
		{
			if (_Dirty)
			{
				_Dirty = false;
				DispatchChange(false);
			}
		}

		public override void OnChange(bool selfChange)
		{
			base.OnChange(selfChange);
			// Nothing runs unless the "contactUpload" preference is on; a missing preference
			// counts as off.
			if (!AppPreferences.Load().Get<bool>("contactUpload", false))
			{
				return;
			}

			// With no resumed screens and no pending timer, the change is only remembered, and
			// TriggerIfNecessary replays it later.
			if (BaseActivityCore.ResumedScreens == 0 && !_Scheduled)
			{
				_Dirty = true;
				return;
			}
			_Dirty = false;
			long now = JavaMilliTime.Now;
			// Throttle: if the last scan ended less than ONCE_PER_PERIOD ago, the scan is deferred
			// rather than queued.
			if (_LastRun + ONCE_PER_PERIOD > now)
			{
				if (!_Scheduled)
				{
					// Waits for the rest of the window plus 1 ms; for example, _LastRun 100000 and
					// now 110000 give 30000 - 10000 + 1 = 20001 ms.
					var task = Delay(ONCE_PER_PERIOD - (now - _LastRun) + 1);
					task.ContinueWith((_) =>
					{
						// Cleared before the dispatch, so the replayed OnChange can queue the scan
						// or start a new timer.
						_Scheduled = false;
						DispatchChange(false);
					}).DieOnException();
				}
				// Set even when a timer is already pending, so later changes in the window add no
				// extra timers.
				_Scheduled = true;
				return;
			}
			_Queue.Add(true);
		}

		/// <summary>
		/// One consumer means scans never overlap; the catch logs a failed scan and keeps the loop
		/// alive for the next signal.
		/// </summary>
		async void RefreshWorker()
		{
			while (true)
			{
				var curr = await _Queue.Take();

				try
				{
					await ScanForContacts();
				}
				catch (Exception ex)
				{
					Logger.WriteLine("Unable to scan contacts {0}", ex);
				}
			}
		}

		async Task ScanForContacts()
		{
			// Runs the scan inside the message processor so that it gets the app storage context
			// it needs to read the version cache.
			await Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction(ScanForContactsWithStorage);
		}

		async Task ScanForContactsWithStorage(Core.AppModel.AppStorageContext storage)
		{
			// The first scan waits for application startup and then 12 more seconds before it
			// touches the address book.
			if (!_RanOnce)
			{
				await AppSupport.StartupApplicationTask;
				await Task.Delay(TimeSpan.FromSeconds(12));
				_RanOnce = true;
			}

			string owner = storage.Messaging.Device.Account;
			// With no device account, nothing is read and _LastRun is left as it was.
			if (owner == null)
			{
				Logger.WriteLine("No owned identities available, skipping address book import. " + owner);
				return;
			}

			// Raw contact ids under the app's own account type, used below to skip rows this app
			// wrote itself.
			var rawContactIds = ContactSyncManager.GetRawContactIds();

			AppPreferences prefs = AppPreferences.Load("contactsync");
			// High-water marks from the last scan; -1 when none was saved, which lets every
			// contact and data id through the query.
			long lastContactId = prefs.Get<long>("maxContactId", -1);
			long lastDataId = prefs.Get<long>("maxDataId", -1);
			var args = new string[] { lastContactId.ToString(), lastDataId.ToString(), "vnd.android.cursor.item/name", "vnd.android.cursor.item/email_v2", "vnd.android.cursor.item/phone_v2" };
			var phoneAndEmailCursor = Application.Context.ContentResolver.Query(
				ContactsContract.Data.ContentUri,
				_ContactSelection,
				_ContactQuery,
				args,
				null);
			// A null cursor ends the scan early, which leaves the marks and _LastRun unchanged.
			if (phoneAndEmailCursor == null)
			{
				Logger.WriteLine("Denied access to contacts!");
				return;
			}

			int nameOnlyCount = phoneAndEmailCursor.Count;

			long maxDataId = lastDataId;
			long maxContactId = lastContactId;
			var updateDataVersions = new Dictionary<long, long>();
			// Contact id mapped to true while only a name row has been seen for it in this pass; a
			// later email or phone row for the same contact sets it to false.
			var contactIds = new Dictionary<long, bool>();

			var identities = new HashSet<string>();
			var contacts = new HashSet<BasicContact>();
			while (phoneAndEmailCursor.MoveToNext())
			{
				long dataId = phoneAndEmailCursor.GetLong(0);
				long dataVersion = phoneAndEmailCursor.GetLong(1);
				long contactId = phoneAndEmailCursor.GetLong(2);
				String accountType = phoneAndEmailCursor.GetString(3);
				String dataType = phoneAndEmailCursor.GetString(4);
				String phone = phoneAndEmailCursor.GetString(5);
				String displayName = phoneAndEmailCursor.GetString(6);
				String lookupKey = phoneAndEmailCursor.GetString(7);

				if (string.IsNullOrEmpty(phone))
				{
					continue;
				}
				// Column 3 is the raw contact id, so rows that belong to the app's own raw
				// contacts are skipped.
				if (rawContactIds.Contains(accountType))
				{
					continue;
				}
				/*
				 * Don't re-import data (this does NOT avoid updates where contents have changed, just
				 * where updated data rows are being renumbered). Be careful to allow new accounts
				 * [accountType] to resurface (since the mechanism used to compare DataVersion will
				 * likely lead to 0 in this case).
				 */
				if (contactId <= lastContactId)
				{
					// For contacts at or below the saved mark, a row is skipped only when the
					// cached version for its data id equals the current DataVersion; a row with no
					// cache entry goes through.
					ContactDataVersionCache cache = storage.GetObjectByKey<ContactDataVersionCache>(dataId);
					if (cache != null && cache.Version == dataVersion)
					{
						continue;
					}
				}
				else
				{
					// Only contacts above the old mark can raise the contact mark.
					maxContactId = Math.Max(maxContactId, contactId);
				}
				// The version of every row that passes is recorded, even if a filter below drops
				// the row, so the row is not re-read next time unless it changes.
				updateDataVersions[dataId] = dataVersion;
				maxDataId = Math.Max(maxDataId, dataId);

				if (dataType ==	"vnd.android.cursor.item/name")
				{
					// A name row marks the contact as a candidate for the second pass, which
					// fetches its email and phone rows on their own.
					contactIds[contactId] = true;
				}
				else
				{
					// The flag is cleared only if the name row came earlier in the cursor; if the
					// phone or email row comes first, the name row later sets the flag to true.
					if (contactIds.ContainsKey(contactId))
					{
						contactIds[contactId] = false;
					}
					RawIdentity rawId = null;
					if (dataType == "vnd.android.cursor.item/email_v2")
					{
						try
						{
							rawId = RawIdentity.Create(phone, RawIdentity.IdentityType.Email);
						}
						catch (Exception ex)
						{
							Logger.WriteLine("Unable to parse contacts {0}", ex);
							continue;
						}
						string val = rawId.Value;
						// Emails ending with this domain, or with the reply suffix below, or
						// starting with a no-reply prefix, are dropped as addresses that cannot be
						// used.
						if (val.EndsWith("@facebook.com", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						if (val.EndsWith("reply.github.com", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						if (val.StartsWith("noreply@", StringComparison.OrdinalIgnoreCase) ||
							val.StartsWith("no-reply@", StringComparison.OrdinalIgnoreCase) ||
							val.StartsWith("do_not_reply@", StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}

						// identities holds email values and normalized phone numbers from both
						// passes, so each identity yields at most one contact per scan.
						if (identities.Contains(val))
						{
							continue;
						}
						identities.Add(val);
					}
					else if (dataType == "vnd.android.cursor.item/phone_v2")
					{
						// A phone value equal to the display name is dropped, as is any value the
						// phone number library does not see as a viable number.
						if (phone == displayName)
						{
							continue;
						}
						if (!PhoneNumbers.PhoneNumberUtil.IsViablePhoneNumber(phone))
						{
							continue;
						}
						string normalized;
						try
						{
							normalized = RawIdentity.NormalizePhone(phone);
						}
						catch (Exception)
						{
							continue;
						}
						// Duplicates are checked after normalization, so two spellings of the same
						// number count once.
						if (identities.Contains(normalized))
						{
							continue;
						}
						identities.Add(normalized);
						try
						{
							rawId = RawIdentity.Create(normalized, RawIdentity.IdentityType.PhoneNumber);
						}
						catch (Exception ex)
						{
							Logger.WriteLine("Unable to parse contacts {0}", ex);
							continue;
						}
					}

					// Column 7 is the lookup key, so the imported contact can be tied back to its
					// address book entry.
					var rawContact = new BasicContact
					{
						AddressBookIdentifier = lookupKey,
						DisplayName = displayName,
						Raw = rawId
					};
					contacts.Add(rawContact);
				}
			}
			phoneAndEmailCursor.Close();

			// The marks are saved before the second pass and import, so an exception after this
			// point still leaves them advanced.
			AppPreferences.Editor prefsEditor = AppPreferences.Load("contactsync").Edit();
			prefsEditor.Set("maxContactId", maxContactId);
			prefsEditor.Set("maxDataId", maxDataId);
			prefsEditor.Save();

			//Save the table versions
		        UpdateDataRowVersions(updateDataVersions);

			// Each contact id seen in this pass counts toward unknownContactCount, so the last
			// entry always flushes whatever batch is pending.
			int unknownContactCount = contactIds.Count;
			List<long> allContacts = new List<long>(BATCH_SIZE);
			int contactAddCount = 0;
			int addBulkCount = 0;

			foreach (KeyValuePair<long, bool> kvp in contactIds)
			{
				if (kvp.Value)
				{
					long contactId = kvp.Key;
					allContacts.Add(contactId);
					++contactAddCount;
				}
				++addBulkCount;
				// A batch is flushed at 50 name-only contacts or at the last entry; for example,
				// 120 entries that are all true give queries at entries 50, 100 and 120.
				if (contactAddCount == BATCH_SIZE || addBulkCount == unknownContactCount )
				{
					// The ids are joined straight into the SQL text; they are long values, and the
					// two mimetypes are quoted.
					string inner = string.Empty
						+ ContactsContract.CommonDataKinds.CommonColumns.ContactId + " IN (" + String.Join(",", allContacts) + ")"
						+ string.Format(" AND {0} IN ('{1}','{2}')",
							ContactsContract.CommonDataKinds.CommonColumns.Mimetype,
							ContactsContract.CommonDataKinds.Email.ContentItemType,
							ContactsContract.CommonDataKinds.Phone.ContentItemType);
					phoneAndEmailCursor = Application.Context.ContentResolver.Query(ContactsContract.Data.ContentUri, _DataSelection, inner.ToString(), null, null);
					while (phoneAndEmailCursor.MoveToNext())
					{
						string val = phoneAndEmailCursor.GetString(0);
						string displayName = phoneAndEmailCursor.GetString(1);
						string rawId = phoneAndEmailCursor.GetString(2);
						String accountType = phoneAndEmailCursor.GetString(3);
						String lookupKey = phoneAndEmailCursor.GetString(4);
						
						// Column 2 in this projection is the raw contact id, so rows from the
						// app's own account are skipped here as well.
						if (rawContactIds.Contains(rawId))
						{
							continue;
						}
						RawIdentity raw = null;

						// Column 3 is the mimetype here; the filters below repeat those of the
						// first pass so both passes accept the same emails and phone numbers.
						if (accountType == ContactsContract.CommonDataKinds.Email.ContentItemType)
						{
							try
							{
								raw = RawIdentity.Create(val, RawIdentity.IdentityType.Email);
							}
							catch (Exception ex)
							{
								Logger.WriteLine("Unable to parse contacts {0}", ex);
								continue;
							}

							string s = raw.Value;
							// remove addresses that we can't do anything meaningful with
							if (s.EndsWith("@facebook.com", StringComparison.OrdinalIgnoreCase)) continue;
							if (s.EndsWith("reply.github.com", StringComparison.OrdinalIgnoreCase)) continue;
							if (s.StartsWith("noreply@", StringComparison.OrdinalIgnoreCase) ||
								s.StartsWith("no-reply@", StringComparison.OrdinalIgnoreCase) ||
								s.StartsWith("do_not_reply@", StringComparison.OrdinalIgnoreCase)) continue;

							if (identities.Contains(s))
							{
								continue;
							}

							identities.Add(s);
						}
						else if (accountType == ContactsContract.CommonDataKinds.Phone.ContentItemType)
						{
							if (val == displayName)
							{
								continue;
							}
							if (!PhoneNumbers.PhoneNumberUtil.IsViablePhoneNumber(val))
							{
								continue;
							}
							string normalized;
							try
							{
								normalized = RawIdentity.NormalizePhone(val);
							}
							catch (Exception)
							{
								continue;
							}
							if (identities.Contains(normalized))
							{
								continue;
							}
							identities.Add(normalized);
							try
							{
								raw = RawIdentity.Create(normalized, RawIdentity.IdentityType.PhoneNumber);
							}
							catch (Exception ex)
							{
								Logger.WriteLine("Unable to parse contacts {0}", ex);
								continue;
							}
						}
						var contact = new BasicContact
						{
							AddressBookIdentifier = lookupKey,
							DisplayName = displayName,
							Raw = raw
						};
						contacts.Add(contact);
					}
					// The batch list and its counter are reset after each query; addBulkCount
					// keeps counting across batches.
					phoneAndEmailCursor.Close();

					contactAddCount = 0;
					allContacts.Clear();
				}
			}
			// Everything gathered in both passes is imported in one call.
			ContactManager.Instance.ImportContacts(contacts);

			// Marks the end of a successful scan; OnChange uses it to start the next throttle
			// window.
			_LastRun = JavaMilliTime.Now;
		}

		/// <summary>
		/// Inserts or updates one version cache record per data id, keyed by the data row id,
		/// inside the message processor's storage context.
		/// </summary>
		void UpdateDataRowVersions(Dictionary<long, long> dataRowVersions)
		{
			Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction((procStorage, commit) => {
				Core.AppModel.AppStorageContext storage = (Core.AppModel.AppStorageContext)procStorage;
				foreach (KeyValuePair<long, long> kv in dataRowVersions) {
					long key = kv.Key;
					long val = kv.Value;
					ContactDataVersionCache cache = storage.GetObjectByKey<ContactDataVersionCache>(key);
					if (cache == null) {
						cache = new ContactDataVersionCache {
							DataId = key,
							Version = val
						};
						storage.InsertObject(cache);
					} else {
						cache.Version = val;
						storage.UpdateObject(cache);
					}
				}
									});
		}
	}
}
