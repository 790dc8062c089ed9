/*
 * Backs the screen named ContactAdded. It reads the contact's name and thumbnail from the native
 * binding and returns them empty when no binding is attached. Its two bridged actions, finishing
 * and starting a chat, are handed to the native side through Binding.Dispatch.
 */
using Core.Html;
using Vernacular;

namespace Core.Screens
{
	/// <summary>
	/// Shown once a new contact has been added: their name and picture, and a chat
	/// to start with them or a way out.
	/// </summary>
	public class ContactAddedHtmlProvider : SimpleHtmlProvider<ContactAddedHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			string ContactName();
			string ContactThumbnailUrl();

			void FinishActivity();
			void StartChat();
		}

		public ContactAddedHtmlProvider(INativeBinding binding): base ("ContactAdded")
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public string ContactName {
			get {
				var binding = Binding.NativeBinding;
				// Returns an empty string instead of calling through when no native binding is
				// attached, so LocalizedAdded then formats an empty name.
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

		public string LocalizedAdded { get { return Catalog.Format (Catalog.GetString ("{0} was added to your contacts!", "{0} is the name of the person being added"), ContactName); } }
		public string LocalizedStartChat { get { return Catalog.GetString ("Start Chatting"); } }
		public string LocalizedLater { get { return Catalog.GetString ("Later"); } }
	}
}
