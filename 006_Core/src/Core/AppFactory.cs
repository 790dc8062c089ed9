/*
 * Keeps a device-local record of which app drawer entries are pinned and which are unpinned, as
 * two XML files of app keys. ListAllApps builds the current list of available apps from the native
 * binding and the web app list. DeserializeAppsFromDisk compares the stored keys against that list
 * and writes the files back when they differ. ListUnpinnedApps and PinApp both rebuild the full
 * app list, load the reconciled keys, and then read or change them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace Core
{
	public class AppFactory
	{
		/// <summary>
		/// Created lazily on the first read of SharedInstance; the private constructor leaves that
		/// property as the only way to get an instance.
		/// </summary>
		static AppFactory _SharedInstance;
		AppFactory() {}
		public static AppFactory SharedInstance
		{
			get
			{
				if (_SharedInstance == null)
					_SharedInstance = new AppFactory();
				return _SharedInstance;
			}
		}

		string PinnedAppsFile
		{
			get
			{
				return string.Format("{0}/{1}.{2}", PlatformUtils.AppDataDirectoryPrivate, "pinned_apps", "xml");
			}
		}
		string UnpinnedAppsFile
		{
			get
			{
				return string.Format("{0}/{1}.{2}", PlatformUtils.AppDataDirectoryPrivate, "unpinned_apps", "xml");
			}
		}

		/// <summary>
		/// Apps are appended in a fixed order: core apps, built-in native apps, any platform apps,
		/// then web apps. A null result from GetPlatformApps adds nothing.
		/// </summary>
		public List<DrawerApp> ListAllApps(AppDrawerHtmlProvider.INativeBinding binding)
		{
			var allApps = new List<DrawerApp>();

			// Core apps we always show
			allApps.Add(new MoreAppsDrawerApp(binding));
			allApps.Add(binding.GetPhotoCameraApp());
			allApps.Add(binding.GetPhotoPickerApp());
			allApps.Add(new CheckInDrawerApp(binding));

			// Native apps. These depend on the binding, and the user can pin/unpin them to control visibility
			allApps.Add(new GIFSearchDrawerApp(binding));
			allApps.Add(new ImageWebSearchDrawerApp(binding));
			allApps.Add(new JiffyGIFDrawerApp(binding));
			allApps.Add(new ZXingScannerApp(binding));
			allApps.Add(binding.GetMakeStickerApp());
			allApps.Add(binding.GetEditPhotoApp());

			var nativeApps = binding.GetPlatformApps();
			if (nativeApps != null)
				allApps.AddRange(nativeApps);

			// WebApps from the app list manager
			var webApps = AppListManager.Instance.GetApps(AppListManager.AppType.Drawer);
			foreach (var webApp in webApps)
			{
				if (webApp.Callback != null && (webApp.Callback.StartsWith("http://", StringComparison.Ordinal) || webApp.Callback.StartsWith("https://", StringComparison.Ordinal)))
					allApps.Add(new WebAppDrawerApp(binding, webApp));
				else
				{
					var installer = binding.DrawerAppInstallerFromBundle(webApp);
					if (installer != null)
						allApps.Add(installer);
				}
			}

			return allApps;
		}

		/// <summary>
		/// Results follow the order of the stored unpinned keys. The reconcile step has already
		/// removed any key missing from this same allApps list, so each Find matches an app.
		/// </summary>
		public List<DrawerApp> ListUnpinnedApps(AppDrawerHtmlProvider.INativeBinding binding)
		{
			var allApps = ListAllApps(binding);
			var tuple = DeserializeAppsFromDisk(allApps);
			var pinnedAppKeys = tuple.Item1;
			var unpinnedAppKeys = tuple.Item2;

			var unpinnedApps = new List<DrawerApp>();
			foreach (var unpinned in unpinnedAppKeys)
			{
				var app = allApps.Find(x => x.Key == unpinned);
				unpinnedApps.Add(app);
			}

			return unpinnedApps;
		}

		public void PinApp(AppDrawerHtmlProvider.INativeBinding binding, string appKey)
		{
			var allApps = ListAllApps(binding);
			var tuple = DeserializeAppsFromDisk(allApps);
			var pinnedAppKeys = tuple.Item1;
			var unpinnedAppKeys = tuple.Item2;

			// A key that is not in the unpinned list throws. This includes keys that are already
			// pinned and keys that are unknown.
			if (unpinnedAppKeys.Contains(appKey))
			{
				unpinnedAppKeys.Remove(appKey);
				// Inserts before the last pinned key rather than appending. For example, pinned
				// [a, b, c] becomes [a, b, x, c].
				pinnedAppKeys.Insert(pinnedAppKeys.Count - 1, appKey);

				// Serialize changes to disk
				SerializeAppsToDisk(pinnedAppKeys, unpinnedAppKeys);
			}
			else
				throw new Exception("This app is already pinned...");
		}

		/// <summary>
		/// Returns (pinned, unpinned) key lists that match allApps. Keys for new apps are added and
		/// keys for missing apps are removed, and the files are rewritten only if something
		/// changed.
		/// </summary>
		Tuple<List<string>, List<string>> DeserializeAppsFromDisk(List<DrawerApp> allApps)
		{
			List<string> pinnedAppKeys, unpinnedAppKeys;

			var changed = false;
			var serializer = new XmlSerializer(typeof(List<string>));
			try
			{
				using (var pinnedStream = new FileStream(PinnedAppsFile, FileMode.Open, FileAccess.Read))
				using (var unpinnedStream = new FileStream(UnpinnedAppsFile, FileMode.Open, FileAccess.Read))
				{
					pinnedAppKeys = (List<string>)serializer.Deserialize(pinnedStream);
					unpinnedAppKeys = (List<string>)serializer.Deserialize(unpinnedStream);
				}
			}
			catch (FileNotFoundException)
			{
				Console.WriteLine("Creating new serialized app drawer config");
				changed = true;

				pinnedAppKeys = new List<string>();
				unpinnedAppKeys = new List<string>();
				foreach (var app in allApps)
				{
					if (app.PinnedByDefault)
						pinnedAppKeys.Add(app.Key);
					else
						unpinnedAppKeys.Add(app.Key);
				}
			}

			// Add newly supported apps. All new apps are added as unpinned
			foreach (var a in allApps)
			{
				if (!pinnedAppKeys.Contains(a.Key) && !unpinnedAppKeys.Contains(a.Key))
				{
					changed = true;
					// New apps always start unpinned, even if PinnedByDefault is true, unless the
					// files were just rebuilt.
					unpinnedAppKeys.Add(a.Key);
				}
			}
				
			// Remove uninstalled/unsupported apps
			for (int i = 0; i < pinnedAppKeys.Count; i++)
			{
				var appKey = pinnedAppKeys[i];
				if (allApps.Find(x => x.Key == appKey) == null)
				{
					changed = true;
					// Decrementing i re-checks the element that shifted into this index after the
					// removal.
					pinnedAppKeys.RemoveAt(i--);
				}
			}

			for (int i = 0; i < unpinnedAppKeys.Count; i++)
			{
				var appKey = unpinnedAppKeys[i];
				if (allApps.Find(x => x.Key == appKey) == null)
				{
					changed = true;
					unpinnedAppKeys.RemoveAt(i--);
				}
			}

			// Serialize if we updated the config
			if (changed)
				SerializeAppsToDisk(pinnedAppKeys, unpinnedAppKeys);

			return new Tuple<List<string>, List<string>>(pinnedAppKeys, unpinnedAppKeys);
		}

		void SerializeAppsToDisk(List<string> pinnedApps, List<string> unpinnedApps)
		{
			Console.WriteLine("Writing updated app drawer config to disk");

			var serializer = new XmlSerializer(typeof(List<string>));
			// FileMode.Create overwrites any existing file, so each list is fully replaced rather
			// than merged.
			using (var pinnedStream = new FileStream(PinnedAppsFile, FileMode.Create, FileAccess.Write))
			using (var unpinnedStream = new FileStream(UnpinnedAppsFile, FileMode.Create, FileAccess.Write))
			{
				serializer.Serialize(pinnedStream, pinnedApps);
				serializer.Serialize(unpinnedStream, unpinnedApps);
			}
		}
	}
}
