// Stand-in for Android.Content.IntentFilter: the actions, categories and data types a receiver
// answers to.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _Actions = new List<string>();
        readonly List<string> _Categories = new List<string>();
        readonly List<string> _Types = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action) { AddAction(action); }

        public IntentFilter(string action, string dataType) { AddAction(action); AddDataType(dataType); }

        public IntentFilter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public int Priority { get; set; }

        public void AddAction(string action)
        {
            if (action != null && !_Actions.Contains(action))
                _Actions.Add(action);
        }

        public void AddCategory(string category)
        {
            if (category != null && !_Categories.Contains(category))
                _Categories.Add(category);
        }

        /// <summary>
        /// This stub keeps any string as a type, where Android throws MalformedMimeTypeException
        /// for one without a slash.
        /// </summary>
        public void AddDataType(string type)
        {
            if (type != null && !_Types.Contains(type))
                _Types.Add(type);
        }

        public bool HasAction(string action) => _Actions.Contains(action);

        public bool HasCategory(string category) => _Categories.Contains(category);

        public int CountActions() => _Actions.Count;

        public string GetAction(int index) => _Actions[index];

        /// <summary>
        /// Data types play no part in matching in this stub, where Android also checks the intent's
        /// type against them.
        /// </summary>
        public bool Matches(Intent intent)
        {
            if (intent == null || !_Actions.Contains(intent.Action))
                return false;
            foreach (var c in intent.Categories ?? new string[0])
                if (!_Categories.Contains(c))
                    return false;
            return true;
        }
    }
}
