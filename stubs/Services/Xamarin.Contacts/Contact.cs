// Stand-in for Xamarin.Mobile's Xamarin.Contacts.Contact, Email and Phone: one address book
// entry, with the members the app reads.
using System.Collections.Generic;

namespace Xamarin.Contacts
{
    public class Contact
    {
        public Contact()
        {
            Emails = new List<Email>();
            Phones = new List<Phone>();
        }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public IEnumerable<Email> Emails { get; set; }

        public IEnumerable<Phone> Phones { get; set; }
    }

    public class Email
    {
        public string Address { get; set; }
    }

    public class Phone
    {
        public string Number { get; set; }
    }
}
