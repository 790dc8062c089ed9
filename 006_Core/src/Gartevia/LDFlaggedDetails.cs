/*
 * Pairs an account with the list of flagged records held for it, under keys a and l.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
    [DataContract]
    public class LDFlaggedDetails
    {
		[DataMember(Name = "a")]
		public string Account;
		[DataMember(Name = "l")]
		public List<LDFlaggedRecord> Records;
    }
}
