// Stand-in for the Android support library's Android.Support.V4.App.RemoteInput: a reply a
// notification action asks for (voice or a choice); the answers come back in the intent, in a bundle
// keyed by each input's result key.
using Android.Content;
using Android.OS;

namespace Android.Support.V4.App
{
    public class RemoteInput : Java.Lang.Object
    {
        public const string ExtraResultsData = "android.remoteinput.resultsData";

        RemoteInput(string resultKey, string label, string[] choices)
        {
            ResultKey = resultKey;
            Label = label;
            Choices = choices;
        }

        public string ResultKey { get; }
        public string Label { get; }
        public string[] Choices { get; }

        public static Bundle GetResultsFromIntent(Intent intent) => intent?.GetBundleExtra(ExtraResultsData);

        public class Builder : Java.Lang.Object
        {
            readonly string _ResultKey;
            string _Label;
            string[] _Choices;

            public Builder(string resultKey)
            {
                _ResultKey = resultKey;
            }

            public Builder SetLabel(string label) { _Label = label; return this; }

            public Builder SetChoices(string[] choices) { _Choices = choices; return this; }

            public RemoteInput Build() => new RemoteInput(_ResultKey, _Label, _Choices);
        }
    }
}
