/*
 * Adds a drawer entry that scans a barcode with the ZXing mobile scanner and routes the decoded
 * text. An add-me link opens the add-friend prompt, and vCard content is sent to the current feed
 * as a contact file. Any other text is sent as a plain message. Cancelling the scan ends the tap
 * quietly.
 */
using System;
using System.IO;


using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ZXing.Mobile;

using Core;
using Core.Model;
using Core.Html;

using Gartevia;

namespace App.Droid
{
	public class ZXingScannerAppItem : OmletDroidAppItem
	{
		public ZXingScannerAppItem (AppItem item) 
			: base(item)
		{
			AppItem.ItemId = LDUtils.CreateKey(new LDItemId{ 
					ItemType = LDItemId.ITEM_TYPE_APP,
					Creator = "omlet",
					GivenId = "omlet.zxscanner",
			});
			AppItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			
			AppItem.AndroidDrawer = true;

			Name = Vernacular.Catalog.GetString("QR", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1156.jpg");
			AndroidPackageName = "omlet.zxscanner";
			IconBlobLinkString = PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/qr.png");
		}

		async override public void OnClick(IElvoraAppItemLaunch binding)
		{
			if(!PlatformUtils.HasCameraAccess (binding.Context))
				return;
			else
			{
				binding.DismissAppDrawer();

				var scanner = new MobileBarcodeScanner(binding.Context.GetContext());
				var options = new MobileBarcodeScanningOptions();
				try
				{
					var result = await scanner.Scan(options);
					// A null result means the scan was abandoned, so it is turned into the
					// cancellation that the outer catch swallows.
					if (result == null)
						throw new OperationCanceledException();

					//It's an add me link.
					if(MyQRCodeViewModel.IsAddMeLink(result.Text))
					{
						var uri = Android.Net.Uri.Parse(result.Text);
						var intent = new Intent(binding.Context.GetContext(), typeof(PromptAddFriendActivity));
						intent.SetData(uri);

						// Returns right after starting the prompt, so the link is not also posted
						// as text.
						binding.Context.StartActivityForResult(intent, (int)PhotoSelectionUtil.PictureSelectionSource.PictureTypeQRResult);
						return;
					}

					string vCardContent = null;
					if(VCardUtils.TryTrimVCardContent(result.Text, out vCardContent))
					{
						// Any exception while building or sending the contact file is swallowed,
						// and the scan then falls through to be sent as plain text.
						try
						{
							string vCardTitle = VCardUtils.GetDisplayNameFromContent(vCardContent, Vernacular.Catalog.GetString("unknown contact", "unknown contact"));

							// The trimmed vCard is written to a temp file and reopened as a stream
							// for the file sendable. Its title is the contact's display name, or
							// the localized fallback.
							string path = System.IO.Path.GetTempFileName();
							System.IO.File.WriteAllText(path, vCardContent);
							var uri = new Uri(string.Format("file://{0}", path));
							var stream = PlatformUtils.GetReadableStream(uri);

							ISendable sendable = Sendable<IFileObj>.CreateFile(vCardTitle, stream, "text/x-vcard");
							ExceptionSupport.IgnoreExceptions(sendable.SendToFeedAsync(binding.Feed.Id), true);

							GA.TrackEvent(GA.Category.MessageSend, GA.Action.QrCodeScan, null, null);
							return;
						}
						catch{}
					}
					
					// Fall-through for when it's not an intreffered qr code.

					string ContentString = result.Text;
					// Sending is handed to IgnoreExceptions rather than awaited. The same QR-scan
					// analytics event is tracked as for contacts.
					ExceptionSupport.IgnoreExceptions(Sendable.SendTextToFeed(ContentString, binding.Feed.Id, binding.Context, null, null), true);
					GA.TrackEvent(GA.Category.MessageSend, GA.Action.QrCodeScan, null, null);

				}
				catch(OperationCanceledException)
				{
					return;
				}
			}
		}
		public override bool IsBundled { get { return true; } }
	}
}
