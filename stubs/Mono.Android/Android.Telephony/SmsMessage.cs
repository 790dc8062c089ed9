// Stand-in for Android.Telephony.SmsMessage: a text message decoded from a PDU (GSM 03.40
// SMS-DELIVER: sender address, and a 7-bit, 8-bit or UCS-2 body).
using System;
using System.Text;
using Android.Runtime;

namespace Android.Telephony
{
    public class SmsMessage : Java.Lang.Object
    {
        SmsMessage() { }

        protected SmsMessage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string OriginatingAddress { get; private set; }

        public string DisplayOriginatingAddress => OriginatingAddress;

        public string MessageBody { get; private set; }

        public string DisplayMessageBody => MessageBody;

        // Null when the PDU cannot be read, as Android answers.
        public static SmsMessage CreateFromPdu(byte[] pdu)
        {
            try
            {
                var i = 0;
                var smscLength = pdu[i++];
                i += smscLength;
                var first = pdu[i++];
                var addressDigits = pdu[i++];
                var addressType = pdu[i++];
                var addressBytes = (addressDigits + 1) / 2;
                string address;
                if ((addressType & 0x70) == 0x50)
                    address = Unpack7(pdu, i, addressDigits * 4 / 7, 0);
                else
                {
                    var sb = new StringBuilder((addressType & 0x70) == 0x10 ? "+" : "");
                    for (var k = 0; k < addressBytes; k++)
                    {
                        sb.Append((char)('0' + (pdu[i + k] & 0x0F)));
                        var hi = pdu[i + k] >> 4;
                        if (hi != 0x0F)
                            sb.Append((char)('0' + hi));
                    }
                    address = sb.ToString();
                }
                i += addressBytes;
                i++; // protocol identifier
                var dcs = pdu[i++];
                i += 7; // service centre time stamp
                var udl = pdu[i++];
                var hasHeader = (first & 0x40) != 0;
                var headerLength = hasHeader ? pdu[i] + 1 : 0;
                string body;
                // A data coding scheme outside the general data coding group is read as 7-bit
                // here, while Android also takes the alphabet from the other coding groups.
                var alphabet = (dcs & 0xC0) == 0 ? (dcs >> 2) & 3 : 0;
                if (alphabet == 2)
                    body = Encoding.BigEndianUnicode.GetString(pdu, i + headerLength, udl - headerLength);
                else if (alphabet == 1)
                    body = Encoding.Latin1.GetString(pdu, i + headerLength, udl - headerLength);
                else
                {
                    var skipSeptets = (headerLength * 8 + 6) / 7;
                    body = Unpack7(pdu, i, udl, skipSeptets);
                }
                return new SmsMessage { OriginatingAddress = address, MessageBody = body };
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
        }

        // Septets of the GSM 7-bit default alphabet, read as ASCII where the two agree (letters,
        // digits, most punctuation) plus '@', '$' and '_'.
        static string Unpack7(byte[] data, int offset, int septets, int skip)
        {
            var sb = new StringBuilder();
            for (var n = skip; n < septets; n++)
            {
                var bit = n * 7;
                var b = offset + bit / 8;
                var shift = bit % 8;
                var v = (data[b] >> shift) | (shift > 1 && b + 1 < data.Length ? data[b + 1] << (8 - shift) : 0);
                v &= 0x7F;
                // Any other septet stays as the character with its own code, unlike Android, which
                // maps every septet of the GSM default alphabet and follows the escape septet to
                // its extension table.
                sb.Append(v == 0 ? '@' : v == 2 ? '$' : v == 0x11 ? '_' : (char)v);
            }
            return sb.ToString();
        }
    }
}
