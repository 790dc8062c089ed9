/*
 * Debug helpers that query the contacts provider in several ways and write every column of every
 * row to the debug log. Each query method opens a cursor, passes each row to DumpCursorData and
 * closes the cursor in a finally block. ContactModel is a plain holder for an id and a given and
 * family name.
 */
using System;
using Java.Lang;
using Android.Content;
using Android.Net;
using Android.Util;
using Android.Database;
using Android.Provider;
using Android.Text.Format;

namespace App.Droid.ContactSyncAdapter
{
	class ContactUtils
	{
		private const string TAG = "ContactUtils";
		private const string ContactLastUpdatedTimestamp = "contact_last_updated_timestamp";

		public ContactUtils ()
		{
		}
		public static void QueryContact(Context context)
		{
			// A null context is ignored here; the other query methods use their context without a
			// check.
			if (context != null)
			{
				ICursor cursor = context.ContentResolver.Query (ContactsContract.Contacts.ContentUri, null, null, null, null);
				try
				{
					while (cursor.MoveToNext ())
					{
						DumpCursorData (cursor);
					}
				}
				finally
				{
					cursor.Close();
				}
			}
		}
		public static void QueryLastUpdateContact(Context context)
		{
			// The LIMIT clause is appended to the sort order text, so at most one row, the most
			// recently updated contact, is returned.
			ICursor cursor = context.ContentResolver.Query (
				ContactsContract.Contacts.ContentUri,
				null, null,
				null, ContactLastUpdatedTimestamp + " DESC LIMIT 1");
			try
			{
				while (cursor.MoveToNext ())
				{
					DumpCursorData (cursor);
				}
			}
			finally
			{
				cursor.Close();
			}
		}
		public static void QueryUpdateContactFromTime(Context context, Time time)
		{
			// time.ToMillis(false) turns the Time into milliseconds, which are passed as the
			// single bound argument of the greater-than filter.
			ICursor cursor = context.ContentResolver.Query (
				ContactsContract.Contacts.ContentUri,
				null, ContactLastUpdatedTimestamp + " > ?",
				new[] { time.ToMillis(false).ToString() }, null);
			try
			{
				while (cursor.MoveToNext ())
				{
					DumpCursorData (cursor);
				}
			}
			finally
			{
				cursor.Close();
			}
		}
		public static void QueryContactPhoneCommonDataForId(Context context, string idString)
		{
			ICursor cursor = context.ContentResolver.Query (
				ContactsContract.CommonDataKinds.Phone.ContentUri,
				null, "contact_id = ?",
				new[] { idString }, null);
			// This cursor is closed once its rows have been logged.
			try
			{
				while (cursor.MoveToNext ())
				{
					DumpCursorData (cursor);
				}
			}
			finally
			{
				cursor.Close();
			}
		}

		public static void QueryContactPhoneCommonDataForCursor(Context context, ICursor cursor)
		{
			// Reads the _id column of the cursor's current row, so the cursor must already point
			// at a row.
			string idString = cursor.GetString (cursor.GetColumnIndex (ContactsContract.ContactsColumns.Id));
			QueryContactPhoneCommonDataForId (context, idString);
		}

		private static void DumpCursorData(ICursor cursor)
		{
			string[] cols = cursor.GetColumnNames ();
			foreach (string col in cols)
			{
				// Every column is read as a string through its index, and one "===" line separates
				// rows in the log.
				Log.Debug (TAG, "columnName: {0}, data: {1}", col, cursor.GetString(cursor.GetColumnIndex(col)));
			}
			Log.Debug (TAG, "===");
		}

		private static void LookupContact(Context context, string lookupKey)
		{
			// Appends the lookup key to the lookup URI, then asks the provider to resolve it to a
			// contact URI before that contact is queried.
			Android.Net.Uri lookupUri = Android.Net.Uri.WithAppendedPath(ContactsContract.Contacts.ContentLookupUri, lookupKey);
			Android.Net.Uri contactUri = ContactsContract.Contacts.LookupContact(context.ContentResolver, lookupUri);

			ICursor cursor = context.ContentResolver.Query(
				contactUri,
				null, null,
				null, null);
			try
			{
				while (cursor.MoveToNext ())
				{
					DumpCursorData (cursor);
				}
			}
			finally
			{
				cursor.Close();
			}
		}
	}
	public class ContactModel
	{
		public ContactModel ()
		{
		}

		public string OmletID
		{
			get;set;
		}

		public string FamilyName
		{
			get;set;
		}
		public string GivenName
		{
			get;set;
		}


	}
}
