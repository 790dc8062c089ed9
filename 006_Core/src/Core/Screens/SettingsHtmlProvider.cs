/*
 * Backs the settings screen as a view model for its HTML. String properties supply localized
 * labels and descriptions, per-platform display toggles, and the profile name and photo, while the
 * protected [DdxBridged] handlers react to actions from the page. Most handlers just forward the
 * action to the native binding through Binding.Dispatch. The profile name, language and
 * third-party access handlers first show a dialog through Binding and act on the result in a task
 * continuation. Profile edits go to ActionUtility.ChangeProfile and are echoed to the page with
 * ToUi.Invoke, reading the current identity from App.Shared.Storage under its lock.
 */
using Core.AppModel;
using Core.Html;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace Core.Screens
{
    /// <summary>
    /// The generic argument ties Binding to the nested INativeBinding, so every Dispatch lambda
    /// receives the settings-specific native calls declared below.
    /// </summary>
    public class SettingsHtmlProvider : SimpleHtmlProvider<SettingsHtmlProvider.INativeBinding>
    {
        
        /// <summary>
        /// Passes "Settings" to the base constructor and wraps the supplied native binding. Every
        /// handler below goes through Binding, so this wrapper is what they all use.
        /// </summary>
        public SettingsHtmlProvider (INativeBinding binding) : base ("Settings")
        {
            Binding = new PlatformBinding<INativeBinding>(binding);
        }
        
        public override PlatformBinding<INativeBinding> Binding { get; set; }
        
        public override void WillShow()
        {
         
        }
        
        public override void WillHide ()
        {
            
        }

        public string PostHeight
        {
            // Scales a base height of 85 by the font scale, formatted with the English culture so
            // the decimal separator is always a dot. For example, a FontScale of 1.5 gives
            // "127.5px".
            get {
                return String.Format (AppSupport.EnglishCulture, "{0}px", 85f * PlatformUtils.FontScale);
            }
        }

        public string ProfilePhotoURL 
        {
            get { 
                // The thumbnail hash is read inside Storage.Locked, so the identity is read under
                // the storage lock.
                var hash = App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity.ThumbnailHash);
                // With no thumbnail hash, the page falls back to the bundled missing.png
                // placeholder.
                if(hash != null)
                {
                    // The blob URL is requested with 60 as the second argument, whereas
                    // SetProfileHash calls UrlForBlob without it.
                    return PlatformUtils.UrlForBlob (hash, 60).AbsoluteUri;
                }
                return PlatformUtils.GetAssetUrl("Shared/Images/missing.png");
            }
        }

        public string ProfileName 
        {
            get { 
                // The stored name is HTML-encoded before it reaches the page, so a name such as
                // "<b>" is rendered as the text "&lt;b&gt;".
                return HttpUtility.HtmlEncode (App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity.Name));
            }
        }       

        public string NotificationStyleDisplayValue
        {
            get {              
                // Returns a CSS display value: iOS gets "none", which hides the notification style
                // row, and every other platform gets "block".
                if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {             

                    return "none";
                } 
                else if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android) 
                {        
                     return "block";
                }
                    
                 return "block";
            }
        }

        public string NotificationProviderDisplayValue
        {
            get {              
                // Only iOS hides this row; Android in China and every other platform both reach a
                // "block" return.
                if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {             
                    
                    return "none";
                } 
                else if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android && PlatformUtils.IsChina) 
                {        
                    return "block";   
                        
                }
                
                return "block";
            }
        }

        public string ContactSyncSettingsDisplayValue
        {
            get {              
                // Hidden with "none" on iOS and shown with "block" on Android; any other platform
                // reaches the final return.
                if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {             
                    
                    return "none";
                } 

                else if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android) 
                {        
                    
                    return "block";
                }

                return "None";                
            }
        }

        public string MapProviderDisplayValue
        {
            get {              
                // Same pattern as the notification provider: "none" on iOS and "block" on every
                // other platform, China or not.
                if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {             
                    
                    return "none";
                } 

                else if (PlatformUtils.Platform == PlatformUtils.PlatformType.Android && PlatformUtils.IsChina) 
                {        
                    return "block";
                }
                
                return "block";                
            }
        }

        /// <summary>
        /// The Localized* properties below come from Vernacular.Catalog. Where a second argument is
        /// passed, it is a translator note and only the first string is displayed.
        /// </summary>
        public string LocalizedSetNameorPic
        {
            get {
                return Vernacular.Catalog.GetString ("Set your name or your picture");
            }
        }

        public string LocalizedNotiFrequency
        {
            get {               
                return Vernacular.Catalog.GetString ("Notification frequency", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_168.jpg");
            }
        }

        public string LocalizedNotiStyle
        {
            get {              
                return Vernacular.Catalog.GetString ("Notification style", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_174.jpg");
            }
        }

        public string LocalizedNotiProvider
        {
            get {              
                return Vernacular.Catalog.GetString ("Notification provider", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_182.jpg");
            }
        }

        public string LocalizedContactSyncSettings
        {
            get {              
                return Vernacular.Catalog.GetString ("Contact Sync Settings", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_190.jpg");
            }
        }

        public string LocalizedMapProvider
        {
            get {              
                return Vernacular.Catalog.GetString ("Map service provider", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_198.jpg");
            }
        }

        public string LocalizedAccountManagement
        {
            get {              
                return Vernacular.Catalog.GetString ("Identities", "The different accounts you've listed for your friends to find you. I.e. email, phone number, Facebook; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_204.jpg");
            }
        }

        public string LocalizedCloudStorage
        {
            get {              
                return Vernacular.Catalog.GetString ("Cloud storage", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_210.jpg");
            }
        }

        public string LocalizedLanguage
        {
            get {              
                return Vernacular.Catalog.GetString ("Set language", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_216.jpg");
            }
        }

        public string LocalizedEula
        {
            get {              
                return Vernacular.Catalog.GetString ("EULA", "End User License Agreement, or the Terms of Service. It's legal information about using the Omlet messaging service.  It is best if this translates to something relatively short. ; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_222.jpg");
            }
        }

        public string LocalizedPrivacyPolicy
        {
            get {              
                return Vernacular.Catalog.GetString ("Privacy policy", "Clicking this shows the Privacy Policy.  It's legal information which describes how your data is used. ; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_228.jpg");
            }
        }

        public string LocalizedBlockedUsers
        {
            get {              
                return Vernacular.Catalog.GetString ("Blocked contacts", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_234.jpg");
            }
        }

        /// <summary>
        /// Each *Des property is the description paired with the label property of the same name
        /// without the suffix, for example LocalizedNotiFrequency.
        /// </summary>
        public string LocalizedNotiFrequencyDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Specify how often you are alerted", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_240.jpg");
            }
        }

        public string LocalizedNotiStyleDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Sound, vibrate and screen wake up", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_246.jpg");
            }
        }

        public string LocalizedNotiProviderDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Set the provider of notifications", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_254.jpg");
            }
        }

        public string LocalizedContactSyncSettingsDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Set contact sync settings", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_262.jpg");
            }
        }

        public string LocalizedMapProviderDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Set the provider of map service", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_270.jpg");
            }
        }

        public string LocalizedAccountManagementDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Add another identity", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_276.jpg");
            }
        }

        public string LocalizedCloudStorageDes
        {
            get {
                return Vernacular.Catalog.GetString ("Connect to save everything to your favorite cloud service", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_282.jpg");
            }
        }

        public string LocalizedLanguageDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Change the language for Omlet", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_288.jpg");
            }
        }

        public string LocalizedEulaDes
        {
            get {
                return Vernacular.Catalog.GetString ("Review the terms that you have agreed to", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_294.jpg");
            }
        }

        public string LocalizedPrivacyPolicyDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Understand how your data is used","Links to our privacy documents ; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_300.jpg");
            }
        }

        public string LocalizedBlockedUsersDes
        {
            get {              
                return Vernacular.Catalog.GetString ("Unblock people who you are ignoring",  "You can block user from communicating with you on Omlet.  This lets users to unblock the user and let them talk to you again ; https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_306.jpg");
            }
        }
        
        public string LocalizedWebAppSettingsDes
        {
            get {
                return Vernacular.Catalog.GetString ("Change web app settings");
            }
        }
        
        public string LocalizedInAppBilling
        {
            get {
                return Vernacular.Catalog.GetString ("In-App Purchases");
            }
        }
        
        public string LocalizedInAppBillingDes
        {
            get {
                return Vernacular.Catalog.GetString ("Manage your sticker purchases.");
            }
        }
        
        public string LocalizedStorageLimit
        {
            get {
                return Vernacular.Catalog.GetString ("Local Storage Limit");
            }
        }
        
        public string LocalizedStorageLimitDes
        {
            get {
                return Vernacular.Catalog.GetString ("Restrict space used by photos and files.");
            }
        }

        /// <summary>
        /// Returns a CSS class name rather than a display value: "item" on Android and "hidden"
        /// elsewhere, so only Android gives the third-party access row the item class.
        /// </summary>
        public string AppAccessDisplayClass
        {
            get {
                return PlatformUtils.Platform == PlatformUtils.PlatformType.Android ? "item" : "hidden";
            }
        }

        public string LocalizedAppAccess
        {
            get {
                return Vernacular.Catalog.GetString ("3rd party apps", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_376.jpg");
            }
        }

        public string LocalizedAppAccessDes
        {
            get {
                return Vernacular.Catalog.GetString ("Let other apps access your chat data", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_382.jpg");
            }
        }

        public string LocalizedWebAppSettings
        {
            get {
                return Vernacular.Catalog.GetString ("Web App Settings");
            }
        }

        [DdxBridged]
        protected void ChooseProfilePhoto ()
        {
            // Only asks the native side to start choosing a photo; this method neither reads nor
            // writes the stored profile.
            Binding.Dispatch((INativeBinding b) => 
            { 
                b.SetProfilePhoto();
            });
        }

        [DdxBridged]
        protected void ChooseProfileName()
        {
            // The current name is read under the storage lock and used to prefill the text entry.
            var name = App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.Name);
            // StringEntry returns a task, and the continuation runs once the entry dialog
            // finishes.
            ExceptionSupport.DieOnException(Binding.StringEntry(Vernacular.Catalog.GetString("Set your name"), name).ContinueWith(t => {
                // A cancelled or faulted entry leaves the name untouched. Reading t.Result only
                // inside this branch keeps a faulted task's exception from being rethrown here.
                if(!t.IsCanceled && !t.IsFaulted)
                {
                    var newName = t.Result;
                    // Updates the page first, then saves the new name together with the thumbnail
                    // hash re-read from storage, so the existing photo is kept.
                    ToUi.Invoke (this, "SetProfileName", newName);
                    ActionUtility.ChangeProfile(newName, App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash) );
                }
            }));            
        }


        [DdxBridged]
        protected void LaunchAccountManagement()
        {            
            // Like the single-call handlers that follow, this only forwards the action to the
            // matching INativeBinding method; nothing is read or stored on this side.
            Binding.Dispatch((INativeBinding binding) =>
                             {
                                binding.LaunchAccountManagement();
                             });                   
        }

        [DdxBridged]
        protected void SoundAndVibrate()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.ConfigureSoundAndVibrate ();
            });
        }
        
        [DdxBridged]
        protected void ShowEula()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.ShowEula ();
            });
        }
        
        [DdxBridged]
        protected void ShowPrivacy ()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.ShowPrivacy ();
            });
        }
        
        [DdxBridged]
        protected void Blocked ()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.Blocked();
            });
        }

        [DdxBridged]
        protected void NotificationFrequency()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.NotificationFrequency ();
            });
        }

        [DdxBridged]
        protected void NotificationProvider()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.NotificationProvider ();
            });
        }

        [DdxBridged]
        protected void MapProvider()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.MapProvider ();
            });
        }
        
        [DdxBridged]
        protected void CloudStorage ()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.CloudStorage();
            });
        }

        [DdxBridged]
        protected void SetLanguage()
        {
            var title = Vernacular.Catalog.GetString ("Pick a Language", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_474.jpg");
            // Display names are added in the same order as SupportedLanguages, so the index the
            // dialog returns maps straight back to a language code.
            var languageNames = new List<string>();
            foreach(var l in LanguageManager.SupportedLanguages)
            {
                var ci = new CultureInfo(l);
                // The two Chinese cultures get fixed labels in their own script instead of
                // CultureInfo.NativeName; every other culture uses NativeName.
                if (ci.Name.Equals ("zh-Hans")) {
                    languageNames.Add("简体中文"); 
                } else if (ci.Name.Equals ("zh-Hant")) {
                    languageNames.Add("繁體中文");
                } else {
                    languageNames.Add(ci.NativeName);
                }
            }
            
            // The options dialog is opened through a DispatchAdapter rather than Binding.Dispatch,
            // with no title icon or option icons.
            new DispatchAdapter().Invoke (() => {
                ExceptionSupport.IgnoreExceptions  (Binding.OptionsSelection(title, languageNames.ToArray(), titleIconPath: null, optionIconPaths: null).ContinueWith(t =>
                                 {

                  //this dialog can be dismissed
                  if(!t.IsCanceled)
                    {
                        // t.Result is the zero-based option index. For example, picking the third
                        // name gives 2, which selects SupportedLanguages[2].
                        var lang = LanguageManager.SupportedLanguages[t.Result];
                        // The change is applied through PlatformUtils with the raw native binding;
                        // a cancelled dialog never reaches this line.
                        PlatformUtils.UpdateLanguage (Binding.NativeBinding, lang);

                    }
                                 }));
            });
        }

        [DdxBridged]
        protected void LocalStorageLimit()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.LocalStorageLimit();
            });
        }

        [DdxBridged]
        protected void WebAppSettings()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.WebAppSettings();
            });
        }
        
        [DdxBridged]
        protected void ContactSyncSettings ()
        {
            Binding.Dispatch((INativeBinding binding) =>
            {
                binding.ContactSyncSettings();
            });
        }
        
        #region Test functions
