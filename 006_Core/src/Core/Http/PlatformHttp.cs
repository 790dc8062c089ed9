/*
 * Defines the HttpBridged marker, with an optional content type and no-cache flag, and two
 * providers that use it: BlobService opens cached blob files by hex hash, optionally through a
 * named BlobFilter with a parameter, and DdxHttpProvider serves the ddx.js resource as UTF-8
 * bytes.
 */
using System;
using System.Text;
using System.IO;

namespace Core.Http {
	[AttributeUsage(AttributeTargets.Method)]
	public class HttpBridgedAttribute : Attribute {
		public string ContentType;
		public bool NoCache;
	}

	public class BlobService {
		[HttpBridged]
		private Stream GetBlob(string hashHex) {
			// A malformed hex string throws here, before the try, so only failures opening the
			// file turn into null.
			var hash = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(hashHex).Value;
			try {
				return new FileStream(GarteviaBlobProcessor.LocalPathForBlob(hash, BlobFilter.None), FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch (Exception) {
				return null;
			}
		}

		[HttpBridged]
		private Stream GetBlob(string rawFilter, int parameter, string hashHex) {
			BlobFilter filter;
			// An unknown filter name gives null, the same as a missing file.
			if (!Enum.TryParse(rawFilter, out filter)) {
				return null;
			}
			var hash = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(hashHex).Value;
			try {
				return new FileStream(GarteviaBlobProcessor.LocalPathForBlob(hash, filter, parameter), FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch (Exception) {
				return null;
			}
		}
	}

	public class DdxHttpProvider {
		[HttpBridged]
		private byte[] load(string scriptName) {
			// Any other name gives null.
			if (scriptName == "ddx.js") {
				var script = CommonUtils.ReadAsString(PlatformUtils.GetScreenResourceStream(PlatformUtils.PLATFORM_DDX_RESOURCE));
				return Encoding.UTF8.GetBytes(script);
			} else {
				return null;
			}
		}
	}
}
