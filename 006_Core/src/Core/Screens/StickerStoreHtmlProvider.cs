/*
 * Backs an HTML sticker store screen. LoadProducts renders each purchasable pack through a shared
 * HTML template, sends the markup to the page and keeps the list so that later lookups by product
 * id can find the pack. Methods marked DdxBridged are called from the page and forward preview,
 * purchase and refresh requests. For an unpurchased pack, LaunchFreePurchaseFlow asks for
 * confirmation, opens a progress dialog and posts a verification request. On success it calls
 * DownloadStickerPack, which fills both library image collections, streams progress to the page
 * and completes the dialog when the background download ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.Content;
using Android.Support.V4.Content;
using Android.Graphics;


using Newtonsoft.Json;
using C5;
using Core.Messaging;
using Core.Protocol;
using Core.Html;

namespace Core.Screens {
  public class StickerStoreHtmlProvider : SimpleHtmlProvider<StickerStoreHtmlProvider.INativeBinding> {
    
    /// <summary>
    /// Holds the list last passed to LoadProducts. The product id lookups in PreviewProduct,
    /// LaunchFreePurchaseFlow and DownloadStickerPack read from it, so it is null until
    /// LoadProducts has run.
    /// </summary>
    List<StickerPackItemParameters> _LoadedProducts;
    
    public StickerStoreHtmlProvider(INativeBinding binding)
      : base("StickerStore"){
      Binding = new PlatformBinding<INativeBinding>(binding);
    }

    public override PlatformBinding<INativeBinding> Binding {get;set;}
    
    /// <summary>
    /// Set when LaunchFreePurchaseFlow opens its dialog and completed by the background download's
    /// continuation in DownloadStickerPack. It stays null when DownloadStickerPack is reached
    /// without that flow.
    /// </summary>
    TaskCompletionSource<bool> ProgressDialog = null;

    /// <summary>
    /// Built once on first use and shared by every instance; LoadProducts applies it to each pack
    /// in turn.
    /// </summary>
    static Lazy<TextTemplate> _IABPurchasableItemTemplate = new Lazy<TextTemplate>(()=>TextTemplate.FromResource("StickerStore/StickerItem.html"));
    
    public interface INativeBinding : IContextProvider {
      void PreviewProduct(StickerPackItemParameters previewParams);
      void PurchaseProduct(string productId);
      void LoadItems(bool updatePurchases=true);
    }

    public override void WillShow() {
    }

    public override void WillHide() {
    }

    [DdxBridged]
    public void PreviewProduct(string productId) {
      // When no loaded pack has this id, FirstOrDefault yields null and that null is what the
      // binding receives.
      var loadedProduct = _LoadedProducts.FirstOrDefault(x=>x.ProductId == productId);
      Binding.Dispatch(x=>x.PreviewProduct(loadedProduct));
    }

    [DdxBridged]
    public void PurchaseProduct(string productId) {
      Binding.Dispatch(x=>x.PurchaseProduct(productId));
    }

    [DdxBridged]
    public void UpdateLibraryImages () {
      // Both refreshes are started and not awaited; exceptions from their tasks are ignored.
      ExceptionSupport.IgnoreExceptions(LibraryImagesCollection.GetCollectionOfType (LibraryImagesCollection.CollectionType.Chattable).RefreshCollectionAsync(downloadNew: true));
      ExceptionSupport.IgnoreExceptions(LibraryImagesCollection.GetCollectionOfType (LibraryImagesCollection.CollectionType.Sticker).RefreshCollectionAsync(downloadNew: true));
    }
    
    public void LoadProducts(List<StickerPackItemParameters> purchasable) {
      _LoadedProducts = purchasable;
      // An empty list sends a fixed message instead of markup, so the page's LoadProducts handler
      // receives one string in either case.
      if(purchasable.Count>0) {
        var sb = new StringBuilder();
        foreach(var IABPurchasableItem in purchasable) {
          _IABPurchasableItemTemplate.Value.ApplyAndWriteTo(sb, IABPurchasableItem);
        }
        ToUi.Invoke(this, "LoadProducts", sb.ToString());
      } else {
        ToUi.Invoke(this, "LoadProducts", "No sticker packs for sale :(");
      }
    }

    public string MiddleContentWidth {
      get {
        // Subtracts a fixed 165 from the screen width; a 480 wide screen gives "480 - 165 = 315"
        // and the string "315". English culture keeps '.' as the decimal separator whatever the
        // device locale.
        var width = (float)(PlatformUtils.ScreenRect.Size.Width - (55 + 110));
        return string.Format (AppSupport.EnglishCulture, "{0}", width);
      }
    }
    
    public async Task LaunchFreePurchaseFlow(YJOmletStickerPack stickerPack, string mode) {
      var iabPurchasableItem = _LoadedProducts.FirstOrDefault(x=>x.ProductId == stickerPack.ProductId);
      // Packs already marked Purchased skip the whole flow and nothing is shown.
      if(!iabPurchasableItem.Purchased) {
        try {
          // Cancelling surfaces as OperationCanceledException, which the catch below turns into a
          // silent return.
          bool downloadAccept = await Binding.ConfirmationDialog(
            Vernacular.Catalog.GetString("Confirm Download"),
            Vernacular.Catalog.GetString("Are you sure you want to download this FREE sticker pack?"),
            Vernacular.Catalog.GetString("Cancel"),
            Vernacular.Catalog.GetString("Download"));
          if(downloadAccept) {
            ProgressDialog = Binding.ProgressDialog(string.Empty, Vernacular.Catalog.GetString("Just a moment..."), false);
            // The product id is sent as the purchase data and the literal "FREE" as its signature.
            var verified = await VerifyPurchaseAndGrantAccessAsync(stickerPack.ProductId, "FREE");
            if(verified) {
              var dl = new Progress<DownloadProgress>();
              // The returned task is passed to DieOnException rather than awaited, so this method
              // returns once the downloads have started.
              ExceptionSupport.DieOnException(DownloadStickerPack(stickerPack, dl, mode));
            } else {
              Binding.AlertDialog(Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("There was a problem purchasing the sticker pack."));
            }
          }
        } catch (OperationCanceledException) {
          // User cancelled
          return;
        }
      }
    }

    public Task DownloadStickerPack(YJOmletStickerPack stickerPack, IProgress<DownloadProgress> progress, string mode) {
      // Mode "Drawer" uses the Chattable collection as the chat UI collection and Sticker as the
      // background one; any other mode swaps them. Each is refreshed without downloading new
      // content before the bulk download.
      LibraryImagesCollection chatUiCollection =  mode == "Drawer" ? LibraryImagesCollection.GetCollectionOfType (LibraryImagesCollection.CollectionType.Chattable) : LibraryImagesCollection.GetCollectionOfType (LibraryImagesCollection.CollectionType.Sticker);
      ExceptionSupport.IgnoreExceptions(chatUiCollection.RefreshCollectionAsync(downloadNew: false));
      LibraryImagesCollection backgroundCollection = mode != "Drawer" ? LibraryImagesCollection.GetCollectionOfType (LibraryImagesCollection.CollectionType.Chattable) : LibraryImagesCollection.GetCollectionOfType (LibraryImagesCollection.CollectionType.Sticker);
      ExceptionSupport.IgnoreExceptions(backgroundCollection.RefreshCollectionAsync(downloadNew: false));
      var iabPurchasableItem = _LoadedProducts.FirstOrDefault(x=>x.ProductId == stickerPack.ProductId);
      // Index tells the page which pack's button should show the loading indicator.
      ToUi.Invoke(this, "SetLoadingIndicatorForButton", iabPurchasableItem.Index);
      var prog = new Progress<DownloadProgress>();
      // Both downloads report into this one Progress, so their updates interleave on the same
      // button. A ProgressPercent of 0.4 is forwarded as 0.4 to the caller and as 40 to the page.
      prog.ProgressChanged += (sender, e) => {
        var percent = 1f*e.ProgressPercent;
        progress.Report(new DownloadProgress(percent));
        ToUi.Invoke(this, "SetProgress", new ProgressParameters(percent*100, iabPurchasableItem.Index));
      };
      // ContinueWith without options runs whether the download succeeded or failed, so the item
      // list is reloaded in either case.
      var chatUiTask = chatUiCollection.
        BulkDownloadStickerPack(stickerPack.Tag, prog).
        ContinueWith(t => {
          Binding.Dispatch(x=>x.LoadItems());
      });
      var backgroundTask = backgroundCollection.
        BulkDownloadStickerPack(stickerPack.Tag, prog).
        ContinueWith(t => {
          // Only the background download completes the dialog. TrySetResult returns false rather
          // than throwing if the dialog was already completed.
          if (ProgressDialog != null) ProgressDialog.TrySetResult(true);
          Binding.Dispatch(x=>x.LoadItems());
      });
      // Callers can wait only on the chat UI download; the background task is not returned.
      return chatUiTask;
    }
    
    public static async Task<List<YJOmletStickerPack>> GetStickerPacksAsync() {
      var client = Pipeline.SharedInstance.Client;
      try {
        // Any failure is logged and null is returned, so callers must handle a null list.
        var stickerPackList = await client.GetAsync<YJOmletStickerPackList>("/a/api/0/libraryimages/store/stickerpacks");
        return stickerPackList.StickerPacks;
      } catch (Exception) {
        Console.WriteLine("Error connecting to endpoint: /a/api/0/store/stickerpacks");
      }
      return null;
    }
    
    public static async Task<bool> VerifyPurchaseAndGrantAccessAsync(string data, string signature) {
      var client = Pipeline.SharedInstance.Client;
      // The certificate is a fixed value; data and signature are sent as given.
      var purchase = new YJOmletStickerPackPurchase();
      purchase.Certificate = "elvora";
      purchase.Data = data;
      purchase.Signature = signature;

      try {
        // Success means only that the post finished without throwing. Any exception is logged and
        // reported as false.
        await client.PostAsync("/a/api/0/libraryimages/store/verifypurchase", purchase);
        return true;
      } catch (Exception ex) {
        Logger.WriteLine ("Failed validating sticker purchase: {0}", ex);
        return false;
      }
    }

  }

  /// <summary>
  /// Payload for the page's SetProgress call: a percentage on a 0–100 scale and the index of the
  /// pack's button.
  /// </summary>
  [System.Runtime.Serialization.DataContract()]  
  class ProgressParameters {
    [System.Runtime.Serialization.DataMember()]
    public float ProgressPercent;

    [System.Runtime.Serialization.DataMember()]
    public int Index;

    public ProgressParameters(float percent, int index) {
      ProgressPercent = percent;
      Index = index;
    }
  }
  
  [System.Runtime.Serialization.DataContract()]  
  public class StickerPackItemParameters {
    public StickerPackItemParameters() {
    }
    
    [System.Runtime.Serialization.DataMember()]
    public int Index {get; set;}

    [System.Runtime.Serialization.DataMember()]
    public string ProductId { get; set; }

    [System.Runtime.Serialization.DataMember()]
    public string Tag { get; set; }

    [System.Runtime.Serialization.DataMember()]
    public bool Purchased {get;set;}

    [System.Runtime.Serialization.DataMember()]
    public string LocalizedTitle {get; set; }
    
    [System.Runtime.Serialization.DataMember()]
    public string LocalizedDescription { get; set; }
    
    [System.Runtime.Serialization.DataMember()]
    public string LocalizedArtistName { get; set; }

    string _LocalizedPrice = null;

    [System.Runtime.Serialization.DataMember()]
    public string LocalizedPrice { 
      get {
        return _LocalizedPrice;
      } 
      set {
        _LocalizedPrice = value;
      }
    }
    
    string _ThumbnailURL = null;
    [System.Runtime.Serialization.DataMember()]
    public string ThumbnailURL {
      get {
        // Each read maps the stored external URL through the blob loader, while the setter keeps
        // the raw value.
        return Core.ElvoraBlobLoader.GetBlobPathForExternalUrl (_ThumbnailURL);
      }
      set {
        _ThumbnailURL = value;
      }
    }

    string _MasterURL = null;
    [System.Runtime.Serialization.DataMember()]
    public string MasterURL {
      get {
        return Core.ElvoraBlobLoader.GetBlobPathForExternalUrl (_MasterURL);
      }
      set {
        _MasterURL = value;
      }
    }

    [System.Runtime.Serialization.DataMember()]
    public string ShowBuyButton {
      get { 
        // Returns a CSS display value: "block" shows the buy button for unpurchased packs and
        // "none" hides it for purchased ones.
        return (!Purchased ? "block" : "none");
      }
    }

  }
}
