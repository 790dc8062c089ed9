/*
 * Android side of a static set of platform services for the shared core: locale and region
 * resolution, screen metrics and density conversion, cache and temp folders, image and video-frame
 * extraction, address-book enumeration, iLBC audio playback, opening links in other apps, and
 * process exit. Each public member calls Android through Application.Context, with no setup call
 * required first. Several members share static caches that fill on first read: the resolved locale
 * and region, screen rectangle, density, user agent and directory paths. InvalidateScreenRect,
 * ConfigurationChanged, a change of locale key and LocalizedStringComparer.Reset clear or replace
 * these caches. Image and stream helpers first copy http(s) sources into a temp file, so later
 * steps only see local file or content URIs. Contact helpers read provider rows through filtering,
 * normalising and deduplication steps to produce BasicContact or RawIdentity values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Hardware;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.Opengl;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Core.Html;
using Core.Util;
using Java.IO;
using Java.Lang;
using Java.Text;
using Java.Util;
using Gartevia;
using PhoneNumbers;
using Object = Java.Lang.Object;
using Exception = System.Exception;
using String = System.String;
using Uri = System.Uri;
using Math = System.Math;

namespace Core
{
    public static partial class PlatformUtils
    {
        /// <summary>
        /// Platform identifiers for shared code; the Platform property in this file always reports
        /// Android.
        /// </summary>
        public enum PlatformType
        {
            Android,
            IOS,
            Test,
            WindowsPhone
        }

        /// <summary>
        /// Opacity request passed to DroidPlatformImage.GetImageReference: the resize helpers pass
        /// Input unless forceOpaque is set, and MakeCircleImage always passes Transparent.
        /// </summary>
        public enum ImageOpacity
        {
            Input = 0,
            Opaque = 1,
            Transparent = 2,
        }

        /// <summary>
        /// Shape request for DroidPlatformImage.GetImageReference: the resize helpers pass Input
        /// unless square is set, and MakeCircleImage always passes Circle.
        /// </summary>
        public enum ImageShape
        {
            Input = 0,
            Square = 1,
            Circle = 2,
        }

        /// <summary>
        /// Handler signature for the ContactSyncTickled event.
        /// </summary>
        public delegate void TickleContactSyncFunction();

        public const bool TEMPLATE_CACHING_DISABLED = false;

        public static string HockeyApplicationId = "YOUR_HOCKEYAPP_APP_ID";

        /// <summary>
        /// CheckNeedUpdate compares the server's protocol number against this value; a server value
        /// above it starts the kill switch.
        /// </summary>
        public static long ProtocolVersion
        {
            get
            {
                // increment this number when you send new messages
                return 0;
            }
        }

        /// <summary>
        /// Failures in the native resolver call are logged and swallowed in FlushDNSCacheInternal,
        /// so this never throws to the caller.
        /// </summary>
        public static void FlushDNSCache()
        {
            FlushDNSCacheInternal();
        }

        /// <summary>
        /// Plain settable flag; nothing in this file derives it from the device or locale.
        /// </summary>
        private static bool _IsInChina = false;
        public static bool IsInChina
        {
            get { return _IsInChina; }
            set { _IsInChina = value; }
        }

        /// <summary>
        /// The system configuration country wins. The ?? fallback to CurrentRegion applies only
        /// when that value is null, so an empty country string is returned as is.
        /// </summary>
        public static string ISORegionPreferSystem
        {
            get
            {
                string country = null;
                NativeISORegion(ref country);
                return country ?? CurrentRegion.TwoLetterISORegionName;
            }
        }

        public static bool IsNetworkAvailable
        {
            get
            {
                // Starts true, but NativeIsNetworkAvailable always overwrites it: with no active
                // network the result is false.
                bool result = true;
                NativeIsNetworkAvailable(ref result);
                return result;
            }
        }

        /// <summary>
        /// With ProtocolVersion at 0, a server value of 1 sets the kill flag and kills the app,
        /// while 0 or any negative value clears the flag. The resurrect signal is sent only on a
        /// true-to-false change, so repeated compatible calls do nothing.
        /// </summary>
        public static void CheckNeedUpdate(long serverProtocolVersion)
        {
            if (serverProtocolVersion > ProtocolVersion)
            {
                KillSwitch.KillFlag = true;
                KillSwitch.KillApp(EKillSwitch.Kill);
            }
            else
            {
                // The old flag value is kept so that EKillSwitch.Ressurect goes out only when the
                // flag really changes from set to cleared.
                bool wasOn = KillSwitch.KillFlag;
                KillSwitch.KillFlag = false;
                if (wasOn != KillSwitch.KillFlag)
                {
                    KillSwitch.KillApp(EKillSwitch.Ressurect);
                }
            }
        }

        /// <summary>
        /// Result of the manufacturer and model test in GetIsKindleFire, using the same ref-result
        /// pattern as IsNetworkAvailable.
        /// </summary>
        public static bool IsKindleFire
        {
            get
            {
                var result = false;
                GetIsKindleFire(ref result);
                return result;
            }
        }

        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check.
        /// </summary>
        public static event TickleContactSyncFunction ContactSyncTickled = delegate { };

        /// <summary>
        /// Empty on this platform; in the shown code it does not raise ContactSyncTickled.
        /// </summary>
        public static void TickleContactSync() {}

        /// <summary>
        /// Replaceable hooks: the default count function returns null and the default report action
        /// does nothing.
        /// </summary>
        public static System.Func<int?> GetReceivedPushCount = () => null;
        public static System.Action ReportedPushCount = () => {};

        /// <summary>
        /// Always false on this platform.
        /// </summary>
        public static bool DontCheckForPreserve()
        {
            var result = false;
            return result;
        }

        /// <summary>
        /// No-op defaults that other code can replace, so callers may invoke StartupWork and
        /// SetBackgroundStartup without checking them.
        /// </summary>
        public static System.Action StartupWork = () =>
        {
            
        };

        public static System.Action<bool> SetBackgroundStartup = (v) =>
        {

        };

        /// <summary>
        /// Nothing to set up on this platform.
        /// </summary>
        public static void PipelineSetup()
        {
            
        }

        /// <summary>
        /// Builds &lt;cache&gt;/tmp/&lt;random hex&gt;.&lt;extension&gt; from
        /// CommonUtils.RandomHexString(14). Reading AppDataDirectoryExternalTmp creates the folder
        /// if needed, so the directory exists, but the file itself is not created.
        /// </summary>
        public static string TempFilePath(string extension = "dat")
        {
            var name = CommonUtils.RandomHexString(14);
            return string.Format("{0}/{1}.{2}", AppDataDirectoryExternalTmp, name, extension);
        }

        /// <summary>
        /// P/Invoke into the C library's allocator tuning call; SetMallocOption treats a negative
        /// return as failure.
        /// </summary>
        [DllImport("c", EntryPoint = "dlmallopt")]
        private static extern int dlmallopt(MallocOption param, int value);

        /// <summary>
        /// Option codes passed straight to dlmallopt; only the mmap threshold is exposed through a
        /// property.
        /// </summary>
        enum MallocOption
        {
            MmapThreshold = -3,
        }

        /// <summary>
        /// Write-only: each assignment goes to SetMallocOption, which logs on failure rather than
        /// throwing.
        /// </summary>
        public static int MallocMmapThreshold { set { SetMallocOption(MallocOption.MmapThreshold, value); } }

        /// <summary>
        /// A negative status and any exception are both only logged. A missing native entry point
        /// surfaces as an exception from the P/Invoke and ends up in the catch, so setting the
        /// threshold cannot crash the caller.
        /// </summary>
        private static void SetMallocOption(MallocOption param, int value)
        {
            try
            {
                int result = dlmallopt(param, value);
                if (result < 0)
                {
                    Logger.WriteLine("Failed to change malloc size: {0}", result);
                }
            }
            catch (Exception)
            {
                Logger.WriteLine("Exception failed to change malloc size");
            }
        }

        /// <summary>
        /// Cached after the first read of AppDataDirectoryExternalTmp and never reset for the life
        /// of the process.
        /// </summary>
        private static string _ExternalTmpDirectory = null;
        /// <summary>
        /// The first read creates &lt;cache&gt;/tmp if it is missing. ClearTempData empties that
        /// folder but does not remove it, so the cached path stays valid afterwards.
        /// </summary>
        public static string AppDataDirectoryExternalTmp
        {
            get
            {
                if (_ExternalTmpDirectory != null) return _ExternalTmpDirectory;

                var path = MakeTempPath();

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return _ExternalTmpDirectory = path;
            }
        }

        /// <summary>
        /// Removes each file, then each subfolder recursively, directly under the tmp folder. Every
        /// entry has its own try, so one locked or vanished entry is logged and the rest are still
        /// removed. The outer catch covers failures in resolving or listing the folder.
        /// </summary>
        public static void ClearTempData()
        {
            try
            {
                var path = MakeTempPath();
                if (Directory.Exists(path))
                {
                    foreach (string fileName in Directory.GetFiles(path))
                    {
                        try
                        {
                            System.IO.File.Delete(fileName);
                        }
                        catch (Exception exc)
                        {
                            Logger.WriteLine("Couldn't delete {0}: {1}", fileName, exc);
                        }
                    }
                    foreach (string dirName in Directory.GetDirectories(path))
                    {
                        try
                        {
                            Directory.Delete(dirName, true);
                        }
                        catch (Exception exc)
                        {
                            Logger.WriteLine("Couldn't delete {0}: {1}", dirName, exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLine("Clear temp data failed {0}", exc);
            }
        }

        /// <summary>
        /// Only computes the path and creates nothing. AppDataDirectoryExternalTmp and
        /// ClearTempData both use it, so they agree on one location under the cache directory.
        /// </summary>
        private static string MakeTempPath()
        {
            var cacheDir = AppDataDirectoryExternalCache;
            var path = System.IO.Path.Combine(cacheDir, "tmp");
            return path;
        }

        /// <summary>
        /// Uses a Collator for the app's configuration locale. UpdateLanguage resets the shared
        /// comparer, so a later call sorts by the new language.
        /// </summary>
        public static int CompareLocalizedString(string s1, string s2)
        {
            return LocalizedStringComparer.Instance.Compare(s1, s2);
        }

        /// <summary>
        /// Fills the client version, OS, device and locale fields of the request through
        /// PopulateDevicePropertiesInternal.
        /// </summary>
        public static void PopulateDeviceProperties(ref LDCompleteChallengeRequest req)
        {
            PopulateDevicePropertiesInternal(ref req);
        }

        /// <summary>
        /// Sets the app's resource configuration back to the system locale through
        /// PlatformResetLanguage.
        /// </summary>
        public static void ResetLanguage()
        {
            PlatformResetLanguage();
        }

        private static string _ExternalCacheDirectory = null;
        /// <summary>
        /// Uses the external cache directory when it is available, and falls back to the internal
        /// cache directory when the external one is null or the lookup throws. The chosen absolute
        /// path is cached for the rest of the process.
        /// </summary>
        public static string AppDataDirectoryExternalCache
        {
            get
            {
                if (_ExternalCacheDirectory != null) return _ExternalCacheDirectory;

                Java.IO.File cacheDir = null;
                try
                {
                    cacheDir = Application.Context.ExternalCacheDir;
                }
                catch
                {
                }
                if (cacheDir == null) cacheDir = Application.Context.CacheDir;
                _ExternalCacheDirectory = cacheDir.AbsolutePath;
                return cacheDir.AbsolutePath;
            }
        }

        /// <summary>
        /// Result receiver for the ordered broadcast sent by Exit. Android runs it after every
        /// other receiver of that broadcast, so the process is killed only after they have all
        /// handled it.
        /// </summary>
        public class SeppukuFinalizer : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                Logger.WriteLine("Killing the app!");
                Terminate();
            }
        }

        /// <summary>
        /// Exit sets this to true before its broadcast goes out; nothing in this file clears it.
        /// </summary>
        public static bool NukeAccount { get; set; }

        /// <summary>
        /// Returns at once, without killing anything here. The custom-action ordered broadcast lets
        /// other receivers react first, and SeppukuFinalizer then calls Terminate once the
        /// broadcast has passed through them all.
        /// </summary>
        public static void Exit()
        {
            Logger.WriteLine("#### Terminating the app.");
            NukeAccount = true;
            var intent = new Intent("zaldaria.intent.action.seppuku");
            Application.Context.SendOrderedBroadcast(intent, null, new SeppukuFinalizer(), null, Result.Ok, null, null);
        }

        /// <summary>
        /// Kills the current process at once, with no shutdown callbacks or cleanup.
        /// </summary>
        public static void Terminate()
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Runs on the dispatcher through DispatchAdapter. It needs an Activity-backed context and
        /// that Activity's content view, because the window token comes from that view; if either
        /// is missing it only logs.
        /// </summary>
        public static void HideKeyboard(IContextProvider context)
        {
            new DispatchAdapter().Invoke(() =>
            {
                var activity = context.GetContext();
                if (activity == null)
                {
                    Logger.WriteLine("ERROR: Can't close keyboard from outside an Activity");
                    return;
                }

                var v = activity.FindViewById(Android.Resource.Id.Content);
                if (v == null)
                {
                    Logger.WriteLine("ERROR: Can't close keyboard without a view");
                    return;
                }

                var imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
            });
        }

        /// <summary>
        /// Tests access by opening the default camera and releasing it at once. Any failure, such
        /// as denied permission or a camera held by another client, shows a localized alert through
        /// ctx and returns false.
        /// </summary>
        public static bool HasCameraAccess(IContextProvider ctx)
        {
            try
            {
                var camera = Android.Hardware.Camera.Open();
                camera.Release();
                camera = null;
                return true;
            }
            catch (Exception exc)
            {
                Logger.WriteLine("Camera access denied {0}", exc);
                PlatformTasks.AlertDialog(ctx, Vernacular.Catalog.GetString("Cannot open camera"), Vernacular.Catalog.GetString("Can't access the camera. Please check permission settings and try again!"));
                return false;
            }
        }

        /// <summary>
        /// A null ActiveNetworkInfo means there is no default network, and this reports it as
        /// unavailable.
        /// </summary>
        private static void NativeIsNetworkAvailable(ref bool available)
        {
            var connectivity = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            var networkInfo = connectivity.ActiveNetworkInfo;
            available = networkInfo != null && networkInfo.IsConnected;
        }

        /// <summary>
        /// Both comparisons are ordinal and case-sensitive. The model must match the exact name or
        /// start with "KF".
        /// </summary>
        private static void GetIsKindleFire(ref bool isKindle)
        {
            isKindle = Build.Manufacturer == "Amazon" &&
                (Build.Model == "Kindle Fire" || Build.Model.StartsWith("KF", StringComparison.Ordinal));
        }

        /// <summary>
        /// Asks for address-book permission, then passes target a lazily built list from
        /// FallbackEnumerateBasicContacts, always with force set to false. The returned task is
        /// tcs.Task, which completes only from inside the continuation once target's task finishes.
        /// </summary>
        public static Task FallbackContactsList(System.Func<IEnumerable<BasicContact>, bool, Task> target)
        {
            // AddressBook builds a new instance on each read, so a single instance is kept here
            // for both the permission request and the enumeration.
            var address_book = AddressBook;
            var tcs = new TaskCompletionSource<bool>();
            // The async lambda makes ContinueWith return a task of a task, which is not kept; tcs
            // is the only completion signal the caller sees.
            address_book.RequestPermission().ContinueWith(async (t) =>
            {
                if (t.IsCanceled || t.Exception != null)
                {
                    tcs.SetResult(false);
                }
                // When permission is denied, target still runs, with an empty list and force
                // false.
                if (!t.Result)
                {
                    Logger.WriteLine("User denied access to address book.");
                    if (!tcs.TrySetErrorsFromTask(target(new List<BasicContact>(), false)))
                    {
                        tcs.SetResult(true);
                        return;
                    }
                }
                // The sequence is lazy, so the address book is read only as target enumerates it,
                // on whatever thread target uses.
                await target(FallbackEnumerateBasicContacts(address_book), false).ContinueWith(t2 =>
                {
                    if (t2.IsCompleted)
                    {
                        tcs.SetResult(true);
                    }
                    else
                    {
                        tcs.SetResult(false);
                    }
                });
            });
            return tcs.Task;
        }

        /// <summary>
        /// Enumerate the address book on Android using the Xamarin managed API. 
        /// </summary>
        /// <remarks>
        /// Leaving this here in case the Java API fails/breaks/deprecates.
        /// </remarks>
        private static IEnumerable<BasicContact> FallbackEnumerateBasicContacts(IEnumerable<Xamarin.Contacts.Contact> addressBook)
        {
            Logger.WriteLine("iterating over contacts");
            // Shared by every email and phone of every contact, so an address seen on an earlier
            // contact is skipped on later ones. Emails are keyed by their normalized value and
            // phones by the number text as written.
            var dupe_check = new HashSet<string>();
            foreach (var contact in addressBook)
            {
                foreach (var email in contact.Emails)
                {
                    RawIdentity raw_identity;
                    try
                    {
                        // Parsing comes first, so a malformed address is logged and dropped before
                        // any name or address filter runs.
                        raw_identity = RawIdentity.Create(email.Address, RawIdentity.IdentityType.Email);
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteLine("Unable to parse contacts {0}", exc);
                        continue;
                    }

                    // The next three checks drop entries with no usable name: a null name, a name
                    // equal to the address, or an empty name.
                    if (contact.DisplayName == null)
                    {
                        continue;
                    }
                    if (email.Address == contact.DisplayName)
                    {
                        continue;
                    }
                    if (contact.DisplayName.Length == 0)
                    {
                        continue;
                    }
                    string normalized_email = raw_identity.Value;
                    // Drops addresses that end with either of two fixed suffixes, or start with
                    // one of three no-reply prefixes. All these tests ignore case and run on the
                    // normalized value.
                    if (normalized_email.EndsWith("@facebook.com", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (normalized_email.EndsWith("reply.github.com", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (normalized_email.StartsWith("noreply@", StringComparison.OrdinalIgnoreCase) ||
                        normalized_email.StartsWith("no-reply@", StringComparison.OrdinalIgnoreCase) ||
                        normalized_email.StartsWith("do_not_reply@", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Dedupe for multiline emails/phones on the same author account.
                    if (dupe_check.Contains(normalized_email))
                    {
                        continue;
                    }
                    dupe_check.Add(normalized_email);

                    var basic = new BasicContact();
                    basic.DisplayName = contact.DisplayName;
                    basic.Raw = raw_identity;
                    basic.AddressBookIdentifier = contact.Id; // this-application-scoped identifier
                    yield return basic;
                }
                // Phones are handled in a different order from emails: there is no empty-name
                // check, and the viability and normalization steps come before the dedupe.
                foreach (var phone in contact.Phones)
                {
                    if (phone.Number == contact.DisplayName)
                    {
                        continue;
                    }

                    // IsViablePhoneNumber is a static pre-check from the phone-number library.
                    // NormalizePhone can still throw for numbers that pass it, and such numbers
                    // are skipped without logging.
                    if (!PhoneNumberUtil.IsViablePhoneNumber(phone.Number))
                    {
                        continue;
                    }

                    var normalized_phone = String.Empty;
                    try
                    {
                        normalized_phone = RawIdentity.NormalizePhone(phone.Number);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Dedupe for multiline emails/phones on the same author account.
                    if (dupe_check.Contains(phone.Number))
                    {
                        continue;
                    }
                    // The key here is the number text as written, not normalized_phone.
                    dupe_check.Add(phone.Number);

                    RawIdentity raw_identity;
                    try
                    {
                        raw_identity = RawIdentity.Create(normalized_phone, RawIdentity.IdentityType.PhoneNumber);
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteLine("Unable to parse contacts {0}", exc);
                        continue;
                    }
                    var basic = new BasicContact();
                    basic.DisplayName = contact.DisplayName;
                    basic.Raw = raw_identity;
                    basic.AddressBookIdentifier = contact.Id; // this-application-scoped identifier
                    yield return basic;
                }
            }
        }

        /// <summary>
        /// Reads 2 * shortArray.Length bytes from byteArray starting at offset and fills all of
        /// shortArray. With little=true, bytes 0x34,0x12 give 0x1234; with little=false they give
        /// 0x3412. Bytes 0xFF,0xFF give -1 in either order, because the cast to short wraps.
        /// </summary>
        public static short[] ByteToShortArray(byte[] byteArray, int offset, int length, bool little, short[] shortArray)
        {
            // This check only rejects a non-positive length or a range past the end of byteArray;
            // the loop count comes from shortArray.
            if (length <= 0 || offset + length > byteArray.Length) throw new Exception("offset: " + offset + ", length: " + length + ", array length: " + byteArray.Length);
            int iByte, iShort = 0, i = offset;
            for (int len = shortArray.Length; iShort < len; i += 2)
            {
                if (little)
                {
                    iByte = byteArray[i] & 0xFF;
                    iByte |= ((byteArray[i + 1] << 8) & 0xFF00);
                }
                else
                {
                    iByte = byteArray[i] << 8;
                    iByte |= byteArray[i + 1] & 0xFF;
                }
                shortArray[iShort] = (short)iByte;
                iShort += 1;
            }
            return shortArray;
        }
        
        /// <summary>
        /// Writes two bytes for each input short into res, starting at index 0, so res needs at
        /// least 2 * inp.Length bytes or an IndexOutOfRangeException is thrown. Each sample
        /// allocates a 2-byte array through ShortToBytes.
        /// </summary>
        public static void ShortArrToByteArr(short[] inp, byte[] res, bool little)
        {
            int j = 0;
            byte[] b = null;
            for (int i = 0; i < inp.Length; i++)
            {
                b = ShortToBytes(inp[i], little);
                res[j++] = b[0];
                res[j++] = b[1];
            }
        }
        
        /// <summary>
        /// Reverses one step of ByteToShortArray: -2 (0xFFFE) becomes FE,FF little-endian and FF,FE
        /// big-endian.
        /// </summary>
        public static byte[] ShortToBytes(short v, bool little)
        {
            byte[] data = new byte[2];
            if (little)
            {
                data[0] = (byte)((v >> 0) & 0xFF);
                data[1] = (byte)((v >> 8) & 0xFF);
            }
            else
            {
                data[0] = (byte)((v >> 8) & 0xFF);
                data[1] = (byte)((v >> 0) & 0xFF);
            }
            return data;
        }

        /// <summary>
        /// The phone-number utility is built once, on a thread-pool task, at the first request.
        /// Lazy's default thread-safe mode gives every caller the same Task, so a failed build is
        /// also handed back on every later call.
        /// </summary>
        private static Lazy<Task<PhoneNumberUtil>> _Lazy = new Lazy<Task<PhoneNumberUtil>>(() => Task.Run(() => PhoneNumberUtil.GetInstance()));
        public static Task<PhoneNumberUtil> GetPhoneNumberUtilAsync()
        {
            return _Lazy.Value;
        }

        /// <summary>
        /// Reads the version name of the app's own package. Locale comes through OmletUILocale,
        /// which refreshes the cached locale first. System is true only if that package is
        /// installed with the system flag.
        /// </summary>
        private static void PopulateDevicePropertiesInternal(ref LDCompleteChallengeRequest req)
        {
            req.ClientVersion = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
            req.Type = "Android";
            req.Model = Build.Model;
            req.OsVersion = Build.VERSION.Release;
            req.Manufacturer = Build.Manufacturer;
            req.Locale = OmletUILocale.Language;
            req.System = IsSystemApp("zaldaria.omlet");
        }

        private static void FlushDNSCacheInternal()
        {
            try
            {
                Logger.WriteLine("flushing dns cache");
                _resolv_flush_cache_for_default_iface();
            }
            catch (Exception exc)
            {
                Logger.WriteLine("Failed to flush dns cache " + exc);
            }
        }

        /// <summary>
        /// Native resolver entry in the C library. If the symbol is missing the call throws, and
        /// FlushDNSCacheInternal logs that.
        /// </summary>
        [DllImport("c", EntryPoint = "_resolv_flush_cache_for_default_iface")]
        private static extern void _resolv_flush_cache_for_default_iface();

        /// <summary>
        /// Remote http(s) images are downloaded synchronously into a temp file, which blocks the
        /// calling thread. A local file URI then goes to DroidPlatformImage with longEdge as both
        /// the width and height bound.
        /// </summary>
        public static ImageReference ResizeImage(Uri uri, int longEdge,
            bool square = false, bool forceOpaque = false)
        {
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                // GetTempFileName creates an empty file, which FileMode.Create then overwrites.
                // The file stays on disk after resizing.
                var fileName = System.IO.Path.GetTempFileName();
                using (var download = new WebClient().OpenRead(uri.AbsoluteUri))
                {
                    using (var sw = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        download.CopyTo(sw);
                    }
                }
                uri = new Uri(string.Format("file://{0}", fileName));
            }
            // The image job is disposed as soon as GetImageReference returns.
            using (var job = new DroidPlatformImage(Application.Context, Android.Net.Uri.Parse(uri.AbsoluteUri)))
            {
                return job.GetImageReference(longEdge, longEdge,
                    square ? ImageShape.Square : ImageShape.Input,
                    forceOpaque ? ImageOpacity.Opaque : ImageOpacity.Input);
            }
        }

        public static ImageReference ResizeImageFromIntent(Android.Net.Uri uri, int longEdge,
            bool square = false, bool forceOpaque = false)
        {
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                var fileName = System.IO.Path.GetTempFileName();
                using (var download = new WebClient().OpenRead(uri.ToString()))
                {
                    using (var sw = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        download.CopyTo(sw);
                    }
                }

                uri = Android.Net.Uri.Parse(string.Format("file://{0}", fileName));
            }
            using (var job = new DroidPlatformImage(Application.Context, uri))
            {
                return job.GetImageReference(longEdge, longEdge,
                    square ? ImageShape.Square : ImageShape.Input,
                    forceOpaque ? ImageOpacity.Opaque : ImageOpacity.Input);
            }
        }

        /// <summary>
        /// Always asks for a circle with transparent opacity, unlike the resize helpers, which keep
        /// the source shape and opacity unless told otherwise.
        /// </summary>
        public static ImageReference MakeCircleImage(global::System.Uri uri, int longEdge)
        {
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                var fileName = System.IO.Path.GetTempFileName();
                using (var download = new WebClient().OpenRead(uri.AbsoluteUri))
                {
                    using (var sw = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        download.CopyTo(sw);
                    }
                }
                uri = new Uri(string.Format("file://{0}", fileName));
            }
            using (var job = new DroidPlatformImage(Application.Context, global::Android.Net.Uri.Parse(uri.AbsoluteUri)))
            {
                return job.GetImageReference(longEdge, longEdge, ImageShape.Circle, ImageOpacity.Transparent);
            }
        }

        /// <summary>
        /// Wraps an in-memory bitmap without encoding it, and copies its pixel size into the
        /// reference.
        /// </summary>
        public static ImageReference GetDirectImageReference(Bitmap image)
        {
            ImageReference result;
            result = new ImageReference() { DirectImage = image, Width = image.Width, Height = image.Height };
            return result;
        }

        /// <summary>
        /// With InJustDecodeBounds set, BitmapFactory reads only the header to fill size and MIME
        /// type, and allocates no pixel buffer. For bytes it cannot decode, width and height come
        /// back as -1 and the MIME type as null. The stream wraps the caller's array.
        /// </summary>
        public static ImageReference GetImageReference(byte[] image)
        {
            ImageReference result;
            result = new ImageReference() { Image = new System.IO.MemoryStream(image) };
            var options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeByteArray(image, 0, image.Length, options);
            result.Width = options.OutWidth;
            result.Height = options.OutHeight;
            result.MimeType = options.OutMimeType;
            return result;
        }

        /// <summary>
        /// Opens the blob's local file for reading with ReadWrite sharing, so a writer may still
        /// hold the file open; the caller owns the returned stream. A missing file throws from the
        /// FileStream constructor.
        /// </summary>
        public static ImageReference GetImageReferenceByHash(byte[] hash)
        {
            ImageReference result;
            var path = GarteviaBlobProcessor.LocalPathForBlob(hash);
            result = new ImageReference() { Image = new System.IO.FileStream(path, System.IO.FileMode.Open, FileAccess.Read, System.IO.FileShare.ReadWrite) };
            var options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(path, options);
            result.Width = options.OutWidth;
            result.Height = options.OutHeight;
            result.MimeType = options.OutMimeType;
            return result;
        }

        /// <summary>
        /// File.Replace needs dst to already exist. Passing null means no backup copy of dst is
        /// kept.
        /// </summary>
        public static void ReplaceFile(string src, string dst)
        {
            System.IO.File.Replace(src, dst, null);
        }

        public static IEnumerable<string> ListFilesRecursive(string folder, string pattern)
        {
            return Directory.EnumerateFiles(folder, "*.json", SearchOption.AllDirectories);
        }

        /// <summary>
        /// Decodes iLBC packets from a CAF container and streams them as 16-bit mono PCM to an
        /// AudioTrack at the file's sample rate. A 38-byte packet selects 20 ms frames and a
        /// 50-byte packet 30 ms frames; any other size logs and returns without playing. The method
        /// contains no await, so the whole playback, including the wait for it to finish, runs on
        /// the calling thread.
        /// </summary>
        public static async Task PlayIlbc(CafAudioFormat caff, CancellationToken cancellation, int msOffset = 0)
        {
            // Used both as the AudioTrack buffer size in bytes and as the size of the PCM output
            // scratch array.
            int byteSize = 16000;
            short dnSpeech;
            if (caff.BytesPerPacket == 38) dnSpeech = 20;
            else if (caff.BytesPerPacket == 50) dnSpeech = 30;
            else
            {
                Logger.WriteLine("invalid ilbc!");
                return;
            }

            int bytesPerPacket = caff.BytesPerPacket;
            int bytesInBuffer = byteSize;

            var track = new AudioTrack(Android.Media.Stream.Music, (int)caff.SampleRate, ChannelConfiguration.Mono,
                Android.Media.Encoding.Pcm16bit, bytesInBuffer, AudioTrackMode.Stream);

            var decoder = new iLBC.ilbc_decoder(dnSpeech, 1);
            byte[] nextSample;
            nextSample = new byte[bytesInBuffer];
            // Holds one packet as shorts: a 38-byte packet fills 19 shorts.
            short[] samples = new short[bytesPerPacket / 2];
            // Sized to the decoder's block length, which the decoder fills per packet.
            short[] speech = new short[decoder.ULP_inst.blockl];

            var startTimeMillis = CommonUtils.CurrentTimeMillis();
            track.Play();
            // Playback starts at DataOffset, the first byte after the CAF header; i then moves
            // forward one packet per loop.
            int i = (int)caff.DataOffset;
            int totalms = 0;
            int nsampbytes = 0;
            while (!cancellation.IsCancellationRequested && i < caff.RawData.Length)
            {
                // The final packet may be shorter than bytesPerPacket. Such a partial packet
                // cannot fill the samples array, so playback stops before it.
                var blockSize = Math.Min(bytesPerPacket, caff.RawData.Length - i);
                if (blockSize < bytesPerPacket) break;
                // Packet bytes are read little-endian into samples before decoding.
                PlatformUtils.ByteToShortArray(caff.RawData, i, blockSize, true, samples);
                decoder.decode(speech, samples, 1);

                // Bytes of PCM produced per packet: the block length times 2 bytes per 16-bit
                // sample.
                var nsampbyesout = decoder.ULP_inst.blockl * 2;
                PlatformUtils.ShortArrToByteArr(speech, nextSample, true);
                if (!cancellation.IsCancellationRequested)
                {
                    track.Write(nextSample, 0, nsampbyesout);
                }
                nsampbytes += nsampbyesout;
                i += blockSize;
                // Tracks total playback length: 100 packets of 38 bytes add 100 × 20 = 2000 ms.
                totalms += dnSpeech;
            }
            if (!cancellation.IsCancellationRequested)
            {
                // Pads the written total with silence up to the next multiple of byteSize. For
                // example, 35,000 bytes written leaves 35,000 % 16,000 = 3,000, so 13,000 zero
                // bytes are added. When the total is already a multiple, a full 16,000 bytes are
                // added.
                var remainder = byteSize - (nsampbytes % byteSize);
                track.Write(new byte[remainder], 0, remainder);
            }

            // Waits for the end of playback by elapsed wall-clock time against totalms, not by
            // track position, polling every 15 ms. Cancellation leaves early, and the track is
            // still flushed, stopped and released.
            while (!cancellation.IsCancellationRequested)
            {
                var nowMillis = CommonUtils.CurrentTimeMillis();
                var remainingMs = totalms - (nowMillis - startTimeMillis);
                if (remainingMs > 0)
                {
                    System.Threading.Thread.Sleep(15);
                }
                else
                {
                    break;
                }
            }
            track.Flush();
            track.Stop();
            track.Release();
        }

        /// <summary>
        /// Only http and https are downloaded; file, content and other schemes come back unchanged.
        /// </summary>
        public static Android.Net.Uri EnsureLocalContent(Android.Net.Uri uri)
        {
            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                var fileName = System.IO.Path.GetTempFileName();
                using (var download = new WebClient().OpenRead(uri.ToString()))
                {
                    using (var download_dest = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        download.CopyTo(download_dest);
                    }
                }
                uri = Android.Net.Uri.Parse(string.Format("file://{0}", fileName));
            }
            return uri;
        }

        /// <summary>
        /// Converts to an Android URI and downloads remote sources, then opens the stream through
        /// the ContentResolver, which handles both file and content schemes. The caller must
        /// dispose the stream.
        /// </summary>
        public static System.IO.Stream GetReadableStream(System.Uri source)
        {
            var uri = Android.Net.Uri.Parse(source.AbsoluteUri);

            uri = EnsureLocalContent(uri);

            return Application.Context.ContentResolver.OpenInputStream(uri);
        }

        public static System.IO.Stream GetReadableStreamFromIntent(Android.Net.Uri source)
        {
            var uri = EnsureLocalContent(source);

            return Application.Context.ContentResolver.OpenInputStream(uri);
        }

        /// <summary>
        /// The duration metadata is in milliseconds, so "12345" gives 12.345 seconds; missing
        /// metadata gives 0.
        /// </summary>
        public static double NumberOfSecondsInVideo(Uri videoUri)
        {
            var mmr = new MediaMetadataRetriever();
            mmr.SetDataSource(Application.Context, Android.Net.Uri.Parse(videoUri.AbsoluteUri));
            string durationStr = mmr.ExtractMetadata(MetadataKey.Duration);
            if (durationStr == null) return 0;
            return Convert.ToDouble(durationStr) / 1000.0;  // convert from ms to s
        }

        /// <summary>
        /// Note the argument order: height, then width. Example: a 400×300 source into 100×100
        /// gives xScale 0.25 and yScale 0.333, so scale is 0.333. The scaled size is 133.3×100,
        /// with left at -16.7 and top at 0, so about 16.7 px is cut from each side.
        /// </summary>
        public static Bitmap ScaleCenterCrop(Bitmap source, int newHeight, int newWidth) 
        {
            int sourceWidth = source.Width;
            int sourceHeight = source.Height;

            // Compute the scaling factors to fit the new height and width, respectively.
            // To cover the final image, the final scaling will be the bigger 
            // of these two.
            float xScale = (float) newWidth / sourceWidth;
            float yScale = (float) newHeight / sourceHeight;
            float scale = Math.Max(xScale, yScale);

            // Now get the size of the source bitmap when scaled
            float scaledWidth = scale * sourceWidth;
            float scaledHeight = scale * sourceHeight;

            // Let's find out the upper left coordinates if the scaled bitmap
            // should be centered in the new size give by the parameters
            float left = (newWidth - scaledWidth) / 2;
            float top = (newHeight - scaledHeight) / 2;

            // The target rectangle for the new, scaled version of the source bitmap will now
            // be
            var targetRect = new RectF(left, top, left + scaledWidth, top + scaledHeight);

            // Finally, we create a new bitmap of the specified size and draw our new,
            // scaled bitmap onto it.
            Bitmap dest = Bitmap.CreateBitmap (newWidth, newHeight, source.GetConfig());
	        Canvas canvas = new Canvas(dest);
	        canvas.DrawBitmap(source, null, targetRect, null);
            // The destination bitmap is detached before the canvas is disposed. The source bitmap
            // is left for the caller to recycle.
            canvas.SetBitmap(null);
            canvas.Dispose();

	        return dest;
        }

        /// <summary>
        /// A lazy sequence: nothing runs until it is enumerated. From Jelly Bean on, the work goes
        /// to FramesFromVideoJellybean. Older versions step from startTime by timeStep seconds
        /// until the duration or maxFrames is reached, yielding null wherever no frame decodes.
        /// </summary>
        public static IEnumerable<ImageReference> FramesFromVideo(Uri videoUri, 
            double startTime, double timeStep, int maxFrames,
            int longEdge = default(int), bool square = false)
        {
#pragma warning disable 618
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
#pragma warning restore 618
            {
                foreach (var imageReference in FramesFromVideoJellybean(videoUri, startTime, timeStep,
                                                                        maxFrames, longEdge, square))
                {
                    yield return imageReference;
                }
                yield break;
            }
            // The finally below releases this retriever when enumeration ends or the enumerator is
            // disposed early.
            var mmr = new MediaMetadataRetriever();
            mmr.SetDataSource(Application.Context, Android.Net.Uri.Parse(videoUri.AbsoluteUri));
            try
            {
                var numberOfSeconds = NumberOfSecondsInVideo(videoUri);
                int frame = 0;
                for( double t = startTime ; 
                     t < numberOfSeconds && frame < maxFrames ;
                     t += timeStep, frame++ )
                {
                    // Seconds to microseconds for GetFrameAtTime: t = 1.5 gives 1,500,000.
                    var usec = (long)(t*1000000.0);
                    var nextFrame = mmr.GetFrameAtTime(usec, Option.Closest);
                    if (null == nextFrame)
                    {
                        yield return null;
                        continue;
                    }
                    // Non-square frames go through a JPEG temp file at quality 75 and then
                    // ResizeImage, which bounds both sides by longEdge. Square frames are
                    // centre-cropped in memory to longEdge × longEdge. In both cases the decoded
                    // frame is recycled once it has been copied.
                    if (!square)
                    {
                        var framePath = TempFilePath("dat");
                        using (var file = new FileStream(framePath, FileMode.Create, FileAccess.Write))
                        {
                            nextFrame.Compress(Bitmap.CompressFormat.Jpeg, 75, file);
                        }
                        nextFrame.Recycle();
                        yield return ResizeImage(new Uri(framePath), longEdge, square);
                    }
                    else
                    {
                        var resized = ScaleCenterCrop(nextFrame, longEdge, longEdge);
                        nextFrame.Recycle();
                        yield return GetDirectImageReference(resized);
                    }


                }
            }
            finally
            {
                mmr.Release();
            }
        }
        /// <summary>
        /// Reads width, height and rotation from the metadata; if any is missing or unparsable,
        /// size falls back to longEdge and rotation to 0. It then picks an output size and a
        /// texture matrix and lets FrameExtractor decode every Nth frame. N is (int)(timeStep ×
        /// 30), so timeStep 0.5 gives 15 and timeStep 0.02 gives 0.
        /// </summary>
        public static IEnumerable<ImageReference> FramesFromVideoJellybean(Uri videoUri, 
            double startTime, double timeStep, int maxFrames,
            int longEdge = default(int), bool square = false)
        {
            var context = Application.Context;

            var androidVideoUri = Android.Net.Uri.Parse(videoUri.AbsoluteUri);
            var mmr = new MediaMetadataRetriever();

            int width = longEdge;
            int height = longEdge;
            int rotation = 0;
            try
            {
                // The retriever is used only for metadata and is released before any frame is
                // extracted.
                mmr.SetDataSource(context, androidVideoUri);
                try
                {
                    width = int.Parse(mmr.ExtractMetadata(MetadataKey.VideoWidth));
                }
                catch (Exception)
                { }
                try
                {
                    height = int.Parse(mmr.ExtractMetadata(MetadataKey.VideoHeight));
                }
                catch (Exception)
                { }
                try
                {
                    rotation = int.Parse(mmr.ExtractMetadata(MetadataKey.VideoRotation));
                }
                catch (Exception)
                { }
            }
            finally
            {
                mmr.Release();
            }

            if (!square)
            {
                // Fits the frame inside longEdge while keeping its aspect ratio, using integer
                // division. With 1920×1080 and longEdge 640, the width test gives height = 640 ×
                // 1080 / 1920 = 360 and width 640, and the height test then passes. A longEdge of
                // 0 keeps the native size.
                if (longEdge != 0)
                {
                    // Scale so that the longEdge us capped
                    if (width > longEdge)
                    {
                        // fit margin width
                        height = longEdge * height / width;
                        width = longEdge;
                    }
                    if (height > longEdge)
                    {
                        // fit margin height
                        width = longEdge * width / height;
                        height = longEdge;
                    }
                }

                // The Matrix calls multiply on the right, so a texture coordinate is first shifted
                // to centre on 0, then flipped in y, rotated by the metadata angle about z, and
                // shifted back.
                var matrix = new float[16];
                Android.Opengl.Matrix.SetIdentityM(matrix, 0);
                Android.Opengl.Matrix.TranslateM(matrix, 0, 0.5f, 0.5f, 0.0f);
                Android.Opengl.Matrix.RotateM(matrix, 0, rotation, 0, 0, 1);
                Android.Opengl.Matrix.ScaleM(matrix, 0, 1, -1, 1);
                Android.Opengl.Matrix.TranslateM(matrix, 0, -0.5f, -0.5f, 0);

                var frames = FrameExtractor.GetNthFrames(context, androidVideoUri, (int)(timeStep * 30), width, height, maxFrames, matrix);
                foreach (var imageReference in frames)
                {
                    yield return imageReference;
                }
                yield break;
            }
            else
            {
                // Square

                if (longEdge > width || longEdge > height || longEdge == 0)
                {
                    longEdge = Math.Min(width, height);
                }


                // Scales the frame so its shorter side equals longEdge: 1920×1080 with longEdge
                // 360 has minEdge 1080, giving 640×360.
                var minEdge = Math.Min(width, height);
                if (minEdge > longEdge)
                {
                    width = longEdge * width / minEdge;
                    height = longEdge * height / minEdge;
                }

                var matrix = new float[16];
                Android.Opengl.Matrix.SetIdentityM(matrix, 0);
                Android.Opengl.Matrix.TranslateM(matrix, 0, 0.5f, 0.5f, 0.0f);
                // The extra scale narrows the sampled texture to a centred square. For an
                // unrotated 640×360 frame with longEdge 360, x is scaled by 0.5625 and y by 1, so
                // only the middle 56.25% of the width is drawn into the 360×360 output.
                Android.Opengl.Matrix.ScaleM(matrix, 0, (float)longEdge / (float)width, (float)longEdge / (float)height, 1);
                Android.Opengl.Matrix.RotateM(matrix, 0, rotation, 0, 0, 1);
                Android.Opengl.Matrix.ScaleM(matrix, 0, 1, -1, 1);
                Android.Opengl.Matrix.TranslateM(matrix, 0, -0.5f, -0.5f, 0);

                var frames = FrameExtractor.GetNthFrames(context, androidVideoUri, (int)(timeStep * 30), longEdge, longEdge, maxFrames, matrix);
                foreach (var imageReference in frames)
                {
                    yield return imageReference;
                }
            }
        }

        /// <summary>
        /// Takes the first item of a one-frame sequence with timeStep 1. On the pre-Jelly Bean
        /// path, that item is null if no frame decodes at startTime. First throws
        /// InvalidOperationException when startTime is at or past the duration there, because the
        /// sequence is then empty.
        /// </summary>
        public static ImageReference FrameFromVideo(Uri videoUri,
            double startTime = 0, int longEdge = default(int), bool square = false)
        {
            return FramesFromVideo(videoUri, startTime, 1, 1, longEdge, square).First();
        }

        /// <summary>
        /// Column order matters: OptimizedEnumerateBasicContactsList reads indexes 1 to 5 as name,
        /// MIME type, data, lookup key and photo URI; index 0 is never read.
        /// </summary>
        private static readonly string[] _FromColumns = new string[] { "_id", "display_name", "mimetype", "data1", "lookup", "photo_uri" };
        /// <summary>
        /// Limits the provider query to email and phone rows and has the provider drop rows whose
        /// data equals the display name; the enumerator repeats that check.
        /// </summary>
        private static readonly string _Selection = "mimetype IN ('vnd.android.cursor.item/email_v2','vnd.android.cursor.item/phone_v2') AND data1 != display_name";

        /// <summary>
        /// The provider query runs right away on the caller's thread, but the rows are turned into
        /// contacts lazily as target enumerates them. force is passed on unchanged.
        /// </summary>
        public static Task ContactsList(System.Func<IEnumerable<BasicContact>, bool, Task> target, bool force)
        {
            var contacts = Application.Context.ContentResolver.Query(
                ContactsContract.Data.ContentUri, _FromColumns, _Selection, null, null);

            return target(OptimizedEnumerateBasicContactsList( contacts ), force);
        }

        /// <summary>
        /// Enumerate the address book on Android using the Java API.
        /// </summary>
        private static IEnumerable<BasicContact> OptimizedEnumerateBasicContactsList(ICursor cursor)
        {
            Logger.WriteLine("iterating over contacts");
            var dupe_check = new HashSet<string>();

            // A null cursor gives an empty sequence; the log line and the set above still run
            // first.
            if (cursor == null)
                yield break;

            while (cursor.MoveToNext())
            {
                string name = cursor.GetString(1);
                string type = cursor.GetString(2);
                string data = cursor.GetString(3);
                string lookupKey = cursor.GetString(4);
                string photo = cursor.GetString(5);

                // Blank lookup keys become null, so contacts without an identifier always carry
                // null rather than an empty string.
                if (string.IsNullOrEmpty(lookupKey))
                {
                    lookupKey = null;
                    Logger.WriteLine("*** Scanned a contact with no addressbookIdentifier! " + name);
                }

                // Email rows follow the same filter chain as the fallback enumerator: name checks,
                // parse, suffix and prefix filters, then dedupe on the normalized address.
                if (type == "vnd.android.cursor.item/email_v2")
                {
                    if (name == null || data == name || name.Length == 0)
                    {
                        continue;
                    }
                    RawIdentity raw_identity;
                    try
                    {
                        raw_identity = RawIdentity.Create(data, RawIdentity.IdentityType.Email);
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteLine("Unable to parse contacts {0}", exc);
                        continue;
                    }
                    string normalized_email = raw_identity.Value;

                    if (normalized_email.EndsWith("@facebook.com", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (normalized_email.EndsWith("reply.github.com", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (normalized_email.StartsWith("noreply@", StringComparison.OrdinalIgnoreCase) ||
                        normalized_email.StartsWith("no-reply@", StringComparison.OrdinalIgnoreCase) ||
                        normalized_email.StartsWith("do_not_reply@", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Dedupe for multiline emails/phones on the same author account.
                    if (dupe_check.Contains(normalized_email))
                    {
                        continue;
                    }
                    dupe_check.Add(normalized_email);

                    yield return new BasicContact()
                    {
                        AddressBookIdentifier = lookupKey,
                        DisplayName = name,
                        Raw = raw_identity,
                        AddressBookPhoto = photo,
                    };
                }
                else if (type == "vnd.android.cursor.item/phone_v2")
                {
                    // Phone rows are deduplicated by normalized number, so differently formatted
                    // copies of one number collapse to one entry. There is no empty-name check for
                    // phones.
                    if (data == name)
                    {
                        continue;
                    }

                    if (!PhoneNumberUtil.IsViablePhoneNumber(data))
                    {
                        continue;
                    }

                    var normalized_phone = string.Empty;
                    try
                    {
                        normalized_phone = RawIdentity.NormalizePhone(data);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Dedupe for multiline emails/phones on the same author account.
                    if (dupe_check.Contains(normalized_phone))
                    {
                        continue;
                    }
                    dupe_check.Add(normalized_phone);
                    RawIdentity raw_identity;
                    try
                    {
                        raw_identity = RawIdentity.Create(normalized_phone, RawIdentity.IdentityType.PhoneNumber);
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteLine("Unable to parse contacts {0}", exc);
                        continue;
                    }

                    yield return new BasicContact()
                    {
                        AddressBookIdentifier = lookupKey,
                        DisplayName = name,
                        Raw = raw_identity,
                        AddressBookPhoto = photo,
                    };
                }
            }
        }

        /// <summary>
        /// Expects columns in the order MIME type, data, contact id (indexes 0, 1 and 2). It keeps
        /// one identity per contact and drops every contact with any identity in filter. It returns
        /// up to limit identities, where limit ≤ 0 means all, in the Dictionary's unspecified
        /// enumeration order.
        /// </summary>
        public static List<RawIdentity> GetRawIdentityFromContactCursor(ICursor cursor, int limit, HashSet<RawIdentity> filter)
        {
            if (null == filter)
            {
                filter = new HashSet<RawIdentity>();
            }
            var rawIdentities = new HashSet<RawIdentity>();
            // memo holds the chosen identity per contact id; matches holds contact ids with at
            // least one identity found in filter.
            var memo = new Dictionary<long, RawIdentity>();
            var matches = new HashSet<long>();

            // The cursor is closed only on this path, when it had at least one row. A continue
            // inside the do-while jumps to the MoveToNext test, so skipped rows still move the
            // cursor on.
            if (cursor != null && cursor.MoveToFirst())
            {
                do
                {
                    var contactId = cursor.GetLong(2);
                    var type = cursor.GetString(0);
                    var value = cursor.GetString(1);
                    RawIdentity raw = null;

                    if (type == "vnd.android.cursor.item/phone_v2")
                    {
                        if (!PhoneNumberUtil.IsViablePhoneNumber(value))
                        {
                            continue;
                        }

                        var normalizedPhone = string.Empty;
                        try
                        {
                            normalizedPhone = RawIdentity.NormalizePhone(value);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        try
                        {
                            raw = RawIdentity.Create(normalizedPhone, RawIdentity.IdentityType.PhoneNumber);
                        }
                        catch (Exception exc)
                        {
                            Logger.WriteLine("Unable to parse contacts {0}", exc);
                            continue;
                        }
                    }
                    else if (type == "vnd.android.cursor.item/email_v2")
                    {
                        try
                        {
                            raw = RawIdentity.Create(value, RawIdentity.IdentityType.Email);
                        }
                        catch (Exception exc)
                        {
                            Logger.WriteLine("Unable to parse contacts {0}", exc);
                            continue;
                        }
                    }

                    if (raw != null)
                    {
                        // Dedupe and filter
                        if (filter.Contains(raw))
                        {
                            // the contact has been interacted with
                            matches.Add(contactId);
                        }
                        else
                        {
                            // A phone row always replaces what is stored, while an email row is
                            // stored only if nothing is yet. Example for one contact: email A,
                            // then phone B, then phone C leaves C; phone B, then email A leaves B.
                            if (memo.ContainsKey(contactId) && raw.Type == RawIdentity.IdentityType.PhoneNumber)
                            {
                                // prefer to recommend phone number over email
                                memo.Remove(contactId);
                            }
                            if (!memo.ContainsKey(contactId))
                            {
                                memo.Add(contactId, raw);
                            }
                        }
                    }
                }
                while (cursor.MoveToNext());
                cursor.Close();
            }

            // Filter matches are applied only after the whole scan, so a filtered identity on any
            // row of a contact removes that contact, even if its chosen row came first.
            foreach (var memoEntry in memo)
            {
                if (!matches.Contains(memoEntry.Key))
                {
                    rawIdentities.Add(memoEntry.Value);
                    if (limit > 0 && rawIdentities.Count >= limit)
                    {
                        break;
                    }
                }
            }

            return rawIdentities.ToList();
        }

        /// <summary>
        /// Starred email and phone rows of every contact, without a row limit, minus any contact
        /// that has an identity in filter.
        /// </summary>
        public static List<RawIdentity> GetStarredContacts(HashSet<RawIdentity> filter = null)
        {
            var projection = new string[] {
                ContactsContract.Data.InterfaceConsts.Mimetype,
                ContactsContract.Data.InterfaceConsts.Data1,
                ContactsContract.Data.InterfaceConsts.ContactId
            };
            var selection = "(mimetype='vnd.android.cursor.item/email_v2' OR mimetype='vnd.android.cursor.item/phone_v2') AND starred='1'";
            var contacts = Application.Context.ContentResolver.Query(
                ContactsContract.Data.ContentUri, projection, selection, null, null);

            return GetRawIdentityFromContactCursor(contacts, 0, filter); //zero limit means unlimited
        }

        /// <summary>
        /// Non-starred rows contacted within the last year, most contacted first. n = 5 fetches at
        /// most 15 rows and returns at most 5 identities.
        /// </summary>
        public static List<RawIdentity> GetTopContactedContacts(int n, HashSet<RawIdentity> filter = null)
        {
            var projection = new string[] {
                ContactsContract.Data.InterfaceConsts.Mimetype,
                ContactsContract.Data.InterfaceConsts.Data1,
                ContactsContract.Data.InterfaceConsts.ContactId
            };
            long oneYearAgo = 0;
            // Converted through CommonUtils.DateTimeToJavaTimestamp to compare against the
            // provider's last_time_contacted column.
            oneYearAgo = CommonUtils.DateTimeToJavaTimestamp(DateTime.Now.AddYears(-1));
            var selection = "(mimetype='vnd.android.cursor.item/email_v2' OR mimetype='vnd.android.cursor.item/phone_v2') AND starred='0' AND last_time_contacted>" + oneYearAgo;
            var sortOrder = "times_contacted DESC LIMIT " + (n * 3);//multiply by 3 to get more raw contacts which are likely to be duplicated for the same person and thus reduce size of list returned by function

            var contacts = Application.Context.ContentResolver.Query(
                ContactsContract.Data.ContentUri, projection, selection, null, sortOrder);

            return GetRawIdentityFromContactCursor(contacts, n, filter);
        }

        // Get the phone number of this device
        public static string GetPhoneNumberForDevice()
        {
            // Returns null when there is no telephony service. Line1Number itself can be null or
            // empty when the SIM does not provide it.
            TelephonyManager telephonyManager = Application.Context.GetSystemService(Context.TelephonyService) as TelephonyManager;
            return null == telephonyManager ? null : telephonyManager.Line1Number;
        }

        /// <summary>
        /// The network operator string starts with the 3-digit mobile country code, so "12345"
        /// gives 123. An empty operator, or a string whose first three characters are not a number,
        /// gives -1. A string shorter than three characters also gives -1, because Substring throws
        /// into the catch.
        /// </summary>
        public static int GetMcc()
        {
            var context = Application.Context;
            TelephonyManager telephonyManager =
                (TelephonyManager)context.GetSystemService(Context.TelephonyService);
            string networkOperator = telephonyManager.NetworkOperator;
            if (!string.IsNullOrEmpty(networkOperator))
            {
                try
                {
                    int mcc = int.Parse(networkOperator.Substring(0, 3));
                    return mcc;
                }
                catch
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the region-format locale: the language must start with "zh" and the country must
        /// end with "tw", both ignoring case. Every read also logs the pair.
        /// </summary>
        public static bool IsTaiwan
        {
            get
            {
                var language = OmletRegionFormatLocale.Language;
                var country = OmletRegionFormatLocale.Country;
                Logger.WriteLine("Language == " + language + ", Country == " + country);
                return language.StartsWith("zh", StringComparison.OrdinalIgnoreCase) &&
                    country.EndsWith("tw", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Plain settable flag, kept apart from IsInChina and not derived from the locale.
        /// </summary>
        private static bool _IsChina = false;
        public static bool IsChina
        {
            get { return _IsChina; }
            set { _IsChina = value; }
        }

        /// <summary>
        /// Same test as IsTaiwan with "en" and "us"; every read also logs.
        /// </summary>
        public static bool IsUS
        {
            get
            {
                var language = OmletRegionFormatLocale.Language;
                var country = OmletRegionFormatLocale.Country;
                Logger.WriteLine("Language == " + language + ", Country == " + country);
                return language.StartsWith("en", StringComparison.OrdinalIgnoreCase) &&
                    country.EndsWith("us", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Both locale properties and CurrentRegion refresh the shared cache on every read, so they
        /// follow LanguageManager changes without an explicit reset. Both locale properties return
        /// the same cached OmletLocale.
        /// </summary>
        public static OmletLocale OmletUILocale
        {
            get { RefreshLocaleInfo(); return _OmletLocale; }
        }

        public static OmletLocale OmletRegionFormatLocale
        {
            get { RefreshLocaleInfo(); return _OmletLocale; }
        }

        public static OmletRegionInfo CurrentRegion
        {
            get { RefreshLocaleInfo(); return _OmletRegionInfo; }
        }

        /// <summary>
        /// Reads the system configuration, not the app's, so an in-app language change does not
        /// affect it.
        /// </summary>
        private static void NativeISORegion(ref string country)
        {
            country = Resources.System.Configuration.Locale.Country;
        }

        private static OmletLocale _OmletLocale;
        private static OmletRegionInfo _OmletRegionInfo;
        private static object RefreshLocaleInfo_LockObj = new object();
        /// <summary>
        /// Key of the last built locale, taken from Java Locale.toString. The empty start value
        /// forces the first refresh.
        /// </summary>
        private static string LastCachedLocaleInfoKey = string.Empty;
        /// <summary>
        /// The effective locale is the app's chosen language code through TranslateLocale when one
        /// is set, and otherwise the default Java locale. An unlocked key check skips work when
        /// nothing changed. The lock and second check keep two threads from rebuilding _OmletLocale
        /// and _OmletRegionInfo at once.
        /// </summary>
        private static void RefreshLocaleInfo()
        {
            var jLocale = Java.Util.Locale.Default;

            // if current language not the same as current locale, let's translate it
            var language = LanguageManager.CurrentLanguageCode;
            if (!string.IsNullOrEmpty(language))
            {
                jLocale = TranslateLocale(language);
            }

            var key = jLocale.ToString();
            if (LastCachedLocaleInfoKey != key)
            {
                lock (RefreshLocaleInfo_LockObj)
                {
                    key = jLocale.ToString();
                    if (LastCachedLocaleInfoKey != key)
                    {
                        try
                        {
                            var locale = jLocale;

                            var lang = string.Empty;
                            var country = string.Empty;
                            // There's a bug in android <= 20 that jLocale.Language does not handle
                            // UN M.49 code correctly, so extracting the locale name in brute-force method
                            // reference: http://www.unicode.org/cldr/data/charts/available_locales.html
                            if (string.IsNullOrEmpty(locale.Variant) || locale.Variant.Length != 2 || locale.Variant == "POSIX")
                            {
                                // A variant counts as the region only when it is exactly two
                                // characters and not "POSIX". Language "aa", country "BB", variant
                                // "CC" gives lang "aa-BB" and country "CC".
                                lang = locale.Language;
                                country = locale.Country;
                            }
                            else
                            {
                                lang = locale.Language + "-" + locale.Country;
                                country = locale.Variant;
                            }

                            // A missing country is guessed from the language, with US as the
                            // fallback. A country that is not two letters is treated as a UN M.49
                            // area when it is all digits, such as a three-digit code; otherwise it
                            // becomes US.
                            if (string.IsNullOrEmpty(country))
                            {
                                country = OmletLocale.GuessCountryFromLanguage(lang, "US");
                            }
                            else if (country.Length != 2)
                            {
                                country = country.ToCharArray().All(x => char.IsDigit(x)) ? OmletLocale.GetCountryFromUNM49(country, "US") : "US";
                            }
                            // supported is built below from lang before TransformLocaleLanguage
                            // rewrites it, so it keeps the OS form, for example "zh-TW".
                            country = country.ToUpper();

                            // any language code working in OS don't need to integrate with region now.
                            // E.g, zh-CN, zh-TW
                            var supported = string.Format("{0}-{1}", lang, country);

                            // Weblate requires some language code encoded in different way,
                            // E.g. zh-hans-cn ==> zh-cn, zh-hant-(tw|hk|mo|sg) --> zh-tw
                            lang = TransformLocaleLanguage(lang.ToLower(), country, "en");

                            // Trace for language zh, country TW: supported is "zh-TW",
                            // TransformLocaleLanguage gives "zh-tw", which maps to "zh-hant", so
                            // translationCode is "zh-hant_TW". For en and US it is "en_US".
                            var translationCode = lang;
                            if (!string.IsNullOrEmpty(country))
                            {
                                translationCode = translationCode + "_" + country;
                            }

                            _OmletLocale = new OmletLocale(translationCode, lang, country, supported);
                        }
                        catch (Exception exc)
                        {
                            Logger.WriteLine("failed to refresh locale info, fallback to en_US!\n{0}", exc);
                            _OmletLocale = new OmletLocale("en_US", "en", "US", "en-US");
                        }
                        finally
                        {
                            try
                            {
                                // Region info is always rebuilt from whatever locale was just
                                // stored, including the en_US fallback. The key is recorded even
                                // after a failure, so a failing locale is not retried on every
                                // read.
                                _OmletRegionInfo = new OmletRegionInfo(_OmletLocale.Country);
                            }
                            catch (Exception exc)
                            {
                                Logger.WriteLine("failed to create region info, fallback to US!\n{0}", exc);
                                _OmletRegionInfo = new OmletRegionInfo("US");
                            }
                            LastCachedLocaleInfoKey = key;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps lowercase language or language-country codes to script-tagged Chinese codes; codes
        /// not listed pass through TransformLocaleLanguage unchanged.
        /// </summary>
        private static Dictionary<string, string> LocaleLanguageMap = new Dictionary<string, string> 
        {
            { "zh", "zh-hant" },
            { "zh-cht", "zh-hant" },
            { "zh-chs", "zh-hans" },
            { "zh-tw", "zh-hant" },
            { "zh-cn", "zh-hans" },
            { "zh-hk", "zh-hant" },
            { "zh-mo", "zh-hans" },
            { "zh-sg", "zh-hans" }
        };

        /// <summary>
        /// Plain "zh" is first joined with the lowercase country, so zh with TW gives "zh-tw",
        /// which maps to "zh-hant", and zh with SG gives "zh-sg", which maps to "zh-hans". Without
        /// a country, "zh" maps to "zh-hant". default_language is returned only if a map value is
        /// null.
        /// </summary>
        private static string TransformLocaleLanguage(string language , string country, string default_language = "en")
        {
            if (language == "zh" && !string.IsNullOrEmpty(country))
            {
                language = language + "-" + country.ToLower();
            }

            string transformed = null;
            if (LocaleLanguageMap.TryGetValue(language, out transformed))
            {
                return transformed ?? default_language;
            }

            return language;
        }
        
        /// <summary>
        /// Gives the region's name in the default Java locale, for example "FR" becomes "France" in
        /// an English locale. Any exception gives null.
        /// </summary>
        public static string GetLocalizedCountryName(string country_code)
        {
            try
            {
                var locale = new Java.Util.Locale("", country_code);
                return locale.DisplayCountry;
            }
            catch
            { }
            return null;
        }

        public static void BroadcastEvent(string omletEvent)
        {
            // Unordered broadcast; a receiver must register for the full composed action, fixed
            // prefix plus omletEvent.
            var intent = new Intent(string.Format("zaldaria.intent.action.{0}", omletEvent));
            Application.Context.SendBroadcast(intent);
        }


        /// <summary>
        /// Zero-length animations with FillAfter that leave a view fully transparent (first) or
        /// fully opaque (second). They are shared static instances, so every view that uses one
        /// shares the same Animation object.
        /// </summary>
        public static readonly AlphaAnimation ClearAlphaAnimation = new AlphaAnimation(0, 0) { Duration = 0, FillAfter = true };
        public static readonly AlphaAnimation ClearAlphaAnimationOn = new AlphaAnimation(1, 1) { Duration = 0, FillAfter = true };


        /// <summary>
        /// Workaround for KitKat android bug 38878 - http://code.google.com/p/android/issues/detail?id=38878
        /// Crashes (listView->gotToTop) within GridView fastScroll.
        /// </summary>
        private class FastScrollHackListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            readonly AdapterView _AdapterView;
            readonly bool _Enable;
            public FastScrollHackListener(AdapterView adapterView, bool enableFastScroll)
            {
                _AdapterView = adapterView;
                _Enable = enableFastScroll;
            }
            /// <summary>
            /// Runs once after the next layout. A list or grid whose Java peer is gone (Handle
            /// zero) is ignored. Fast scroll is set off and then to the requested value, and the
            /// listener removes itself before invalidating the view.
            /// </summary>
            public void OnGlobalLayout()
            {
                var listView = _AdapterView as ListView;
                if (listView != null && listView.Handle == IntPtr.Zero) { listView = null; }
                var gridView = _AdapterView as GridView;
                if (gridView != null && gridView.Handle == IntPtr.Zero) { gridView = null; }
                if (listView != null) { listView.FastScrollEnabled = false; }
                if (gridView != null) { gridView.FastScrollEnabled = false; }
                if (listView != null) { listView.FastScrollEnabled = _Enable; }
                if (gridView != null) { gridView.FastScrollEnabled = _Enable; }
                _AdapterView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                _AdapterView.Invalidate();
            }
        }

        /// <summary>
        /// Only GridView and ListView are accepted; any other AdapterView throws
        /// UnsupportedOperationException. On KitKat only, the change waits for the next global
        /// layout through FastScrollHackListener; every other version applies it at once.
        /// </summary>
        public static void SetFastScrolledEnabled(AdapterView adapterView, bool enable)
        {
            var gridView = adapterView as GridView;
            var listView = adapterView as ListView;
            if (gridView != null)
            {
                gridView = (GridView)adapterView;
                listView = null;
            }
            else if (listView != null)
            {
                listView = (ListView)adapterView;
                gridView = null;
            }
            else
            {
                throw new Java.Lang.UnsupportedOperationException("setFastScrolledEnabled is only available for gridView/listView");
            }

            var version = Build.VERSION.SdkInt;
            if (version == BuildVersionCodes.Kitkat)
            {
                adapterView.ViewTreeObserver.AddOnGlobalLayoutListener(new FastScrollHackListener(adapterView, enable));
            }
            else if (gridView != null)
            {
                gridView.FastScrollEnabled = enable;
            }
            else if (listView != null)
            {
                listView.FastScrollEnabled = enable;
            }
        }

        /// <summary>
        /// Wraps a Collator for the locale in the app configuration when Instance is first read.
        /// Reset replaces the Lazy, so the next Instance read builds a new collator, while
        /// instances already obtained keep the old one.
        /// </summary>
        private class LocalizedStringComparer : Comparer<string>
        {
            private Collator CurrentCollator;

            private static Lazy<LocalizedStringComparer> _Instance = new Lazy<LocalizedStringComparer>(() => new LocalizedStringComparer());

            private LocalizedStringComparer()
            {
                var locale = Application.Context.Resources.Configuration.Locale;
                CurrentCollator = Collator.GetInstance(locale);
            }

            public static LocalizedStringComparer Instance { get { return _Instance.Value; } }

            public static void Reset()
            {
                _Instance = new Lazy<LocalizedStringComparer>(() => new LocalizedStringComparer());
            }

            public override int Compare(string x, string y)
            {
                return CurrentCollator.Compare(x, y);
            }
        }

        /// <summary>
        /// Version name of the app's own package; any failure gives an empty string instead of an
        /// exception.
        /// </summary>
        public static string OmletVersion
        {
            get
            {
                try
                {
                    var context = Application.Context;
                    return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static float FontScale { get { return Application.Context.Resources.Configuration.FontScale; } }
        public static string FontFamily { get { return "sans-serif"; } }
        public static string FontFamilyLight { get { return "sans-serif-light"; } }
        public static string FontFamilyMedium { get { return "sans-serif-condensed"; } }
        /// <summary>
        /// CSS pixel sizes scaled by the user's font scale and formatted with an English culture,
        /// so the decimal separator is a dot. With FontScale 1.5, FontSize20px is "30px" and
        /// FontSize11px is "16.5px".
        /// </summary>
        public static string FontSize10px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 10.0f * FontScale); } }
        public static string FontSize11px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 11.0f * FontScale); } }
        public static string FontSize12px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 12.0f * FontScale); } }
        public static string FontSize13px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 13.0f * FontScale); } }
        public static string FontSize14px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 14.0f * FontScale); } }
        public static string FontSize15px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 15.0f * FontScale); } }
        public static string FontSize16px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 16.0f * FontScale); } }
        public static string FontSize17px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 17.0f * FontScale); } }
        public static string FontSize18px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 18.0f * FontScale); } }
        public static string FontSize19px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 19.0f * FontScale); } }
        public static string FontSize20px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 20.0f * FontScale); } }
        public static string FontSize21px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 21.0f * FontScale); } }
        public static string FontSize22px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 22.0f * FontScale); } }
        public static string FontSize23px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 23.0f * FontScale); } }
        public static string FontSize24px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 24.0f * FontScale); } }
        public static string FontSize25px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 25.0f * FontScale); } }
        public static string FontSize26px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 26.0f * FontScale); } }
        public static string FontSize27px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 27.0f * FontScale); } }
        public static string FontSize28px { get { return string.Format(AppSupport.EnglishCulture, "{0}px", 28.0f * FontScale); } }

        /// <summary>
        /// The provider is cast straight to Context, so it must be one. Returns true if either the
        /// GPS or the network provider is enabled; a provider check that throws counts as disabled.
        /// </summary>
        public static bool LocationAvailable(IContextProvider context)
        {
            var ctx = (Context)context;
            var lm = (LocationManager)ctx.GetSystemService("location");
            var gps_enabled = false;
            var network_enabled = false;

            try
            {
                gps_enabled = lm.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch (Exception)
            {

            }
            try
            {
                network_enabled = lm.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch (Exception)
            {

            }
            return gps_enabled ? true : network_enabled;
        }

        public static PlatformType Platform { get { return PlatformType.Android; } }

        public static string ParseEmailAddress(string address)
        {
            try
            {
                var mailAddress = new MailAddress(address);
                return mailAddress.Address;
            }
            catch (Exception)
            {
                Logger.WriteLine("bad email address {0}", address);
                throw;
            }
        }

        // Which version of the client this is
        public static string ClientVersion
        {
            get
            {
                return "4;android";
            }
        }

        /// <summary>
        /// Fixed to false, so GetScreenResourceStream, GetAssetStream and GetAssetUrl always use
        /// packaged assets.
        /// </summary>
        private static bool UseExternalStyles
        {
            get { return false; }
        }
        private static bool? _UseExternalStyles = null;
        private static readonly string _ExternalStylesPath =
            System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "OmletStyles");

        /// <summary>
        /// Random host and page names for LaunchNativeHandlerIfPossible, which builds from them a
        /// probe URL that no app is likely to have registered for.
        /// </summary>
        private static string _Probe1 = CommonUtils.RandomHexString(8);
        private static string _Probe2 = CommonUtils.RandomHexString(8);

        /// <summary>
        /// Returns the system-configured proxy from WebRequest.
        /// </summary>
        public static IWebProxy NativeWebProxy
        {
            get
            {
                return WebRequest.GetSystemWebProxy();
            }
        }

        /// <summary>
        /// Resource names are relative to Core/Parts in the APK assets; Assets.Open throws when the
        /// asset is missing.
        /// </summary>
        public static System.IO.Stream GetScreenResourceStream(string resource)
        {
            if (UseExternalStyles)
            {
                var path = System.IO.Path.Combine(_ExternalStylesPath, resource);
                if (System.IO.File.Exists(path))
                {
                    return new FileStream(path, FileMode.Open, FileAccess.Read);
                }
            }
            return GetAssetStream("Core/Parts/" + resource);
        }

        public static System.IO.Stream GetAssetStream(string resource)
        {
            if (UseExternalStyles)
            {
                var path = System.IO.Path.Combine(_ExternalStylesPath, "Assets", resource);
                if (System.IO.File.Exists(path))
                {
                    return new FileStream(path, FileMode.Open, FileAccess.Read);
                }
            }
            return Application.Context.Resources.Assets.Open(resource);
        }

        public static string GetAssetUrl(string asset)
        {
            if (UseExternalStyles)
            {
                var path = System.IO.Path.Combine(_ExternalStylesPath, "Assets", asset);
                if (System.IO.File.Exists(path))
                {
                    return string.Format("file://{0}", path);
                }
            }
            return System.IO.Path.Combine("file:///android_asset", asset);
        }

        /// <summary>
        /// Turns display rotation into an absolute orientation and allows for devices that are
        /// landscape at rotation 0. If rotation 0 or 180 shows a taller-than-wide screen, or 90 or
        /// 270 a wider one, rotations map directly. Otherwise the mapping shifts by a quarter turn,
        /// so such a device at Rotation90 reports ReversePortrait. A square display takes the
        /// second branch.
        /// </summary>
        public static ScreenOrientation GetScreenOrientation(Activity activity)
        {
            var rotation = activity.WindowManager.DefaultDisplay.Rotation;
            var metrics = new DisplayMetrics();
            activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            int width = metrics.WidthPixels;
            int height = metrics.HeightPixels;
            ScreenOrientation orientation;
            if (((rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180) && height > width) ||
                ((rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270) && width > height))
            {
                switch (rotation)
                {
                    case SurfaceOrientation.Rotation0:
                        orientation = ScreenOrientation.Portrait;
                        break;
                    case SurfaceOrientation.Rotation90:
                        orientation = ScreenOrientation.Landscape;
                        break;
                    case SurfaceOrientation.Rotation180:
                        orientation = ScreenOrientation.ReversePortrait;
                        break;
                    case SurfaceOrientation.Rotation270:
                        orientation = ScreenOrientation.ReverseLandscape;
                        break;
                    default:
                        Logger.WriteLine("Unknown screen orientation. Defaulting to portrait.");
                        orientation = ScreenOrientation.Portrait;
                        break;
                }
            }
            else
            {
                switch (rotation)
                {
                    case SurfaceOrientation.Rotation0:
                        orientation = ScreenOrientation.Landscape;
                        break;
                    case SurfaceOrientation.Rotation90:
                        orientation = ScreenOrientation.ReversePortrait;
                        break;
                    case SurfaceOrientation.Rotation180:
                        orientation = ScreenOrientation.ReverseLandscape;
                        break;
                    case SurfaceOrientation.Rotation270:
                        orientation = ScreenOrientation.Portrait;
                        break;
                    default:
                        Logger.WriteLine("Unknown screen orientation. Defaulting to landscape.");
                        orientation = ScreenOrientation.Landscape;
                        break;
                }
            }
            return orientation;
        }

        /// <summary>
        /// A width of 0 means not yet computed; InvalidateScreenRect sets it back to that state.
        /// </summary>
        private static RectangleF _ScreenRect;

        public static void InvalidateScreenRect()
        {
            _ScreenRect.Width = 0;
            _ScreenRect.Height = 0;
        }

        /// <summary>
        /// Screen size in density-independent units, cached until InvalidateScreenRect clears the
        /// width. The full fractional density is used, so a density of 1.5 divides by 1.5.
        /// </summary>
        public static RectangleF ScreenRect
        {
            get
            {
                if (_ScreenRect.Width > 0) return _ScreenRect;

                // Reads the app's resource metrics, while _Density reads the system resources.
                var metrics = Application.Context.Resources.DisplayMetrics;
                _ScreenRect = new RectangleF()
                {
                    Width = (float)metrics.WidthPixels / metrics.Density,
                    Height = (float)metrics.HeightPixels / metrics.Density
                };
                return _ScreenRect;
            }
        }

        /// <summary>
        /// Not cached. DensityDpi is the bucketed dpi, so 1080 px at 480 dpi gives 2.25 inches.
        /// </summary>
        public static RectangleF ScreenRectInches
        {
            get
            {
                var metrics = Application.Context.Resources.DisplayMetrics;
                return new RectangleF()
                {
                    Width = (float)metrics.WidthPixels / (int)metrics.DensityDpi,
                    Height = (float)metrics.HeightPixels / (int)metrics.DensityDpi
                };
            }
        }

        public static float ScreenDensity { get { return _Density; } }

        /// <summary>
        /// At density 3.0, 100 px becomes 33.33 dp.
        /// </summary>
        public static float ConvertPixToDip(float px)
        {
            return px / _Density;
        }

        /// <summary>
        /// The integer version truncates: 100 px at density 3.0 becomes 33.
        /// </summary>
        public static int ConvertPixToDip(int px)
        {
            return (int)(px / _Density);
        }

        /// <summary>
        /// Truncates: 5 dp at density 1.5 is 7.5, which becomes 7.
        /// </summary>
        public static int ConvertDipToPix(int dip)
        {
            return (int)(dip * _Density);
        }

        public static string UserAgent
        {
            get
            {
                // Built once per process from the OS release, manufacturer and model; the two
                // device fields are joined with a pipe.
                return _UserAgent ?? (
                    _UserAgent = string.Format("Mozilla/5.0; (MSIX/0.1; Android {0}; {1})", Build.VERSION.Release, string.Format("{0}|{1}", Build.Manufacturer, Build.Model)));
            }
        }
        private static string _UserAgent = null;

        public static string PLATFORM_DDX_RESOURCE
        {
            get
            {
#pragma warning disable 618
                // Devices below Ice Cream Sandwich get the alternate DDX script.
                if (Build.VERSION.SdkInt < BuildVersionCodes.IceCreamSandwich)
                {
                    return "Scaffolding/Droid_DDX2.js";
                }
                return "Scaffolding/Droid_DDX.js";
#pragma warning restore 618
            }
        }
        public const string PLATFORM_CSS_RESOURCE = "Scaffolding/Droid_Platform.css";
        public static System.IO.Stream LoadPlatformCss()
        {
            return GetScreenResourceStream(PLATFORM_CSS_RESOURCE);
        }

        /// <summary>
        /// A new AddressBook on every read, so callers that need the same instance twice must keep
        /// it themselves.
        /// </summary>
        public static Xamarin.Contacts.AddressBook AddressBook
        {
            get
            {
                return new Xamarin.Contacts.AddressBook(Application.Context);
            }
        }

        public static bool IsBriveria
        {
            get
            {
                string manufacturer = Build.Manufacturer;
                // A null or empty manufacturer also counts as a match, as it does in IsGalvorio.
                return (string.IsNullOrEmpty(manufacturer) || manufacturer.Equals("briveria", StringComparison.OrdinalIgnoreCase));
            }
        }

        public static bool IsGalvorio
        {
            get
            {
                string manufacturer = Build.Manufacturer;
                return (string.IsNullOrEmpty(manufacturer) || manufacturer.Equals("galvorio", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// True only when the package is installed and its ApplicationInfo has the System flag. A
        /// package that is not installed makes GetPackageInfo throw; that is logged and gives
        /// false.
        /// </summary>
        public static bool IsSystemApp(string appId)
        {
            try
            {
                var packageInfo = Application.Context.PackageManager.GetPackageInfo(appId, PackageInfoFlags.MetaData);
                return packageInfo != null && packageInfo.ApplicationInfo != null && (packageInfo.ApplicationInfo.Flags & ApplicationInfoFlags.System) != (ApplicationInfoFlags)0;
            }
            catch (Exception exc)
            {
                Logger.WriteLine("System app check failed for '{0}': {1}", appId, exc);
                return false;
            }
        }

        public static bool VersionGreaterOrEqual(int major, int minor)
        {
#pragma warning disable 618
            return major <= (int)Build.VERSION.SdkInt;
#pragma warning restore 618
        }

        public static string AppDataDirectoryPrivate
        {
            get
            {
                // The Personal special folder, which on Android is the app's private files
                // directory.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Tries to open url in a suitable app and returns true when it dealt with the URL,
        /// including when it only showed an error because required was set. Schemes that don't
        /// start with "http" launch the default view intent directly. For http(s), activities that
        /// also answer a random probe URL are removed, and the rest are launched directly (one) or
        /// through a chooser (several). False means the caller should handle it.
        /// </summary>
        public static bool LaunchNativeHandlerIfPossible(string url, Context context, bool required, Bundle extras)
        {
            Uri serverEndpoint;
            Android.Net.Uri uri;
            try
            {
                serverEndpoint = new Uri(url);
                uri = global::Android.Net.Uri.Parse(url);
            }
            catch (Exception exc)
            {
                Logger.WriteLine("Error parsing URI for API routing, {0}", exc);
                if (required)
                {
                    PlatformTasks.AlertDialog(context as IContextProvider, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("No application available to open this link"));
                    return true;
                }
                return false;
            }

            var viewIntent = new Intent(Intent.ActionView, uri);
            var pm = context.PackageManager;

            IList<ResolveInfo> handlers =
                    pm.QueryIntentActivities(viewIntent, PackageInfoFlags.MatchDefaultOnly);
            if (handlers.Count == 0)
            {
                if (required)
                {
                    PlatformTasks.AlertDialog(context as IContextProvider, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("No application available to open this link"));
                    return true;
                }
                return false;
            }
            if (!serverEndpoint.Scheme.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                if (extras != null)
                {
                    viewIntent.PutExtras(extras);
                }
                context.StartActivity(viewIntent);
                return true;
            }
            // Because the host and page are random, any activity that resolves this URL handles
            // generic web links, and the filter below drops those activities.
            var checkIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("http://{0}.com/{1}.html", _Probe1, _Probe2)));
            IList<ResolveInfo> generics = pm.QueryIntentActivities(checkIntent, PackageInfoFlags.MatchDefaultOnly);

            // [Design] This removes all the ways that could be "in the same app", 
            //          but wouldn't be app launching.
            handlers = handlers.Where(info => !generics.Any(browser =>
                        (browser.ActivityInfo.PackageName == info.ActivityInfo.PackageName
                        && browser.ActivityInfo.Name == info.ActivityInfo.Name))).ToList();

            if (handlers.Count > 0)
            {
                var intents = new List<Intent>();
                foreach (var handler in handlers)
                {
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetComponent(new ComponentName(
                        handler.ActivityInfo.PackageName,
                        handler.ActivityInfo.Name));
                    if (extras != null)
                    {
                        intent.PutExtras(extras);
                    }
                    intents.Add(intent);
                }
                if (intents.Count == 1)
                {
                    context.StartActivity(intents[0]);
                }
                else
                {
                    // The chooser uses the first intent as its target and takes the rest as
                    // initial intents, so the first is removed before the extra array is built.
                    var chooserIntent = Intent.CreateChooser(intents[0], Vernacular.Catalog.GetString("Choose App"));
                    intents.RemoveAt(0);
                    var intentExtras = new IParcelable[intents.Count];
                    for (int i = 0; i < intents.Count; ++i)
                        intentExtras[i] = intents[i];
                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, intentExtras);
                    context.StartActivity(chooserIntent);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// System display density, read on first use and cached until ConfigurationChanged clears
        /// it.
        /// </summary>
        private static float _Density { get { return __Density ?? (__Density = Resources.System.DisplayMetrics.Density).Value; } }
        private static float? __Density = null;

        /// <summary>
        /// Two script codes map to Java's Chinese locale constants. Any other code becomes a
        /// language-only Locale with no country, so a value like "pt-BR" is not split into language
        /// and region.
        /// </summary>
        public static Java.Util.Locale TranslateLocale(string locale)
        {
            if (locale.Equals("zh-hant"))
            {
                return Java.Util.Locale.TraditionalChinese;
            }
            else if (locale.Equals("zh-hans"))
            {
                return Java.Util.Locale.SimplifiedChinese;
            }
            return new Java.Util.Locale(locale);
        }

        /// <summary>
        /// Copies the system locale into the app's resource configuration and pushes it with
        /// UpdateConfiguration.
        /// </summary>
        private static void PlatformResetLanguage()
        {
            var config = Application.Context.Resources;
            config.Configuration.Locale = Resources.System.Configuration.Locale;
            Application.Context.Resources.UpdateConfiguration(config.Configuration, config.DisplayMetrics);
        }

        /// <summary>
        /// From Honeycomb on, stores the code and, if it differs from the configuration language,
        /// applies it in place. That means resetting the comparer and catalog, updating resources,
        /// retranslating stored notifications under the storage lock, and sending an ordered
        /// broadcast with a custom action. Older versions ask the user first; on a true result they
        /// store the code and kill the process.
        /// </summary>
        public static void UpdateLanguage(IContextProvider context, string language)
        {
#pragma warning disable 618
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
#pragma warning restore 618
            {
                LanguageManager.CurrentLanguageCode = language;

                var ctx = Application.Context;
                var conf = ctx.Resources;
                var currentLang = LanguageManager.CurrentLanguageCode;
                // An empty code, or one equal to the configuration's current language, leaves
                // resources, catalog and notifications as they are.
                if (currentLang != string.Empty
                    && currentLang != conf.Configuration.Locale.Language)
                {
                    conf.Configuration.Locale = TranslateLocale(language);
                    LocalizedStringComparer.Reset();
                    Vernacular.Catalog.Reset();
                    ctx.Resources.UpdateConfiguration(conf.Configuration, conf.DisplayMetrics);
                    // now update up our notifications
                    lock (App.Shared.Storage)
                    {
                        App.Shared.Storage.App.TranslateNotifications();
                    }
                    var intent = new Intent("zaldaria.intent.action.concuss");
                    ctx.SendOrderedBroadcast(intent, null);
                }
            }
            else
            {
                var task = PlatformTasks.ConfirmationDialog(context,
                    Vernacular.Catalog.GetString("Omlet needs to close", "https://telmo.s3.amazonaws.com/translation/2014_June_V1/SettingsHtmlProvider_485_1.jpg"),
                    Vernacular.Catalog.GetString("Omlet needs to close to finish changing to a new language.", "https://telmo.s3.amazonaws.com/translation/2014_June_V1/SettingsHtmlProvider_485_2.jpg"),
                    Vernacular.Catalog.GetString("Cancel", "OK/Cancel"),
                    Vernacular.Catalog.GetString("OK", "OK/Cancel"));
                task.ContinueWith(t2 =>
                {
                    if (t2.Result)
                    {
                        LanguageManager.CurrentLanguageCode = language;
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion).DieOnException();
            }
        }

        /// <summary>
        /// longEdge is given in dp and converted to pixels before the blob URL is built: 100 at
        /// density 2.5 becomes 250.
        /// </summary>
        public static Uri UrlForBlob(byte[] hash, int? longEdge = null, bool webKitSafe = true)
        {
            if (longEdge.HasValue)
                longEdge = (int)(longEdge.Value * _Density);
            return GarteviaBlobProcessor.LocalUrlForBlob(hash, longEdge, webKitSafe);
        }

        /// <summary>
        /// Clears only the density cache; ScreenRect keeps its value until InvalidateScreenRect is
        /// called.
        /// </summary>
        public static void ConfigurationChanged()
        {
            __Density = null;
        }

        /// <summary>
        /// Decodes the whole image just to test it. A URI the resolver cannot open throws, rather
        /// than returning false.
        /// </summary>
        public static bool IsImage(System.Uri uri)
        {
            return null != global::Android.Graphics.BitmapFactory.DecodeStream(
                    global::Android.App.Application.Context.ContentResolver.OpenInputStream(global::Android.Net.Uri.Parse(uri.ToString())));
        }
    }
}
