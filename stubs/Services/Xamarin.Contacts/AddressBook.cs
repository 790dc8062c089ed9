// Stand-in for Xamarin.Mobile's Xamarin.Contacts.AddressBook, the device's address book.
// Android asks no one for the permission at run time, so it is granted; the book on this
// machine holds no contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Contacts
{
    public class AddressBook : IEnumerable<Contact>
    {
        readonly List<Contact> _Contacts = new List<Contact>();

        public AddressBook(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
        }

        public Task<bool> RequestPermission()
        {
            return Task.FromResult(true);
        }

        public IEnumerator<Contact> GetEnumerator()
        {
            return _Contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
