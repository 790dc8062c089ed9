/*
 * Turns a picture's full-size and thumbnail blob hashes into absolute URL strings, computed afresh
 * on each read.
 */
using Core;
using Core.AppModel;

namespace App.Droid {
	public class PictureItemParameters : DbObj {

		public PictureItemParameters() : base() {}

		public string FullSizeUrl {
			get { return PlatformUtils.UrlForBlob(FullSizeHash).AbsoluteUri; }
		}

		public string ThumbnailUrl {
			get { return PlatformUtils.UrlForBlob(ThumbnailHash).AbsoluteUri; }
		}

	}

}
