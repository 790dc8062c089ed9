using System.Runtime.Serialization;

namespace Core.CloudStorage.OneDrive
{
    /// <summary>
    /// A OneDrive file or folder as the Live API gives it. Folders and albums both hold children.
    /// SharedWithNameList is the item's link, the address the folder is shared by.
    /// </summary>
    [DataContract]
    public class OneDriveFolderItem
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "name")]
        public string Name;

        [DataMember(Name = "type")]
        public string Type;

        [DataMember(Name = "link")]
        public string SharedWithNameList;

        public bool IsFolder {
            get { return Type == "folder" || Type == "album"; }
        }
    }
}
