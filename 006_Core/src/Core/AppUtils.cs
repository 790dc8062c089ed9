/*
 * Stores named application settings as raw byte arrays in Setting objects, fetched by key from the
 * app storage context. The getters fall back to the caller's default when the key is absent or
 * holds no bytes, and the boolean overloads convert through BitConverter. Each setter updates the
 * existing Setting for a key or inserts one if none exists.
 */
using System;
using Core.Model;
using Xamarin.Auth;
using C5;

namespace Core
{
	public static partial class AppUtils
	{
		public static byte[] GetSetting(
			AppModel.AppStorageContext storage, string key,
			byte[] defaultValue)
		{
			var setting = storage.GetObjectByKey<Setting>(key);
			if (setting == null)
				return defaultValue;

			if (setting.Value == null)
				return defaultValue;

			try {
				return setting.Value;
			} catch (Exception) {
				Console.WriteLine(
					"Bad type of setting for {0}",
					key);
				return defaultValue;
			}
		}

		public static bool GetSetting(
			AppModel.AppStorageContext storage, string key,
			bool defaultValue)
		{
			var setting = storage.GetObjectByKey<Setting>(key);
			if (setting == null)
				return defaultValue;

			if (setting.Value == null)
				return defaultValue;

			try {
				// ToBoolean reads only byte 0, so any nonzero value gives true; an empty array
				// throws and the default is returned instead.
				return BitConverter.ToBoolean(setting.Value, 0);
			} catch (Exception) {
				Console.WriteLine(
					"Bad type of setting for {0}",
					key);
				return defaultValue;
			}
		}


		public static void SetSetting(AppModel.AppStorageContext storage,
			string key, byte[] value)
		{
			// Looking the key up first lets a second write update the existing Setting rather than
			// insert a duplicate.
			var setting = storage.GetObjectByKey<Setting>(key);
			if (setting == null) {
				setting = new Setting {
					Key = key,
					Value = value
				};

				storage.InsertObject(setting, null);
				return;
			}

			setting.Value = value;
			storage.UpdateObject(setting, null);
		}

		public static void SetSetting(
			AppModel.AppStorageContext storage,
			string key, bool value)
		{
			// GetBytes(bool) yields a single byte, 1 for true or 0 for false, which the bool
			// GetSetting reads back at offset 0.
			var data = BitConverter.GetBytes(value);
			var setting = storage.GetObjectByKey<Setting>(key);
			if (setting == null) {
				setting = new Setting {
					Key = key,
					Value = data
				};

				storage.InsertObject(setting, null);
				return;
			}

			setting.Value = data;
			storage.UpdateObject(setting, null);
		}
	}
}
