/*
 * Data contract naming one contact by identity, name and display string; lists of it form
 * YJContactInfo.Contacts.
 */
using System;
using System.Runtime.Serialization;


namespace Core.Protocol
{
    [DataContract]
    public class YJContact
    {
        [DataMember(Name = "Identity")]
        public String Identity;

        [DataMember(Name = "Name")]
        public String Name;

        [DataMember(Name = "Display")]
        public String Display;
    }
}
