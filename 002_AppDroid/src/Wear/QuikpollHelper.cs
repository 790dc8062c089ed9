/*
 * Casts a vote on a poll app object by asking the messaging client to run a JavaScript transform
 * on a shared document. Vote returns early for a null object or one whose AppName differs. It
 * reads the feed and the default identity under a lock on shared storage and takes the document id
 * from the callback URL. It then sends the option index and voter as JSON parameters. A failed
 * call is logged and not rethrown.
 */
using System;
using System.Text;

using Android.OS;

using Core;
using Core.Model;
using Core.Messaging;
using Gartevia;

using ZXing.Mobile;
using ZXing.Common;
using ZXing;

namespace Wear {
	public class QuikpollHelper {
		public readonly static string AppName = "QuikPoll";
		/// <summary>
		/// The script increments pollCounts for the chosen option and stores the voter keyed by
		/// principal, with name, option and a millisecond timestamp. It reads params.option and
		/// params.voter.principal and params.voter.name, so VoteDocument's field names must match
		/// these.
		/// </summary>
		static readonly string UpdateScript =
@"function Update(old, params) {
    old.pollCounts[params[""option""]]++;
    var time = new Date().getTime();
    old.voters[params.voter.principal] = {""name"":params.voter.name, ""vote"":params[""option""], ""time"":time};
    return old;
};";
		/// <summary>
		/// Async void, so callers cannot await it or observe its completion.
		/// </summary>
		public async static void Vote(IAppObj obj, int response_index) {
			if (obj == null || obj.AppName != AppName) {
				return;
			}
			Identity identity = null;
			Feed feed = null;
			// Both reads share one lock on the storage object, so they happen together under it.
			lock (Core.App.Shared.Storage) {
				feed = Core.App.Shared.Storage.GetObjectById<Feed>(obj.FeedId);
				identity = Core.App.Shared.Storage.App.DefaultIdentity;
			}

			string callback = obj.Callback;
			string document = getDocumentReference(callback);

			var data = new VoteDocument(response_index, identity.Principal, identity.Name);
			var parameters = JsonUtils.SerializeObject(data);
			var docIdBytes = UTF8Encoding.UTF8.GetBytes(document);
			var decodedFeed = feed.DecodedFeed;
			try {
				// The document is addressed as a "jdoc" typed id whose bytes are the UTF-8
				// encoding of the document reference.
				var typedId = new LDTypedId();
				typedId.Type = "jdoc";
				typedId.Id = docIdBytes;

				await (await Pipeline.SharedInstance.Client.MsgClient).Call<LDGetMessageResponse>(
					new LDApplyDocumentTransformRequest {
						Feed = decodedFeed,
						Id = typedId,
						Javascript = UpdateScript,
						Parameters = parameters
					});
			} catch (Exception e) {
				Logger.WriteLine("Error updating document {0}", e);
			}
		}

		class VoteDocument {
			public int option;
			public Voter voter;

			public VoteDocument(int option, string principal, string name) {
				this.option = option;
				this.voter = new Voter(principal, name);
			}

			public class Voter {
				public string principal;
				public string name;

				public Voter(string principal, string name) {
					this.principal = principal;
					this.name = name;
				}
			}
		}
		/// <summary>
		/// Returns the segment after "/docId/", matched without regard to case, up to the next
		/// slash. For example, "x/DOCID/ab12/y" gives "ab12" and "x/docId/ab12" gives "ab12". A URL
		/// without the marker gives null.
		/// </summary>
		private static string getDocumentReference(string url) {
			var i = url.IndexOf("/docId/", StringComparison.OrdinalIgnoreCase);
			if (i == -1) {
				return null;
			}
			var documentRef = url.Substring(i + "/docId/".Length);
			var indexOfSlash = documentRef.IndexOf("/", StringComparison.OrdinalIgnoreCase);
			if (indexOfSlash != -1) {
				documentRef = documentRef.Substring(0, indexOfSlash);
			}
			return documentRef;
		}
	}
}
