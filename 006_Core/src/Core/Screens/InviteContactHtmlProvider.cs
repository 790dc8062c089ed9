/*
 * Backs the screen shown after a contact is invited. Its properties give the page the contact's
 * name, a fixed thumbnail and localized texts, and its bridged methods forward taps to the native
 * binding. The constructor dispatches InviteContact itself, so the native invite is requested as
 * soon as the screen is built, before any tap.
 */
using System.Text;
using Core.Html;
using Core.Protocol;
using Vernacular;

namespace Core.Screens
{
	public class InviteContactHtmlProvider : SimpleHtmlProvider<InviteContactHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			string ContactName();
			
			void FinishActivity();
			void StartChat();
			void InviteContact();
		}
		
		public InviteContactHtmlProvider(INativeBinding binding): base ("InviteContact")
		{
			Binding = new PlatformBinding<INativeBinding> (binding);
			// Runs after Binding is assigned, since the dispatch goes through it.
			InviteContact();
		}
		
		public override PlatformBinding<INativeBinding> Binding { get; set; }
		
		public string ContactName {
			get {
				// An empty string when the native binding is unavailable; otherwise the name is
				// fetched from the binding on every read.
				var binding = Binding.NativeBinding;
				if (binding == null)
				{
					return string.Empty;
				}
				
				return binding.ContactName();
			}
		}
		
		public string ContactThumbnailUrl
		{
			get {
				// The image is the same shared asset for every contact; the binding check only
				// makes an unavailable binding give an empty string, as ContactName does.
				var binding = Binding.NativeBinding;
				if (binding == null)
				{
					return string.Empty;
				}
				
				return PlatformUtils.GetAssetUrl("Shared/Images/new_friend.png");
			}
		}
		
		public override void WillShow()
		{
		}
		
		public override void WillHide()
		{
		}
		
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
		
		[DdxBridged]
		protected void InviteContact()
		{
			Binding.Dispatch(b=>b.InviteContact());
		}
		
		/// <summary>
		/// The template is looked up in the catalog first, and the contact's name is formatted in
		/// afterwards.
		/// </summary>
		public string LocalizedWasInvited { get { return Catalog.Format (Catalog.GetString ("{0} was invited! You can send them messages now and they will see them when they get the app.", "{0} is the name of the person being invited; https://assets.example/translation/2014_June_V1/InviteContactHtmlProvider_92.jpg"), ContactName); } }
		public string LocalizedInvite { get { return Catalog.GetString ("Invite"); } }
		public string LocalizedStartChat { get { return Catalog.GetString ("Start Chatting", "https://assets.example/translation/2014_June_V1/InviteContactHtmlProvider_113.jpg"); } }
		public string LocalizedLater { get { return Catalog.GetString ("Later", "https://assets.example/translation/2014_June_V1/InviteContactHtmlProvider_118.jpg"); } }
	}
}
