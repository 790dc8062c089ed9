using System;
using System.Runtime.Serialization;

namespace Gartevia
{
	/// <summary>
	/// An error of the cluster protocol: its code, detail and the reasons (flags) that go with it.
	/// </summary>
	[DataContract]
	public class Error
	{
		[Flags]
		public enum Reason
		{
			UnderCoercion = 1
		}

		[DataMember(Name = "c")]
		public string Code;

		[DataMember(Name = "d")]
		public string Detail;

		[DataMember(Name = "a")]
		public Reason Any;
	}
}
