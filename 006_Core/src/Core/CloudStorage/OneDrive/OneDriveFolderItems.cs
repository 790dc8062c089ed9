using System.Runtime.Serialization;

namespace Core.CloudStorage.OneDrive
{
    /// <summary>
    /// The children of a OneDrive folder, all in one listing.
    /// </summary>
    [DataContract]
    public class OneDriveFolderItems
    {
        [DataMember(Name = "data")]
        public OneDriveFolderItem[] Data;

        /// <summary>
        /// Returns null when no child has the name.
        /// </summary>
        public OneDriveFolderItem FindItemByName(string name)
        {
            foreach (var item in Data) {
                if (item.Name == name) {
                    return item;
                }
            }
            return null;
        }
    }
}
