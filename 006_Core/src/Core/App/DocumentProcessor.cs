/*
 * After each batch commits, tells the event coordinator which document changed, reading the
 * document id from the message id bytes as UTF-8. Any exception while decoding or chaining is
 * logged and swallowed, so the message produces no result. PostBatch clears the commit task.
 */
using System;
using System.Text;
using Core.Model;
using Core.Util;

namespace Core.App
{
	class DocumentProcessor : ObjectProcessor
	{
		System.Threading.Tasks.Task _Commit;

		public DocumentProcessor ()
		{
		}

		public override void BeginBatch (Core.AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{
			_Commit = commit;
		}

		public override object ProcessObject (Core.AppModel.AppStorageContext storage, Core.Model.Feed feed, Gartevia.LDMessage msg, Core.Model.MMessage reference, Core.Model.DbObj obj, Core.Model.DbObj existing)
		{
			try {
				var docId = Encoding.UTF8.GetString (msg.Id.Id);
				_Commit.ContinueWith (t => AppPipelineProvider.Instance.EventCoordinator.NotifyDocumentUpdated (docId));
			} catch (Exception ex) {
				Logger.WriteLine ("Document update failed, {0}", ex);
			}
			return null;
		}

		public override void PostBatch ()
		{
			_Commit = null;
		}
	}
}
