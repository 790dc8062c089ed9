// Stand-in for Android.Nfc: the device's NFC (NfcManager, NfcAdapter) and NDEF messages. The
// stand-in device has no NFC, so it has no default adapter (null), as Android answers then.
using System;
using Android.App;
using Android.Runtime;

namespace Android.Nfc
{
    /// <summary>
    /// DefaultAdapter is always null here, as on a device without NFC. NdefMessage accepts a null
    /// or empty record array, which Android rejects, and NdefRecord never checks its TNF against
    /// its fields.
    /// </summary>
    public sealed class NfcManager : Java.Lang.Object
    {
        internal NfcManager() { }

        public NfcAdapter DefaultAdapter => null;
    }

    public sealed class NfcAdapter : Java.Lang.Object
    {
        NfcAdapter() { }

        public interface ICreateNdefMessageCallback : IJavaObject
        {
            NdefMessage CreateNdefMessage(NfcEvent e);
        }

        public bool IsEnabled => false;

        public void SetNdefPushMessageCallback(ICreateNdefMessageCallback callback, Activity activity, params Activity[] activities) { }
    }

    public sealed class NfcEvent : Java.Lang.Object
    {
        NfcEvent() { }

        public NfcAdapter NfcAdapter { get; }
    }

    public sealed class NdefMessage : Java.Lang.Object
    {
        public NdefMessage(NdefRecord[] records) { Records = records ?? new NdefRecord[0]; }

        public NdefRecord[] Records { get; }
    }

    public sealed class NdefRecord : Java.Lang.Object
    {
        public const short TnfEmpty = 0;
        public const short TnfWellKnown = 1;
        public const short TnfMimeMedia = 2;
        public const short TnfAbsoluteUri = 3;
        public const short TnfExternalType = 4;

        public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload)
        {
            Tnf = tnf;
            Type = type ?? new byte[0];
            Id = id ?? new byte[0];
            Payload = payload ?? new byte[0];
        }

        public short Tnf { get; }
        public byte[] Type { get; }
        public byte[] Id { get; }
        public byte[] Payload { get; }
    }
}
