/*
 * Describes one identity with its name, display string, hosted thumbnail, linking token and flags.
 * IsPublic and IsFavorite are initialized to false, the bool default, while HasApp is nullable so
 * a missing value stays distinct from false.
 */
using System;
using System.Runtime.Serialization;


namespace Core.Protocol
{
    [DataContract]
    public class YJIdentityDetails
    {
        [DataMember(Name = "Identity")]
        public String Identity;

        [DataMember(Name = "Name")]
        public String Name;

        [DataMember(Name = "Thumbnail")]
        public YJHostedBlob Thumbnail;

        [DataMember(Name = "LinkingToken")]
        public String LinkingToken;

        [DataMember(Name = "IsDefault")]
        public bool IsDefault;

        [DataMember(Name = "Display")]
        public String Display;

        [DataMember(Name = "HasApp")]
        public Boolean? HasApp;

        [DataMember(Name = "IsPublic")]
        public Boolean IsPublic = false;

        [DataMember(Name = "IsFavorite")]
        public Boolean IsFavorite = false;
    }
}
