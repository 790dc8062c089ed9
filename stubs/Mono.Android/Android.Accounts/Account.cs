// Stand-in for Android.Accounts.Account: an account on the device (a name of a type).
using System;
using Android.Runtime;

namespace Android.Accounts
{
    public class Account : Java.Lang.Object, Android.OS.IParcelable
    {
        /// <summary>
        /// Empty names or types are kept here; Android throws IllegalArgumentException.
        /// </summary>
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public Account(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Name { get; }

        public string Type { get; }

        public override bool Equals(object obj) => obj is Account a && a.Name == Name && a.Type == Type;
        public override int GetHashCode() => (Name + "/" + Type).GetHashCode();
        public override string ToString() => "Account {name=" + Name + ", type=" + Type + "}";
    }
}
