/*
 * Bundles a receipt container and a billing info container under keys rc and bic.
 */
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDPurchaseData
	{
		[DataMember(Name = "rc")]
		public LDReceiptContainer ReceiptContainer;
		[DataMember(Name = "bic")]
		public LDBillingInfoContainer BillingInfoContainer;
	}
}
