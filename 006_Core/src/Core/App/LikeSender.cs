using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.Serialization;

using Core.Model;
using Core.Messaging;

using Gartevia;

namespace Core.App
{
	public class LikeSender : LazyMessageOverwriteHandler
	{
		[IgnoreDataMemberAttribute]
		DbObj _Reference;

		[IgnoreDataMemberAttribute]
		bool _Aggregate;

		int _Increment;

		public LikeSender(Feed feed, DbObj obj, bool aggregate, int increment = 1)
		{
			if (feed.Id != obj.FeedId)
				throw new Exception("invlaid arguments for like sender");

			_Reference = obj;
			_Aggregate = aggregate;
			_Increment = increment;
			Request = new LDOverwriteMessageRequest() { Feed = feed.DecodedFeed, };
		}
		protected override void PopulateRequest (YeouijuStorageContext storage, Task commit)
		{
			var obj = storage.GetObjectById<DbObj>(_Reference.Id);
			if (obj == null) {
				Logger.WriteLine ("reference message for like disappeared, cancelling");
				throw new OperationCanceledException ();
			}
			if (obj.MessageId == null)
			{
				Logger.WriteLine ("obj missing message id for like, canelling");
				throw new OperationCanceledException ();
			}

			var like_obj = Sendable<ILikeObj>.Create ();

			var mmsg = storage.GetObjectById<MMessage> (obj.MessageId.Value);
			Request.Id = MakeLikeKey(mmsg.TypedId, storage.Messaging.Device.Account);
			like_obj.ExplicitId = Request.Id.Id;

			long self_like = 0;
			obj.Likes.TryGetValue (((AppModel.AppStorageContext)storage).App.DefaultIdentity.Id, out self_like);
			long self_aggregate_like = 0;
			obj.AggregateLikes.TryGetValue (((AppModel.AppStorageContext)storage).App.DefaultIdentity.Id, out self_aggregate_like);
			like_obj.Obj.Tally = (int)self_like + (_Aggregate ? 0 : _Increment);
			like_obj.Obj.Aggregate = (int)self_aggregate_like + (_Aggregate ? _Increment : 0);
			like_obj.Obj.Timestamp = JavaMilliTime.Now;
			Request.Body = Encoding.UTF8.GetBytes (JsonUtils.SerializeObject(like_obj.Obj));
		}
		public static LDTypedId MakeLikeKey(LDTypedId msgId, string account)
		{
			var req = new LDMessage () { Id=msgId, Owner = account };
			var key = LDUtils.CreateKey (req);
			return new LDTypedId () { Type = "like", Id = key, };
		}
	}
}
