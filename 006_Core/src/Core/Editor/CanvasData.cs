/*
 * Holds the editable canvas state: a background image, an ordered entity list whose index order
 * the editor treats as layer order, and optional meme text. Its state round-trips through JSON.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Util;

namespace Core.Editor {
    public class CanvasData {

        private const int RotateAnchorId = 0;

        public CanvasData() {
            Entities = new List<Entity>();

        }

        public CanvasData(ImageEntity background) {
            Entities = new List<Entity>();
            this.BackgroundImage = background;

        }

        public List<Entity> Entities {
            get;
            set;
        }
        public ImageEntity BackgroundImage {
            get;
            set;
        }

        public MemeEntity MemeText {
            get;
            set;
        }

        public string SerializeData() {
            return Core.EphemermalJsonUtils.SerializeObject(this);
        }        

        /// <summary>
        /// The cast throws InvalidCastException if the JSON deserializes to a different type.
        /// </summary>
        public static CanvasData LoadData(string canvasJson) {
            return (CanvasData)Core.EphemermalJsonUtils.DeserializeObject(canvasJson);
        }
    }

}
