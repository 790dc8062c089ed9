/*
 * Describes the JSON shape of one image search response: a top-level result with the extended
 * query text, two counts and a list of items. Each item carries several image URLs, page number,
 * index, pixel size, type and file size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Core.CoreShared.ImageSearch {
    class BaiduImageSearch {
        /// <summary>
        /// The fields are public and named to match the response's JSON keys. The nested item type
        /// is reached only through this private class.
        /// </summary>
        [DataContract]
        private class BaiduImageSearchResult {
            [DataMember]
            public string queryExt;
            [DataMember]
            public int listNum;
            [DataMember]
            public int displayNum;
            [DataMember]
            public List<BaiduImageSearchResultItem> data;

            /// <summary>
            /// One image in the result. It gives thumbnail, middle, large, hover, object and source
            /// URLs, with hasLarge marking whether the large form exists. currentIndex and filesize
            /// are kept as strings.
            /// </summary>
            internal class BaiduImageSearchResultItem {
                [DataMember]
                public Uri thumbURL;
                [DataMember]
                public Uri middleURL;
                [DataMember]
                public Uri largeTnImageUrl;
                [DataMember]
                public bool hasLarge;
                [DataMember]
                public Uri hoverURL;
                [DataMember]
                public int pageNum;
                [DataMember]
                public Uri objURL;
                [DataMember]
                public Uri fromURL;
                [DataMember]
                public Uri fromURLHost;
                [DataMember]
                public string currentIndex;
                [DataMember]
                public int width;
                [DataMember]
                public int height;
                [DataMember]
                public string type;
                [DataMember]
                public string filesize;
            }
        }
    }
}
