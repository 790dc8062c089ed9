/*
 * Keeps named sets of key/value preferences, each saved as a JSON file in a private app-data
 * folder and cached as one shared instance per name. Load builds or reuses the instance under a
 * static lock, Get reads its in-memory concurrent dictionary, and an Editor from Edit changes that
 * same dictionary before Save writes all of it to the file. Edits are seen by Get at once but
 * reach disk only on Save.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace Core
{
	public class AppPreferences
	{
		/// <summary>
		/// Read and changed only under _SyncLock, which also guards file writes, so each name maps
		/// to at most one cached instance at a time.
		/// </summary>
		private static readonly Dictionary<string, AppPreferences> _LoadedPreferences = new Dictionary<string, AppPreferences>();
		private static readonly object _SyncLock = new Object();

		private readonly ConcurrentDictionary<string, object> _Preferences;
		private readonly string _PreferencesPath;
		private readonly string _PreferencesName;

		private AppPreferences(string name)
		{
			Dictionary<string, object> rootDictionary = null;

			var preferencesDirectory = PreferencesPath;
			Directory.CreateDirectory(preferencesDirectory);
			_PreferencesName = name;
			// Load() with no name gives main.json in this folder.
			_PreferencesPath = Path.Combine(preferencesDirectory, string.Format("{0}.json", name));
			if (File.Exists(_PreferencesPath))
			{
				try
				{
					rootDictionary = JsonUtils.DeserializeObjectFromFile<Dictionary<string, object>>(_PreferencesPath);
				}
				catch (Exception ex)
				{
					// An unreadable file is logged and the store starts empty instead of failing
					// Load.
					Core.Logger.WriteLine("SEVERE: failed to get preferences\n{0}", ex);
				}
			}

			if (rootDictionary == null)
			{
				_Preferences = new ConcurrentDictionary<string, object>();
			}
			else
			{
				_Preferences = new ConcurrentDictionary<string, object>(rootDictionary);
			}
		}

		public static string PreferencesPath
		{
			get { return Path.Combine(Core.PlatformUtils.AppDataDirectoryPrivate, "prefs"); }
		}

		public static AppPreferences Load()
		{
			return Load("main");
		}

		public static AppPreferences Load(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new NullReferenceException("name");
			}

			lock (_SyncLock)
			{
				AppPreferences prefs;
				if (!_LoadedPreferences.TryGetValue(name, out prefs))
				{
					prefs = new AppPreferences(name);
					_LoadedPreferences.Add(name, prefs);
				}
				return prefs;
			}
		}

		public static void ClearCache()
		{
			lock (_SyncLock)
			{
				// Instances callers already hold stay usable; the next Load for a name rereads its
				// file.
				_LoadedPreferences.Clear();
			}
		}

		public static void DeleteAllPreferences()
		{
			lock (_SyncLock)
			{
				var prefsDirectory = PreferencesPath;
				_LoadedPreferences.Clear();
				foreach (var prefsFile in System.IO.Directory.EnumerateFiles(prefsDirectory))
				{
					try
					{
						// Each file is overwritten with an empty JSON object rather than removed;
						// a failure on one file is printed and the loop goes on.
						using (var outs = new System.IO.StreamWriter(prefsFile, false))
						{
							outs.WriteLine("{}");
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine("Failed to delete pref file {0}", ex);
					}
				}
			}
		}

		public class Editor
		{
			private readonly AppPreferences _Preferences;

			internal Editor(AppPreferences prefs)
			{
				_Preferences = prefs;
			}

			public Editor Set<T>(string key, T val)
			{
				// Null removes the key; for value types T this is never true.
				if (val == null)
				{
					object removed;
					_Preferences._Preferences.TryRemove(key, out removed);
				}
				else
				{
					_Preferences._Preferences.AddOrUpdate(key, val, (foundKey, oldVal) => val);
				}
				return this;
			}

			public void Save()
			{
				// The dictionary is copied and serialized before taking the lock, so only the file
				// write waits on other writers; StreamWriter replaces the old file content.
				var json = JsonUtils.SerializeObject(new Dictionary<string, object>(_Preferences._Preferences));
				lock (_SyncLock)
				{
					using (var outs = new System.IO.StreamWriter(_Preferences._PreferencesPath))
					{
						outs.WriteLine(json);
					}
				}
			}

			public void Delete()
			{
				lock (_SyncLock)
				{
					//delete the file, and make sure the next time AppPreferenes.Load is called, that we don't return the deleted one
					if (_LoadedPreferences.ContainsKey(_Preferences._PreferencesName))
					{
						_LoadedPreferences.Remove(_Preferences._PreferencesName);
					}

					// File.Delete does nothing if the file is already gone; values in memory
					// remain, and a later Save writes them back.
					File.Delete(_Preferences._PreferencesPath);
				}
			}
		}

		public T Get<T>(string key, T defaultValue)
		{
			object temp;
			if (_Preferences.TryGetValue(key, out temp))
			{
				// An exact runtime type is returned as is; otherwise int, float and bool are
				// converted, e.g. a stored 3.0 read as int gives 3 and a stored "true" read as
				// bool gives true. A failed conversion or any other T returns defaultValue.
				if (temp is T)
				{
					return (T)temp;
				}
				else if (typeof(T) == typeof(int))
				{
					try
					{
						return (T)(object)Convert.ToInt32(temp);
					}
					catch { }
				}
				else if (typeof(T) == typeof(float))
				{
					try
					{
						return (T)(object)Convert.ToSingle(temp);
					}
					catch { }
				}
				else if (typeof(T) == typeof(bool))
				{
					try
					{
						return (T)(object)Convert.ToBoolean(temp);
					}
					catch { }
				}
			}
			return defaultValue;
		}

		public Editor Edit()
		{
			return new Editor(this);
		}
	}
}
