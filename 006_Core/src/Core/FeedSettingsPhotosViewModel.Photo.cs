namespace Core
{
	public partial class FeedSettingsPhotosViewModel
	{
		public partial class FeedPhoto
		{
			/// <summary>
			/// The photo's file (its full-size blob's), as the sharing services upload it.
			/// </summary>
			public string FileName
			{
				get { return BlobPath; }
			}

			/// <summary>
			/// The photo's title on a sharing service: its caption.
			/// </summary>
			public string Title
			{
				get { return Caption; }
			}
		}
	}
}