#pragma warning disable 169
        // here for testing purposes.
        [DdxBridged]
        protected void CrashTest ()
        {
            // The test exception is thrown only when a native binding is attached; without one,
            // the call returns quietly.
            var nb = Binding.NativeBinding;
            if(nb == null)
                return;
            
            // Nothing here catches this exception, so it propagates to whatever invoked the
            // handler.
            throw new Exception("Test Exception");
        }        

#pragma warning restore 169
        #endregion
    

    /// <summary>
    /// Settings-specific calls the native layer provides, on top of IContextProvider. Each is
    /// called by one handler above, and SetProfilePhoto backs ChooseProfilePhoto. The dialogs and
    /// toasts used in this class are reached through Binding, not through these members.
    /// </summary>
    public interface INativeBinding : IContextProvider
    {
        void LaunchAccountManagement ();
        void ConfigureSoundAndVibrate ();
        void ShowEula ();
        void ShowPrivacy ();
        void CloudStorage ();
        void Blocked ();
        void NotificationFrequency ();
        void NotificationProvider ();
        void MapProvider ();
        void LocalStorageLimit ();
        void WebAppSettings ();
        void ContactSyncSettings ();
        void SetProfilePhoto ();
        
        }
  
        /// <summary>
        /// Holds the last hash passed to SetProfileHash and stays null until that method is first
        /// called.
        /// </summary>
        private byte[] _SelectedHash;
        
        /// <summary>
        /// A public entry for supplying a new profile photo hash. Unlike the handlers above, it is
        /// not marked [DdxBridged].
        /// </summary>
        public void SetProfileHash (byte[] hash)
        {
            // Builds the blob URL without the size argument that ProfilePhotoURL passes.
            var url = PlatformUtils.UrlForBlob (hash).AbsoluteUri;
            // The hash is stored before ChangeProfile runs, because ChangeProfile receives
            // _SelectedHash rather than the parameter.
            _SelectedHash = hash;
            // Updates the photo on the page before the profile change is saved.
            ToUi.Invoke (this, "SetProfilePhotoURL", url);
            // The name is re-read from storage, so this call changes only the photo.
            ActionUtility.ChangeProfile(App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity.Name),_SelectedHash);
        }

        [DdxBridged]
        protected void SetAppAccess()
        {
            var prompt = Vernacular.Catalog.GetString ("Let other apps access chat data?", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_539.jpg");
            // Button order matters: index 0 is grant and index 1 is deny, which the continuation
            // relies on.
            var buttons = new [] { 
                Vernacular.Catalog.GetString ("Grant access", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_540_2.jpg"),
                Vernacular.Catalog.GetString ("Deny access", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_540.jpg")
            };
            ExceptionSupport.IgnoreExceptions (Binding.OptionsSelection (prompt, buttons, titleIconPath: null, optionIconPaths: null).ContinueWith (t => {        
                // A cancelled dialog leaves the stored preference as it was and shows no toast.
                if (!t.IsCanceled)
                {
                    // For example, choosing grant gives Result 0 and so true, while choosing deny
                    // gives 1 and so false.
                    var b = t.Result == 0;
                    // The choice is saved under the preference key "3pa" by loading, editing,
                    // setting and saving in one chain.
                    AppPreferences.Load().Edit().Set ("3pa", b).Save ();
                    // A short toast confirms whichever value was just saved.
                    if (b)
                        Binding.Toast (Vernacular.Catalog.GetString ("3rd party apps may access your chat data.", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_546.jpg"), longToast: false);
                    else
                        Binding.Toast (Vernacular.Catalog.GetString ("3rd party apps cannot access your chat data.", "https://translations.example/translation/2014_June_V1/SettingsHtmlProvider_548.jpg"), longToast: false);
                } 
            }));
        }
    }
}
