/*
 * Maps Java objects from the Dropbox client library into C# through JNI. Each wrapper holds a
 * handle to a Java object. Property reads and writes go to that object's Java fields, and method
 * calls go to its Java methods. Class, field, method and constructor IDs are looked up on first
 * use and cached in static IntPtr fields, so each later access skips the lookup. Objects crossing
 * into Java travel as local references that the sender deletes afterwards, while values read back
 * hand their local reference to the converting helper. Entry also registers callbacks so Java code
 * can reach C# overrides of FileName and ParentPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Dropbox.Client2 {

public partial class DropboxAPI : global::Java.Lang.Object {

	public partial class DropboxLink : global::Java.Lang.Object {
		[Register ("url")]
		public string Url {
			// Reads the Java String field and converts it to a C# string. The field ID is resolved
			// on the first access and reused after that.
			get {
				// A zero ID means the lookup has not run yet. The signature must match the Java
				// field's declared type exactly, or the lookup fails at runtime.
				if (url_jfieldId == IntPtr.Zero)
					url_jfieldId = JNIEnv.GetFieldID (class_ref, "url", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, url_jfieldId);
				// TransferLocalRef lets the helper take and free the local reference in __ret. A
				// Java field holding null comes back as null, even though the property type is
				// non-nullable.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			// Builds a new Java string from value, stores it in the field, then frees the
			// temporary local reference.
			set {
				if (url_jfieldId == IntPtr.Zero)
					url_jfieldId = JNIEnv.GetFieldID (class_ref, "url", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, url_jfieldId, native_value);
				// The Java field keeps its own reference to the string, so deleting the local one
				// only frees a JNI local slot. Skipping this would exhaust local references when
				// the setter runs many times in one native frame.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Resolves the nested Java class by its binary name, where $ separates the outer and inner
		/// class. The handle is cached through the ref argument, so later reads skip the lookup.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$DropboxLink", ref java_class_handle);
			}
		}

		/// <summary>
		/// Tells the Java.Lang.Object base which Java class this wrapper binds to.
		/// </summary>
		protected override System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The C# type paired with ThresholdClass. Wrapper code compares an instance's runtime type
		/// against it to detect C# subclasses.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (DropboxLink); }
		}

		/// <summary>
		/// Wraps a Java object that already exists. transfer decides whether this wrapper takes
		/// over the given reference or leaves it with the caller.
		/// </summary>
		protected DropboxLink (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='Entry']"
	[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$Entry", DoNotGenerateAcw=true)]
	public class Entry : global::Java.Lang.Object {
		/// <summary>
		/// Static caches shared by every Entry instance: the Java field, constructor and method
		/// IDs. Each stays zero until its first lookup and is then reused.
		/// </summary>
		static IntPtr JsonExtractor_jfieldId;
		static IntPtr bytes_jfieldId;
		static IntPtr clientMtime_jfieldId;
		static IntPtr contents_jfieldId;
		static IntPtr hash_jfieldId;
		static IntPtr icon_jfieldId;
		static IntPtr isDeleted_jfieldId;
		static IntPtr isDir_jfieldId;
		static IntPtr mimeType_jfieldId;
		static IntPtr modified_jfieldId;
		static IntPtr path_jfieldId;
		static IntPtr rev_jfieldId;
		static IntPtr root_jfieldId;
		static IntPtr size_jfieldId;
		static IntPtr thumbExists_jfieldId;
		/// <summary>
		/// Filled by the class_ref property through FindClass's ref argument.
		/// </summary>
		internal static IntPtr java_class_handle;
		static IntPtr id_ctor_Ljava_util_Map_;
		static IntPtr id_ctor;
		static IntPtr id_fileName;
		static IntPtr id_parentPath;

		/// <summary>
		/// A static Java field, read and written on the class rather than on an instance, so no
		/// Handle is involved. The getter wraps the returned object and takes ownership of the
		/// local reference.
		/// </summary>
		[Register ("JsonExtractor")]
		public static global::Com.Dropbox.Client2.Jsonextract.JsonExtractor JsonExtractor {
			get {
				if (JsonExtractor_jfieldId == IntPtr.Zero)
					JsonExtractor_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JsonExtractor", "Lcom/dropbox/client2/jsonextract/JsonExtractor;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, JsonExtractor_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Jsonextract.JsonExtractor> (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (JsonExtractor_jfieldId == IntPtr.Zero)
					JsonExtractor_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JsonExtractor", "Lcom/dropbox/client2/jsonextract/JsonExtractor;");
				// Produces a local reference to value's Java object. It is deleted after the
				// store, because the static field keeps its own reference.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, JsonExtractor_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// The JNI signature "J" is a Java long. The value is passed directly with no reference
		/// handling.
		/// </summary>
		[Register ("bytes")]
		public long Bytes {
			get {
				if (bytes_jfieldId == IntPtr.Zero)
					bytes_jfieldId = JNIEnv.GetFieldID (class_ref, "bytes", "J");
				return JNIEnv.GetLongField (((global::Java.Lang.Object) this).Handle, bytes_jfieldId);
			}
			set {
				if (bytes_jfieldId == IntPtr.Zero)
					bytes_jfieldId = JNIEnv.GetFieldID (class_ref, "bytes", "J");
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, bytes_jfieldId, value);
			}
		}

		/// <summary>
		/// Same string pattern as the other String-typed fields. A null Java value reads back as
		/// null.
		/// </summary>
		[Register ("clientMtime")]
		public string ClientMtime {
			get {
				if (clientMtime_jfieldId == IntPtr.Zero)
					clientMtime_jfieldId = JNIEnv.GetFieldID (class_ref, "clientMtime", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, clientMtime_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (clientMtime_jfieldId == IntPtr.Zero)
					clientMtime_jfieldId = JNIEnv.GetFieldID (class_ref, "clientMtime", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, clientMtime_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// The Java List comes back wrapped as a non-generic IList. Its element types are whatever
		/// the Java list holds.
		/// </summary>
		[Register ("contents")]
		public IList Contents {
			get {
				if (contents_jfieldId == IntPtr.Zero)
					contents_jfieldId = JNIEnv.GetFieldID (class_ref, "contents", "Ljava/util/List;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, contents_jfieldId);
				return global::Android.Runtime.JavaList.FromJniHandle (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (contents_jfieldId == IntPtr.Zero)
					contents_jfieldId = JNIEnv.GetFieldID (class_ref, "contents", "Ljava/util/List;");
				// Converts the C# list into a local Java List reference, stores it in the field,
				// then frees the local reference.
				IntPtr native_value = global::Android.Runtime.JavaList.ToLocalJniHandle (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, contents_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// String field accessed the same way as Path and Rev: field ID cached on first use, local
		/// reference freed after conversion.
		/// </summary>
		[Register ("hash")]
		public string Hash {
			get {
				if (hash_jfieldId == IntPtr.Zero)
					hash_jfieldId = JNIEnv.GetFieldID (class_ref, "hash", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, hash_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (hash_jfieldId == IntPtr.Zero)
					hash_jfieldId = JNIEnv.GetFieldID (class_ref, "hash", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, hash_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		[Register ("icon")]
		public string Icon {
			get {
				if (icon_jfieldId == IntPtr.Zero)
					icon_jfieldId = JNIEnv.GetFieldID (class_ref, "icon", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, icon_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (icon_jfieldId == IntPtr.Zero)
					icon_jfieldId = JNIEnv.GetFieldID (class_ref, "icon", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, icon_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// "Z" is the JNI signature for boolean. The value crosses JNI directly, with no reference
		/// to free.
		/// </summary>
		[Register ("isDeleted")]
		public bool IsDeleted {
			get {
				if (isDeleted_jfieldId == IntPtr.Zero)
					isDeleted_jfieldId = JNIEnv.GetFieldID (class_ref, "isDeleted", "Z");
				return JNIEnv.GetBooleanField (((global::Java.Lang.Object) this).Handle, isDeleted_jfieldId);
			}
			set {
				if (isDeleted_jfieldId == IntPtr.Zero)
					isDeleted_jfieldId = JNIEnv.GetFieldID (class_ref, "isDeleted", "Z");
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, isDeleted_jfieldId, value);
			}
		}

		/// <summary>
		/// Boolean field, accessed the same way as IsDeleted.
		/// </summary>
		[Register ("isDir")]
		public bool IsDir {
			get {
				if (isDir_jfieldId == IntPtr.Zero)
					isDir_jfieldId = JNIEnv.GetFieldID (class_ref, "isDir", "Z");
				return JNIEnv.GetBooleanField (((global::Java.Lang.Object) this).Handle, isDir_jfieldId);
			}
			set {
				if (isDir_jfieldId == IntPtr.Zero)
					isDir_jfieldId = JNIEnv.GetFieldID (class_ref, "isDir", "Z");
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, isDir_jfieldId, value);
			}
		}

		/// <summary>
		/// String field. Its ID is cached separately from the other string fields, because each
		/// Java field has its own ID.
		/// </summary>
		[Register ("mimeType")]
		public string MimeType {
			get {
				if (mimeType_jfieldId == IntPtr.Zero)
					mimeType_jfieldId = JNIEnv.GetFieldID (class_ref, "mimeType", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, mimeType_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (mimeType_jfieldId == IntPtr.Zero)
					mimeType_jfieldId = JNIEnv.GetFieldID (class_ref, "mimeType", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, mimeType_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Held on the Java side as a String, so any date parsing is left to the caller.
		/// </summary>
		[Register ("modified")]
		public string Modified {
			get {
				if (modified_jfieldId == IntPtr.Zero)
					modified_jfieldId = JNIEnv.GetFieldID (class_ref, "modified", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, modified_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (modified_jfieldId == IntPtr.Zero)
					modified_jfieldId = JNIEnv.GetFieldID (class_ref, "modified", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, modified_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// String field with the same lazy-ID, convert-and-free pattern.
		/// </summary>
		[Register ("path")]
		public string Path {
			get {
				if (path_jfieldId == IntPtr.Zero)
					path_jfieldId = JNIEnv.GetFieldID (class_ref, "path", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, path_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (path_jfieldId == IntPtr.Zero)
					path_jfieldId = JNIEnv.GetFieldID (class_ref, "path", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, path_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// String field with the same lazy-ID, convert-and-free pattern.
		/// </summary>
		[Register ("rev")]
		public string Rev {
			get {
				if (rev_jfieldId == IntPtr.Zero)
					rev_jfieldId = JNIEnv.GetFieldID (class_ref, "rev", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, rev_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (rev_jfieldId == IntPtr.Zero)
					rev_jfieldId = JNIEnv.GetFieldID (class_ref, "rev", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, rev_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// String field with the same lazy-ID, convert-and-free pattern.
		/// </summary>
		[Register ("root")]
		public string Root {
			get {
				if (root_jfieldId == IntPtr.Zero)
					root_jfieldId = JNIEnv.GetFieldID (class_ref, "root", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, root_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (root_jfieldId == IntPtr.Zero)
					root_jfieldId = JNIEnv.GetFieldID (class_ref, "root", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, root_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Unlike Bytes, which is a Java long, this field is declared as a Java String. Reading it
		/// yields text, not a number.
		/// </summary>
		[Register ("size")]
		public string Size {
			get {
				if (size_jfieldId == IntPtr.Zero)
					size_jfieldId = JNIEnv.GetFieldID (class_ref, "size", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (((global::Java.Lang.Object) this).Handle, size_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (size_jfieldId == IntPtr.Zero)
					size_jfieldId = JNIEnv.GetFieldID (class_ref, "size", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, size_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Boolean field, accessed the same way as IsDeleted.
		/// </summary>
		[Register ("thumbExists")]
		public bool ThumbExists {
			get {
				if (thumbExists_jfieldId == IntPtr.Zero)
					thumbExists_jfieldId = JNIEnv.GetFieldID (class_ref, "thumbExists", "Z");
				return JNIEnv.GetBooleanField (((global::Java.Lang.Object) this).Handle, thumbExists_jfieldId);
			}
			set {
				if (thumbExists_jfieldId == IntPtr.Zero)
					thumbExists_jfieldId = JNIEnv.GetFieldID (class_ref, "thumbExists", "Z");
				JNIEnv.SetField (((global::Java.Lang.Object) this).Handle, thumbExists_jfieldId, value);
			}
		}

		/// <summary>
		/// Looks up the Java Entry class on first use and caches its handle in java_class_handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$Entry", ref java_class_handle);
			}
		}

		/// <summary>
		/// Serves as the target class for the nonvirtual calls made by FileName and ParentPath.
		/// </summary>
		protected override System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// FileName and ParentPath compare the runtime type against this to pick a virtual or
		/// nonvirtual call.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (Entry); }
		}

		/// <summary>
		/// Wraps an existing Java Entry reference without running any Java constructor.
		/// </summary>
		protected Entry (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register (".ctor", "(Ljava/util/Map;)V", "")]
		public Entry (IDictionary<string, global::Java.Lang.Object> p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base constructor received a zero handle, so a non-zero handle here means the
			// object is already bound to a Java peer. Creating a second Java object is skipped.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Converts the dictionary into a local Java Map reference. Every return path below
			// deletes it after the constructor call.
			IntPtr native_p0 = JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (p0);
			JValue[] __args = new JValue[] { new JValue (native_p0) };
			// A C# subclass needs its own Java peer type. The instance is therefore created from
			// the runtime type and constructor signature instead of Entry's cached constructor ID.
			if (((object) this).GetType () != typeof (Entry)) {
				SetHandle (JNIEnv.StartCreateInstance (((object) this).GetType (), "(Ljava/util/Map;)V", __args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "(Ljava/util/Map;)V", __args);
				// The Java constructor has finished with the map, so the local reference can be
				// released.
				JNIEnv.DeleteLocalRef (native_p0);
				return;
			}

			// Entry's own constructor ID, resolved once and shared by all later constructions.
			if (id_ctor_Ljava_util_Map_ == IntPtr.Zero)
				id_ctor_Ljava_util_Map_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/util/Map;)V");
			// Allocation and the constructor call are separate steps. SetHandle binds this wrapper
			// to the new Java object before the Java constructor runs.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_util_Map_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, class_ref, id_ctor_Ljava_util_Map_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		[Register (".ctor", "()V", "")]
		public Entry () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same guard as the map constructor: a wrapper already bound to a Java object skips
			// creation.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Subclass path: it creates the subclass's Java peer with an empty argument list and
			// returns early.
			if (((object) this).GetType () != typeof (Entry)) {
				SetHandle (JNIEnv.StartCreateInstance (((object) this).GetType (), "()V", new JValue [0]), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V", new JValue [0]);
				return;
			}

			// Cached no-argument constructor ID, used only when the instance is exactly Entry.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, class_ref, id_ctor, new JValue [0]);
		}

		/// <summary>
		/// Calls Java's fileName through JNI and converts the returned String. The method ID is
		/// cached on the first call.
		/// </summary>
		[global::Android.Runtime.Register ("fileName", "()Ljava/lang/String;", "GetFileNameHandler")]
		public virtual string FileName ()
		{
			if (id_fileName == IntPtr.Zero)
				id_fileName = JNIEnv.GetMethodID (class_ref, "fileName", "()Ljava/lang/String;");
			// For a plain Entry, a normal virtual call is used. For a C# subclass, a nonvirtual
			// call into Entry's Java class is made, so a subclass override calling base.FileName()
			// runs the Java implementation instead of looping back into itself.
			if ((((object) this).GetType () == ThresholdType))
				return global::Android.Runtime.JNIEnv.GetString (global::Android.Runtime.JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_fileName), JniHandleOwnership.TransferLocalRef)!;
			else
				return global::Android.Runtime.JNIEnv.GetString (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "fileName", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef)!;
		}

		/// <summary>
		/// Holds the callback delegate once built, so GetFileNameHandler creates it only once.
		/// </summary>
		static Delegate cb_fileName;
#pragma warning disable 0169
		/// <summary>
		/// Named in FileName's Register attribute. The runtime calls it to get the native callback
		/// for a C# subclass that overrides FileName.
		/// </summary>
		static Delegate GetFileNameHandler ()
		{
			if (cb_fileName is null)
				cb_fileName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_FileName);
			return cb_fileName;
		}

		/// <summary>
		/// Java-to-C# entry point. It finds the wrapper for native__this without taking ownership,
		/// calls the virtual FileName, and returns a new Java string as a local reference.
		/// </summary>
		static IntPtr n_FileName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.DropboxAPI.Entry __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.FileName ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Same virtual/nonvirtual dispatch as FileName, but for Java's parentPath method.
		/// </summary>
		[global::Android.Runtime.Register ("parentPath", "()Ljava/lang/String;", "GetParentPathHandler")]
		public virtual string ParentPath ()
		{
			// The parentPath method ID is cached on the first call and shared by all instances.
			if (id_parentPath == IntPtr.Zero)
				id_parentPath = JNIEnv.GetMethodID (class_ref, "parentPath", "()Ljava/lang/String;");
			// A nonvirtual call for subclasses prevents an override that calls base from recursing
			// through Java back into itself.
			if ((((object) this).GetType () == ThresholdType))
				return global::Android.Runtime.JNIEnv.GetString (global::Android.Runtime.JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_parentPath), JniHandleOwnership.TransferLocalRef)!;
			else
				return global::Android.Runtime.JNIEnv.GetString (global::Android.Runtime.JNIEnv.CallNonvirtualObjectMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "parentPath", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef)!;
		}

		/// <summary>
		/// Callback delegate for ParentPath, built only once.
		/// </summary>
		static Delegate cb_parentPath;
#pragma warning disable 0169
		/// <summary>
		/// Called by the runtime, through the name in ParentPath's Register attribute, to get the
		/// callback for overriding subclasses.
		/// </summary>
		static Delegate GetParentPathHandler ()
		{
			if (cb_parentPath is null)
				cb_parentPath = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ParentPath);
			return cb_parentPath;
		}

		/// <summary>
		/// Java-to-C# entry point. It returns the override's result to Java as a new local string
		/// reference.
		/// </summary>
		static IntPtr n_ParentPath (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.DropboxAPI.Entry __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ParentPath ());
		}
#pragma warning restore 0169
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='ThumbFormat']"
	[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$ThumbFormat", DoNotGenerateAcw=true)]
	public sealed class ThumbFormat : global::Java.Lang.Enum {
		/// <summary>
		/// Cached static method IDs for valueOf and values, each zero until first use.
		/// </summary>
		static IntPtr id_valueOf_Ljava_lang_String_;
		static IntPtr id_values;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='ThumbFormat']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$ThumbFormat;", "")]
		public static new global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat? ValueOf (string? p0)
		{
			// Calls the Java enum's static valueOf. Java's enum valueOf accepts only a name that
			// exactly matches a declared constant.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$ThumbFormat;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// The returned Java enum is wrapped, and its local reference passes to GetObject.
			global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat __ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// The temporary Java string for the name is freed once the call returns.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='ThumbFormat']/field[@name='JPEG']"
		[Register ("JPEG")]
		public static global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat Jpeg {
			// Reads the JPEG constant from the Java enum's static field and wraps it.
			get {
				if (JPEG_jfieldId == IntPtr.Zero)
					JPEG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JPEG", "Lcom/dropbox/client2/DropboxAPI$ThumbFormat;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, JPEG_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat> (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (JPEG_jfieldId == IntPtr.Zero)
					JPEG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JPEG", "Lcom/dropbox/client2/DropboxAPI$ThumbFormat;");
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, JPEG_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Static field ID for JPEG, resolved by the first access to Jpeg.
		/// </summary>
		static IntPtr JPEG_jfieldId;

		/// <summary>
		/// Filled by FindClass when class_ref is first read.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$ThumbFormat", ref java_class_handle);
			}
		}

		/// <summary>
		/// Binds this wrapper to the Java ThumbFormat class.
		/// </summary>
		protected override System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ThumbFormat); }
		}

		/// <summary>
		/// Internal, so ThumbFormat instances come only from wrapping Java references, such as
		/// those returned by Jpeg, Png, ValueOf and Values.
		/// </summary>
		internal ThumbFormat (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='ThumbFormat']/field[@name='PNG']"
		[Register ("PNG")]
		public static global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat Png {
			// Reads the PNG constant from the Java enum's static field and wraps it.
			get {
				if (PNG_jfieldId == IntPtr.Zero)
					PNG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PNG", "Lcom/dropbox/client2/DropboxAPI$ThumbFormat;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PNG_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat> (__ret, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				if (PNG_jfieldId == IntPtr.Zero)
					PNG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PNG", "Lcom/dropbox/client2/DropboxAPI$ThumbFormat;");
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, PNG_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Static field ID for PNG, resolved by the first access to Png.
		/// </summary>
		static IntPtr PNG_jfieldId;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='ThumbFormat']/method[@name='values' and count(parameter)=0]"
		[global::Android.Runtime.Register ("values", "()[Lcom/dropbox/client2/DropboxAPI$ThumbFormat;", "")]
		public new static global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat?[] Values ()
		{
			// Java's values() returns the constants in declaration order. GetArray converts that
			// array into a C# array of ThumbFormat wrappers.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/dropbox/client2/DropboxAPI$ThumbFormat;");
			return (global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat?[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat));
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/class[@name='ThumbSize']"
	[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$ThumbSize", DoNotGenerateAcw=true)]
	public sealed partial class ThumbSize : global::Java.Lang.Enum {
		/// <summary>
		/// Static caches for ThumbSize's constant field IDs, each zero until its first lookup.
		/// </summary>
		static IntPtr BESTFIT_1024x768_jfieldId;
		static IntPtr BESTFIT_320x240_jfieldId;
		static IntPtr BESTFIT_480x320_jfieldId;
		static IntPtr BESTFIT_640x480_jfieldId;
		static IntPtr BESTFIT_960x640_jfieldId;
		static IntPtr ICON_128x128_jfieldId;
		static IntPtr ICON_256x256_jfieldId;
		static IntPtr ICON_32x32_jfieldId;
		static IntPtr ICON_64x64_jfieldId;
		/// <summary>
		/// Holds the Java ThumbSize class handle once resolved.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Static caches for ThumbSize's method IDs, each resolved on first use.
		/// </summary>
		static IntPtr id_toAPISize;
		static IntPtr id_valueOf_Ljava_lang_String_;
		static IntPtr id_values;
	}
}

}
