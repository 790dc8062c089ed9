/*
 * Data-contract types for one search result: thumbnail size, a static URL, a main URL and optional
 * referrer URLs. PreparedImage and PreparedGIF add nothing beyond their type name.
 */
using System;
using System.Runtime.Serialization;

namespace Core.CoreShared.ImageSearch {
    [DataContract]
    public class PreparedMedia {
        [DataMember]
        public int ThumbWidth;
        [DataMember]
        public int ThumbHeight;
        [DataMember]
        public String StaticURL;
        [DataMember]
        public String URL;

        /// <summary>
        /// Not a DataMember, so serialization through the data contract leaves it out; the
        /// constructor sets it.
        /// </summary>
        public Single RatioWtoH = 0;

        [DataMember]
        public String StaticReferrerURL;
        [DataMember]
        public String ReferrerURL;

        public PreparedMedia(int width, int height, String staticURL, String url) {
            this.ThumbWidth = width;
            this.ThumbHeight = height;

            this.StaticURL = staticURL;
            this.URL = url;

            // Casting to float before dividing makes 300x200 give 1.5 rather than 1; a zero height
            // gives infinity, or NaN when the width is also zero.
            RatioWtoH = (float)width / height;
        }
    }

    [DataContract]
    public class PreparedImage : PreparedMedia {
        public PreparedImage(int width, int height, String staticURL, String url)
            : base(width, height, staticURL, url) {
        }
    }

    [DataContract]
    public class PreparedGIF : PreparedMedia {
        public PreparedGIF(int width, int height, String staticURL, String url)
            : base(width, height, staticURL, url) {
        }
    }
}
