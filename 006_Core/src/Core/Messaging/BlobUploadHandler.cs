/*
 * Wraps a blob upload as a persistent request handler. The Request setter registers upload
 * progress for the blob hash and makes sure a completion source exists. Perform reads the local
 * file length and hands the upload to the blob processor. RequestCompleted then records the blob
 * source and, when a feed is set, queues an overwrite message carrying a blob reference. _Length
 * is filled only by Perform, and RequestCompleted reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Web;

using Newtonsoft.Json;
using Core.Model;

using Gartevia;
using Core.Protocol;

namespace Core.Messaging
{
	[DataContract]
	internal class BlobUploadHandler : IPersistentRequestHandler
	{
		public static readonly string HANDLER_TYPE = "BLOB";

		PendingFeedBlobUploadRequest _Request;
		/// <summary>
		/// Not a data member, so it holds a value only in the instance that ran Perform.
		/// </summary>
		long _Length;

		[DataMember]
		public bool Inline { get; set; }

		[DataMember]
		public PendingFeedBlobUploadRequest Request
		{
			get
			{
				return _Request;
			}
			set
			{
				if (value != null)
				{
					Pipeline.SharedInstance.Client.BlobProcessor.RegisterUploadProgress(value.BlobHash);
					if (value.TaskCompletionSource == null)
					{
						// Requests that arrive without a completion source get one here, so the
						// continuation in RequestCompleted has one to complete.
						value.TaskCompletionSource = new TaskCompletionSource<GarteviaBlobProcessor.BlobUploadRecord>();
					}
				}
				_Request = value;
			}
		}

		[IgnoreDataMember]
		public String Type { get { return HANDLER_TYPE; } }

		[IgnoreDataMember]
		public long Slice
		{
			get
			{
				// Requests with no feed all share slice -1.
				if (Request.Feed == null)
				{
					return -1;
				}
				if (Inline)
				{
					return CommonUtils.SafeHashCode(Request.Feed);
				}
				else
				{
					// The suffix gives non-inline uploads a different slice hash from inline
					// uploads for the same feed.
					return CommonUtils.SafeHashCode(Request.Feed + "-sidechannel");
				}
			}
		}

		public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit)
		{
		}

		public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
		{
		}

		public async Task<Object> Perform(GarteviaClient client)
		{
			//Perform the actual upload
			_Length = new FileInfo(GarteviaBlobProcessor.LocalPathForBlob(Request.BlobHash)).Length;
			var remote = await Pipeline.SharedInstance.Client.BlobProcessor.PerformUploadTask(_Request);
			return remote;
		}

		public void RequestCompleted(Object result, YeouijuStorageContext storage, Task commit)
		{
			// A failed upload records nothing and leaves the completion source unset.
			if (result is Exception)
			{
				return;
			}
			var remote = (GarteviaBlobProcessor.BlobUploadRecord)result;
			if (Request.Feed != null)
			{
				var blobref = new YJBlobReference
				{
					Hash = Request.BlobHash,
					Source = remote.BlobLinkString,
					PushType = Request.PushType,
					Length = _Length,
					MimeType = Request.MimeType,
					Category = Request.Category,
					NoBackup = Request.NoBackup,
					Timestamp = JavaMilliTime.Now,
					Encrypted = remote.DecryptedHash == null ? (bool?)null : true,
				};
				// This reuses the same storage and commit, so the reference message is scheduled
				// with this completion. The id type is eref when the upload record has a decrypted
				// hash, and ref otherwise.
				Pipeline.SharedInstance.Client.MessageSender.ScheduleMessageFromProcessorThread(
					storage,
					commit,
					new MessageOverwriteHandler
					{
						Request = new LDOverwriteMessageRequest
						{
							Feed = LDFeed.Decode(Request.Feed),
							Id = new LDTypedId
							{
								Type = blobref.Encrypted == true ? "eref" : "ref",
								Id = CommonUtils.RandomBytes(32)
							},
							Body = System.Text.Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(blobref))
						}
					},
					true);
			}
			storage.Blob.EnsureBlobSource(JavaMilliTime.Now, Request.Feed, Request.BlobHash, remote.BlobLinkString, Request.MimeType, Request.Category, _Length, remote.DecryptedHash != null ? (bool?)true : null);
			// Waiters get the upload record only after the commit task finishes.
			commit.ContinueWith(t => Request.TaskCompletionSource.TrySetResult(remote));
		}
	}
}
