namespace App.Droid
{
	/// <summary>
	/// Where a chat screen was opened from, handed to its fragments as "PredecessorType": the
	/// tablet's home screen passes 1 (the fragments' _PredecessorTablet), the chat list this.
	/// </summary>
	public static class Provenance
	{
		public enum ProvenanceClass
		{
			ChatsList = 0,
		}
	}
}
