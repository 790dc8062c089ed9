// Stand-in for Xamarin.Android's Android.Runtime.JNIEnv: the calls binding code makes into Java.
// No Java VM runs here (see JniRefs): classes, method and field ids are kept and handed out again
// for the same name; fields keep what is set into them; strings and arrays passed in come back
// out; a call of a Java method does nothing and answers its return type's default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        /// <summary>
        /// Always zero, since no JNI environment pointer exists here as it does under
        /// Xamarin.Android.
        /// </summary>
        public static IntPtr Handle => IntPtr.Zero;

        // Classes and ids

        public static IntPtr FindClass(string classname) => JniRefs.Class(classname).Handle;

        public static IntPtr FindClass(Type type) => FindClass(JniRefs.JavaName(type));

        // Looks the class up once and keeps it in cachedJniClassHandle.
        public static IntPtr FindClass(string className, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass(className);
            return cachedJniClassHandle;
        }

        public static IntPtr GetObjectClass(IntPtr jobject) => JniRefs.ClassOf(jobject).Handle;

        public static string GetClassNameFromInstance(IntPtr jobject) => JniRefs.ClassOf(jobject).Name;

        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz)
        {
            if (obj == IntPtr.Zero)
                return false;
            // The answer comes from the peer's .NET type, its base types and interfaces, or the
            // recorded class, not from a Java VM. A handle that resolves to no class matches every
            // object, just as java/lang/Object does.
            var want = JniRefs.Resolve(clazz) as JavaClassRef;
            if (want == null || want.Name == "java/lang/Object")
                return true;
            if (JniRefs.Resolve(obj) is IJavaObject peer)
                for (var t = peer.GetType(); t != null; t = t.BaseType)
                    if (JniRefs.JavaName(t) == want.Name || t.GetInterfaces().Any(i => JniRefs.JavaName(i) == want.Name))
                        return true;
            return JniRefs.ClassOf(obj) == want;
        }

        /// <summary>
        /// Any name and signature get an id, so a missing method or field never throws
        /// NoSuchMethodError or NoSuchFieldError as in Xamarin.Android. The same kind, name and
        /// signature on a class always yield the same id: the key "m:toString:()Ljava/lang/String;"
        /// is stored once and reused after that.
        /// </summary>
        static IntPtr Member(IntPtr kls, string kind, string name, string sig)
        {
            var cls = JniRefs.Resolve(kls) as JavaClassRef ?? JniRefs.ClassOf(kls);
            var key = kind + ":" + name + ":" + sig;
            lock (cls.Members)
            {
                if (!cls.Members.TryGetValue(key, out var id))
                    cls.Members[key] = id = JavaObjects.NewHandle();
                return id;
            }
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => Member(kls, "m", name, signature);
        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) => Member(kls, "sm", name, signature);
        public static IntPtr GetFieldID(IntPtr kls, string name, string signature) => Member(kls, "f", name, signature);
        public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) => Member(kls, "sf", name, signature);

        // References

        public static IntPtr NewGlobalRef(IntPtr jobject) => JniRefs.RefTo(JniRefs.Resolve(jobject));
        public static IntPtr NewLocalRef(IntPtr jobject) => JniRefs.RefTo(JniRefs.Resolve(jobject));
        public static void DeleteLocalRef(IntPtr jobject) => JniRefs.Delete(jobject);
        public static void DeleteGlobalRef(IntPtr jobject) => JniRefs.Delete(jobject);
        public static void DeleteWeakGlobalRef(IntPtr jobject) => JniRefs.Delete(jobject);

        /// <summary>
        /// Returns the peer's own handle, making one first if it has none, rather than a new local
        /// reference as Xamarin.Android does.
        /// </summary>
        public static IntPtr ToLocalJniHandle(IJavaObject value)
        {
            if (value == null)
                return IntPtr.Zero;
            if (value.Handle == IntPtr.Zero && value is Java.Lang.Object o)
                o.EnsureHandle();
            return value.Handle;
        }

        public static IntPtr ToJniHandle(IJavaObject value) => ToLocalJniHandle(value);

        // Instances

        public static IntPtr StartCreateInstance(IntPtr jclass, string constructorSignature, params JValue[] constructorParameters)
        {
            // The constructor signature and arguments are ignored and no Java constructor runs;
            // only a fresh instance of the class is recorded. A handle that is not a class gets an
            // instance of JniRefs.Class(null) instead.
            var cls = JniRefs.Resolve(jclass) as JavaClassRef ?? JniRefs.Class(null);
            return JniRefs.NewInstance(cls).Handle;
        }

        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) =>
            StartCreateInstance(jclass, null, constructorParameters);

        public static IntPtr StartCreateInstance(string jniClassName, string constructorSignature, params JValue[] constructorParameters) =>
            StartCreateInstance(FindClass(jniClassName), constructorSignature, constructorParameters);

        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters) =>
            StartCreateInstance(FindClass(type), jniCtorSignature, constructorParameters);

        /// <summary>
        /// Does nothing, where Xamarin.Android runs the Java constructor at this step.
        /// </summary>
        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) { }

        public static IntPtr CreateInstance(IntPtr jniClass, string signature, params JValue[] constructorParameters) =>
            StartCreateInstance(jniClass, signature, constructorParameters);

        public static IntPtr CreateInstance(string jniClassName, string signature, params JValue[] constructorParameters) =>
            StartCreateInstance(jniClassName, signature, constructorParameters);

        public static IntPtr CreateInstance(Type type, string signature, params JValue[] constructorParameters) =>
            StartCreateInstance(type, signature, constructorParameters);

        public static IntPtr AllocObject(IntPtr jclass) => StartCreateInstance(jclass, "()V");

        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => StartCreateInstance(jclass, null, parms);

        // Calls: there is no Java code behind a method, so each answers its type's default.

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { }
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => IntPtr.Zero;
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => false;
        public static sbyte CallByteMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
        public static char CallCharMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => '\0';
        public static short CallShortMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
        public static long CallLongMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
        public static float CallFloatMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
        public static double CallDoubleMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;

        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }
        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => IntPtr.Zero;
        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => false;
        public static sbyte CallNonvirtualByteMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static char CallNonvirtualCharMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => '\0';
        public static short CallNonvirtualShortMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static long CallNonvirtualLongMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static float CallNonvirtualFloatMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static double CallNonvirtualDoubleMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }
        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => IntPtr.Zero;
        public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => false;
        public static sbyte CallStaticByteMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static char CallStaticCharMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => '\0';
        public static short CallStaticShortMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static long CallStaticLongMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static float CallStaticFloatMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
        public static double CallStaticDoubleMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;

        // Fields keep what is set.

        static T Field<T>(IntPtr jobject, IntPtr jfieldID)
        {
            var fields = JniRefs.FieldsOf(jobject);
            if (fields == null)
                return default;
            lock (fields)
                return fields.TryGetValue(jfieldID, out var v) && v is T t ? t : default;
        }

        static void Store(IntPtr jobject, IntPtr jfieldID, object value)
        {
            var fields = JniRefs.FieldsOf(jobject);
            if (fields == null)
                return;
            lock (fields)
                fields[jfieldID] = value;
        }

        static T StaticField<T>(IntPtr jclass, IntPtr jfieldID)
        {
            var cls = JniRefs.Resolve(jclass) as JavaClassRef;
            if (cls == null)
                return default;
            lock (cls.StaticFields)
                return cls.StaticFields.TryGetValue(jfieldID, out var v) && v is T t ? t : default;
        }

        static void StoreStatic(IntPtr jclass, IntPtr jfieldID, object value)
        {
            var cls = JniRefs.Resolve(jclass) as JavaClassRef;
            if (cls == null)
                return;
            lock (cls.StaticFields)
                cls.StaticFields[jfieldID] = value;
        }

        public static IntPtr GetObjectField(IntPtr jobject, IntPtr jfieldID) => JniRefs.RefTo(Field<object>(jobject, jfieldID));
        public static bool GetBooleanField(IntPtr jobject, IntPtr jfieldID) => Field<bool>(jobject, jfieldID);
        public static sbyte GetByteField(IntPtr jobject, IntPtr jfieldID) => Field<sbyte>(jobject, jfieldID);
        public static char GetCharField(IntPtr jobject, IntPtr jfieldID) => Field<char>(jobject, jfieldID);
        public static short GetShortField(IntPtr jobject, IntPtr jfieldID) => Field<short>(jobject, jfieldID);
        public static int GetIntField(IntPtr jobject, IntPtr jfieldID) => Field<int>(jobject, jfieldID);
        public static long GetLongField(IntPtr jobject, IntPtr jfieldID) => Field<long>(jobject, jfieldID);
        public static float GetFloatField(IntPtr jobject, IntPtr jfieldID) => Field<float>(jobject, jfieldID);
        public static double GetDoubleField(IntPtr jobject, IntPtr jfieldID) => Field<double>(jobject, jfieldID);

        public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val) => Store(jobject, jfieldID, JniRefs.Resolve(val));
        public static void SetField(IntPtr jobject, IntPtr jfieldID, bool val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, sbyte val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, char val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, short val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, int val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, long val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, float val) => Store(jobject, jfieldID, val);
        public static void SetField(IntPtr jobject, IntPtr jfieldID, double val) => Store(jobject, jfieldID, val);

        public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID) => JniRefs.RefTo(StaticField<object>(jclass, jfieldID));
        public static bool GetStaticBooleanField(IntPtr jclass, IntPtr jfieldID) => StaticField<bool>(jclass, jfieldID);
        public static sbyte GetStaticByteField(IntPtr jclass, IntPtr jfieldID) => StaticField<sbyte>(jclass, jfieldID);
        public static char GetStaticCharField(IntPtr jclass, IntPtr jfieldID) => StaticField<char>(jclass, jfieldID);
        public static short GetStaticShortField(IntPtr jclass, IntPtr jfieldID) => StaticField<short>(jclass, jfieldID);
        public static int GetStaticIntField(IntPtr jclass, IntPtr jfieldID) => StaticField<int>(jclass, jfieldID);
        public static long GetStaticLongField(IntPtr jclass, IntPtr jfieldID) => StaticField<long>(jclass, jfieldID);
        public static float GetStaticFloatField(IntPtr jclass, IntPtr jfieldID) => StaticField<float>(jclass, jfieldID);
        public static double GetStaticDoubleField(IntPtr jclass, IntPtr jfieldID) => StaticField<double>(jclass, jfieldID);

        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, IntPtr val) => StoreStatic(jclass, jfieldID, JniRefs.Resolve(val));
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, bool val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, sbyte val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, char val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, short val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, int val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, long val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, float val) => StoreStatic(jclass, jfieldID, val);
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, double val) => StoreStatic(jclass, jfieldID, val);

        // Strings

        public static IntPtr NewString(string text) => JniRefs.New(text);

        public static IntPtr NewString(char[] text, int length) => text == null ? IntPtr.Zero : JniRefs.New(new string(text, 0, length));

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var target = JniRefs.Resolve(value);
            // A handle to something other than a string gives that object's ToString() and is not
            // deleted, even under TransferLocalRef.
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0 && target is string)
                JniRefs.Delete(value);
            return target?.ToString();
        }

        // Arrays: an array passed in is kept as a .NET array of its elements (values, strings or peers).

        public static IntPtr NewArray<T>(T[] array) => array == null ? IntPtr.Zero : JniRefs.New(array.Cast<object>().ToArray());

        /// <summary>
        /// elementType is ignored; the elements are kept as plain objects, whatever type is named.
        /// </summary>
        public static IntPtr NewArray(Array array, Type elementType) => array == null ? IntPtr.Zero : JniRefs.New(array.Cast<object>().ToArray());

        public static IntPtr NewArray(IJavaObject[] array) => NewArray<IJavaObject>(array);

        public static IntPtr NewArray(string[] array) => NewArray<string>(array);

        static object[] Items(IntPtr handle) => JniRefs.Resolve(handle) as object[];

        public static int GetArrayLength(IntPtr array_ptr) => Items(array_ptr)?.Length ?? 0;

        /// <summary>
        /// Unlike a typed Java array, elements are kept as objects and converted only when read. An
        /// int 5 read as long becomes 5L through Convert.ChangeType, and a string read as
        /// ICharSequence or Java.Lang.String is wrapped in a new Java.Lang.String. A peer read as
        /// another binding type is fetched by its handle through JavaObjects.Get, and anything
        /// ChangeType cannot convert throws from there.
        /// </summary>
        static object Convert(object item, Type elementType)
        {
            if (item == null || elementType.IsInstanceOfType(item))
                return item;
            if (item is IJavaObject peer && typeof(IJavaObject).IsAssignableFrom(elementType))
                return JavaObjects.Get(peer.Handle, elementType);
            if (item is string s && (elementType == typeof(Java.Lang.ICharSequence) || elementType == typeof(Java.Lang.String)))
                return new Java.Lang.String(s);
            return System.Convert.ChangeType(item, elementType);
        }

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            var items = Items(array_ptr);
            if (items == null)
                return null;
            var elementType = element_type ?? typeof(object);
            var result = Array.CreateInstance(elementType, items.Length);
            for (var i = 0; i < items.Length; i++)
                result.SetValue(Convert(items[i], elementType), i);
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
                JniRefs.Delete(array_ptr);
            return result;
        }

        public static T[] GetArray<T>(IntPtr array_ptr) => (T[])GetArray(array_ptr, JniHandleOwnership.DoNotTransfer, typeof(T));

        public static T GetArrayItem<T>(IntPtr array_ptr, int index)
        {
            var items = Items(array_ptr);
            // An index out of range gives the default here, where JNI throws
            // ArrayIndexOutOfBoundsException.
            return items == null || index < 0 || index >= items.Length ? default : (T)Convert(items[index], typeof(T));
        }

        public static void SetArrayItem<T>(IntPtr array_ptr, int index, T value)
        {
            var items = Items(array_ptr);
            // An index out of range is silently ignored here, where JNI throws
            // ArrayIndexOutOfBoundsException.
            if (items != null && index >= 0 && index < items.Length)
                items[index] = value;
        }

        // Copies a Java array's elements into a .NET array.
        public static void CopyArray(IntPtr src, Array dest, Type elementType = null)
        {
            var items = Items(src);
            if (items == null || dest == null)
                return;
            var t = elementType ?? dest.GetType().GetElementType();
            for (var i = 0; i < Math.Min(items.Length, dest.Length); i++)
                dest.SetValue(Convert(items[i], t), i);
        }

        public static void CopyArray<T>(IntPtr src, T[] dest) => CopyArray(src, (Array)dest, typeof(T));

        // Copies a .NET array's elements into a Java array.
        public static void CopyArray(Array src, Type elementType, IntPtr dest)
        {
            var items = Items(dest);
            if (items == null || src == null)
                return;
            for (var i = 0; i < Math.Min(items.Length, src.Length); i++)
                items[i] = src.GetValue(i);
        }

        public static void CopyArray<T>(T[] src, IntPtr dest) => CopyArray(src, typeof(T), dest);

        public static void CopyArray(byte[] src, IntPtr dest) => CopyArray<byte>(src, dest);
        public static void CopyArray(IntPtr src, byte[] dest) => CopyArray<byte>(src, dest);
        public static void CopyArray(long[] src, IntPtr dest) => CopyArray<long>(src, dest);
        public static void CopyArray(IntPtr src, long[] dest) => CopyArray<long>(src, dest);
        public static void CopyArray(int[] src, IntPtr dest) => CopyArray<int>(src, dest);
        public static void CopyArray(IntPtr src, int[] dest) => CopyArray<int>(src, dest);
        public static void CopyArray(string[] src, IntPtr dest) => CopyArray<string>(src, dest);
        public static void CopyArray(IntPtr src, string[] dest) => CopyArray<string>(src, dest);

        // Exceptions: nothing Java-side ever throws here.

        public static void ExceptionClear() { }

        public static IntPtr ExceptionOccurred() => IntPtr.Zero;
    }
}
