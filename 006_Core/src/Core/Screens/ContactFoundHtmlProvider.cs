/*
 * Backs the screen named ContactFound for someone who already has the app. It shows their name and
 * thumbnail taken from the native binding, or empty strings when none is attached. Its bridged
 * finish and start-chat actions are handed to the native side through Binding.Dispatch.
 */
using Core.Html;
using Vernacular;

namespace Core.Screens
{
	/// <summary>
	/// Shown when the person being added already has the app: their name and picture, and a chat
	/// to start with them or a way out.
	/// </summary>
	public class ContactFoundHtmlProvider : SimpleHtmlProvider<ContactFoundHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			string ContactName();
			string ContactThumbnailUrl();

			void FinishActivity();
			void StartChat();
		}

		public ContactFoundHtmlProvider(INativeBinding binding): base ("ContactFound")
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public string ContactName {
			get {
				var binding = Binding.NativeBinding;
				// Returns an empty string instead of calling through when no native binding is
				// attached, so LocalizedFound then formats an empty name.
				return binding == null ? string.Empty : binding.ContactName();
			}
		}

		public string ContactThumbnailUrl {
			get {
				var binding = Binding.NativeBinding;
				return binding == null ? string.Empty : binding.ContactThumbnailUrl();
			}
		}

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		/// <summary>
		/// Both actions only forward to the native binding through Dispatch; the provider keeps no
		/// state of its own, and WillShow and WillHide do nothing.
		/// </summary>
		[DdxBridged]
		protected void FinishActivity()
		{
			Binding.Dispatch(b=>b.FinishActivity());
		}

		[DdxBridged]
		protected void StartChat()
		{
			Binding.Dispatch(b=>b.StartChat());
		}

		public string LocalizedFound { get { return Catalog.Format (Catalog.GetString ("{0} is on Omlet!", "{0} is the name of the person being added"), ContactName); } }
		public string LocalizedStartChat { get { return Catalog.GetString ("Start Chatting"); } }
		public string LocalizedLater { get { return Catalog.GetString ("Later"); } }
	}
}
