/*
 * Carries what a client needs to upload a blob: the target URL and headers, the cluster, a
 * permanence flag with its reference tag, an already-uploaded flag and a link string.
 */
using System.Collections.Generic;
using Gartevia;
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDBlobUploadTicket
	{
		[DataMember(Name = "u")]
		public string UploadUrl;
		[DataMember(Name = "h")]
		public Dictionary<string, string> UploadHeaders;
		[DataMember(Name = "c")]
		public string Cluster;
		[DataMember(Name = "p")]
		public bool IsPermanent;
		[DataMember(Name = "prt")]
		public byte[] PermanenceRefTag;
		[DataMember(Name = "a")]
		public bool AlreadyUploaded;
		[DataMember(Name = "l")]
		public string BlobLinkString;
	}
}
