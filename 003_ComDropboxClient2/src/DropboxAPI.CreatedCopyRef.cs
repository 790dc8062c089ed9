using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	public partial class DropboxAPI {
		public sealed partial class CreatedCopyRef {
			/// <summary>
			/// The JNI ids CreatedCopyRef's members (DropboxAPI.ResultTypes.cs) look up once and cache: zero
			/// until the first use.
			/// </summary>
			static IntPtr copyRef_jfieldId;
			static IntPtr expiration_jfieldId;
			static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_String_;
			static IntPtr id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_;
		}
	}
}
