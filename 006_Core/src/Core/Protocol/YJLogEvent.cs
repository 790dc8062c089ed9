/*
 * Records an event type with sticker and background UUIDs, an editor and its iteration, plus petal
 * and image search strings. StickerUuids and BackgroundUuid serialize under Stickers and
 * Background, and EditorIteration is nullable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Protocol
{
    [DataContract]
    public class YJLogEvent
    {
        [DataMember(Name = "Type")]
        public string Type;

        [DataMember(Name = "Stickers")]
        public List<string> StickerUuids;

        [DataMember(Name = "Background")]
        public string BackgroundUuid;

        [DataMember(Name = "Editor")]
        public string Editor;

        [DataMember(Name = "EditorIteration")]
        public int? EditorIteration;
        
        [DataMember(Name = "Petal")]
        public string Petal;

        [DataMember(Name = "ImageSearch")]
        public string ImageSearch;
    }
}
