using System.Linq;
using Core.Html;
using Core.Model;

namespace Core.Screens
{
	/// <summary>
	/// A web app opened in a chat. The page comes from the app's own address; through the bridge
	/// it reads its scope (the platform, the chat, the user, the chat's members, and the object
	/// the app was opened from), posts objects into the chat, asks that leaving be confirmed, and
	/// closes its screen.
	/// </summary>
	public class WebAppHtmlProvider : SimpleHtmlProvider<WebAppHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			void Exit();
		}

		readonly long _FeedId;
		readonly IAppObj _AppObj;

		public WebAppHtmlProvider(INativeBinding binding, string url, long feedId, IAppObj appObj) : base("WebApp", FeedKeyForId(feedId))
		{
			Binding = new PlatformBinding<INativeBinding>(binding);
			AbsoluteUrl = url;
			_FeedId = feedId;
			_AppObj = appObj;
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		/// <summary>
		/// Answers the page with its scope; members' pictures are given as the local blob
		/// service's addresses.
		/// </summary>
		[DdxBridged]
		protected void GetScope(string token, string unused)
		{
			var scope = App.Shared.Storage.Locked(sc => {
				var feed = sc.GetObjectById<Feed>(_FeedId);
				var me = sc.App.DefaultIdentity;
				return new AppScope {
					Options = _AppObj == null ? null : _AppObj.Json,
					Platform = PlatformUtils.Platform.ToString().ToLowerInvariant(),
					FeedKey = feed == null ? null : feed.Identifier,
					Identity = me == null ? null : new WebAppIdentity {
						Principal = me.Principal,
						Name = me.Name,
						Account = AppSupport.Shared.MyAccount,
					},
					FeedMembers = feed == null ? null : sc.App.IdentitiesForFeed(feed).Select(x => {
						var account = sc.GetObjectById<MAccount>(x.AccountId);
						return new FeedMemberIdentity {
							DisplayName = x.Name,
							AvatarThumb = x.ThumbnailHash == null ? null : GarteviaBlobProcessor.LocalHttpUrlForBlob(x.ThumbnailHash),
							Account = account == null ? null : account.Account,
						};
					}).ToList(),
					Pasteboard = _AppObj as DbObj,
				};
			});
			SendDdxResponse(token, true, scope);
		}

		/// <summary>
		/// Sends the object the page made (its type and fields) into the chat, as from this app.
		/// </summary>
		[DdxBridged]
		void Post(WebAppObj obj)
		{
			Sendable.SendTypedDictionaryToFeed(obj.Type, obj.Data, _FeedId, _AppObj == null ? null : _AppObj.AppIdentifier).HandleExceptions();
		}

		/// <summary>
		/// While set, leaving the app (back or home) asks the user first.
		/// </summary>
		[DdxBridged]
		protected void SetWarnOnExit(bool warn)
		{
			AppPreferences.Load("WebAppSettings").Edit().Set("WarnOnExit", warn).Save();
		}

		[DdxBridged]
		protected void Exit()
		{
			Binding.Dispatch(b => b.Exit());
		}
	}
}
