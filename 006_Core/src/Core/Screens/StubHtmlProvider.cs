using Core.Html;

namespace Core.Screens
{
	/// <summary>
	/// The page of a screen that shows nothing but its title, with a way back.
	/// </summary>
	public class StubHtmlProvider : SimpleHtmlProvider<StubHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			string Title { get; }

			void Cancel();
		}

		public StubHtmlProvider(INativeBinding binding) : base("Stub")
		{
			Binding = new PlatformBinding<INativeBinding>(binding);
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public string Title {
			get {
				var binding = Binding.NativeBinding;
				return binding == null ? string.Empty : binding.Title;
			}
		}

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		[DdxBridged]
		protected void Cancel()
		{
			Binding.Dispatch(b => b.Cancel());
		}
	}
}
