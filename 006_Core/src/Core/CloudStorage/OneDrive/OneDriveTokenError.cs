/*
 * Carries an error's code and message, read from the JSON fields code and message, and formats
 * them as "code, message".
 */
using System.Runtime.Serialization;

namespace Core.CloudStorage.OneDrive
{
    [DataContract]
    public class OneDriveTokenError
    {
        public OneDriveTokenError()
        {
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", Code, Message);
        }

        [DataMember(Name = "code")] public string Code;
        [DataMember(Name = "message")] public string Message;
    }
}
