using Core;
using Android.App;
using Android.Provider;
using Android.Content;
using Android.Database;
using Android.Content.Res;
using System.Collections.Generic;

namespace App.Droid.ContactSyncAdapter
{
	public class ContactSyncManager
	{
		private const string TAG = "ContactManager";

		//Column for our omlet ID from the user record. THIS MUST MATCH [sdc/syncadapter/contacts.xml]
		public const string ContactMimeType = "vnd.android.cursor.item/omletcontacts.profile";
		public const string ContactDataIdText = "data12";   // Data can be unnamed - DATAx where X is the line number in the "data" in the sync xml for this a-bstract line controls the dispalyed text of the contact. :-)
		public const string ContactColumnAction = "data11"; // Data can be unnamed - DATAx where X is the line number in the "data" in the sync xml for this a-bstract line controls the display of the IM and V-Call with the record (2nd text line)
		public const string ContactActionProfile = "profile"; // For looking up profile view on contact.
		public const string ContactActionChat = "chat";      // For launching a chat [sdc/syncadapter/contacts.xml].

		public ContactSyncManager ()
		{
		}

		/**
		 * Return a list of existing RawContact IDs.
		 */
		public static HashSet<string> GetRawContactIds ()
		{
			var existingIds = new HashSet<string> ();

			string[] projection = {
				ContactsContract.RawContacts.InterfaceConsts.Id
			};

			string selection = ContactsContract.RawContacts.InterfaceConsts.AccountType + "=?";
			string[] selectionArgs = new string[]{ "us.zaldaria.elvora.contacts" };

			ICursor c = global::Android.App.Application.Context.ContentResolver.Query (ContactsContract.RawContacts.ContentUri, 
				projection, selection, selectionArgs, null);
			// A null cursor, such as when contacts can't be read, gives an empty set.
			if (c != null)
			{
				try
				{
					while (c.MoveToNext ())
					{
						string id = c.GetString (0);
						existingIds.Add(id);
					}
				}
				finally
				{
					c.Close();
				}
			}
			return existingIds;
		}
	}
}
