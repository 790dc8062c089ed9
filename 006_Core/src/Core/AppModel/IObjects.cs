using System;
using System.Collections.Generic;
using Core.Messaging;
using Core.Protocol;
using Core.Util;

namespace Core.AppModel
{
    /// <summary>
    /// Base contract for every stored message. UniversalId and ShortUniversalId are separate
    /// properties, so setting one does not set the other.
    /// </summary>
    public interface IObj
    {
        long Id { get; set;}
        string AppIdentifier { get; set; }
        long FeedId { get; set; }
        long SenderId { get; set; }
        YJObjectReference ServerIdentifier { get; set; }
        long Timestamp { get; set; }
        long ServerTimestamp { get; set; }
        byte[] UniversalId { get; set; }
            
        long ShortUniversalId { get; set; }
        String Type { get; set; }
        byte[] Payload { get; set; }

        /// <summary>
        /// Read-only, so whether an object renders is fixed by the implementing type rather than
        /// set by callers.
        /// </summary>
        bool Renderable {get;}
    }

    public interface ITextObj : IRenderableObj
    {
        string Text { get; set; }
    }

    public interface IPictureObj : IRenderableObj
    {
        string Caption { get; set; }
        byte[] FullSizeHash { get; set; }
        byte[] ThumbnailHash { get; set; }
        byte[] HdHash { get; set; }
        int FullSizeWidth { get; set; }
        int FullSizeHeight { get; set; }
        /// <summary>
        /// Null, not zero, means no location, because 0,0 is a valid coordinate. ILocationObj uses
        /// plain doubles and so always has a position.
        /// </summary>
        double? NullableLatitude { get; set; }
        double? NullableLongitude { get; set; }
        string MimeType { get; set; }
    }

    public interface ICommentObj : IRenderableObj
    {
        byte[] ReferenceId { get; set; }
        string Text { get; set; }
    }

    public interface ILikeObj : IObj
    {
        byte[] ReferenceId { get; set; }
        /// <summary>
        /// Nullable, so a missing tally is distinct from a tally of zero.
        /// </summary>
        int? Tally { get; set; }
    }

    public interface IContactObj : IObj
    {
        string Name { get; set; }
        string Identity { get; set; }
        bool HasApp { get; set; }
        string ThumbnailUri { get; set; }
        byte[] ThumbnailHash { get; set; }
        long? InitialInstallTime { get; set; }
        string LinkingToken {get; set;}
        string Display { get; set; }
    }

    public interface IContactJoinedObj : IObj
    {
        string Name {get; set;}
        string Identity {get; set;}
    }

    public interface IDeleteObj : IObj
    {
        byte[] ReferenceId { get; set; }
    }
    
    public interface IStickerObj : IRenderableObj
    {
        string Name { get; set; }
        byte[] FullSizeHash { get; set; }
        byte[] ThumbnailHash { get; set; }
        int FullSizeWidth { get; set; }
        int FullSizeHeight { get; set; }
        string Uuid { get; set; }
        string CustomName { get; set; }
    }
    
    /// <summary>
    /// NotSet is 0 and therefore the value of an unassigned field. The rest follow in order as 1 to
    /// 4, so reordering them changes any stored or sent number.
    /// </summary>
    public enum DisplayIdentityType
	{
		/// <summary>
		/// The general "default" value. For a given message, this means the app should choose to display the
		/// full identity information (name and picture) unless it was sent from on of the <code>local
		/// identities</code>, in which case it should only display the picture or nothing at all.
		/// <para/>
		/// Practically, use of this value may send the implicit message that a client should NOT show the
		/// identity information - not that this value ignores or overrides a specific client request to show or
		/// hide based on knowledge of a contact's permissions.
		/// </summary>
        NotSet = 0, 
		
		/// <summary>
		/// This value is used to affirmatively enforce implicit hide rules. An example of using <code>implicit
		/// hide</code> value is to send a "smiley" emote from local phone A to local phone B. The "smiley"
		/// emote does not need to show to the user that it was sent from be_local phone A.
		/// </summary>
        ImplicitHide,
		
		/// <summary>
		/// This value is used to affirmatively enforce explicit hide rules. An example of using <code>explicit
		/// hide</code> is a "flame/u2665” emote sent from local phone A to local phone B, directed at the remote
		/// user represented by local phone A. The user specific flame/u2665” emote hides the identity of the
		/// user sending the emote.
		/// </summary>
        ExplicitHide,
               
		/// <summary>
		/// This value is used to affirmatively enforce implicit show rules. An example of using <code>implicit
		/// show</code> value is to send information about a picture that has been posted, like the comment on it, or
		/// instance the reception of a new picture. The show is said to be implicit since we are not explicitly
		/// seeking identity information in this case, however, we choose to always show information about
		/// the remote source of this event.
		/// </summary>
        ImplicitShow,

        /// <summary>
        /// This value is used to affirmatively enforce explicit show rules. An example of using <code>explicit
        /// show</code> is an apps’ called-back request data, like a GPS location.
        /// </summary>
        ExplicitShow
    };

    /// <summary>
    /// Declared after several interfaces that extend it, which C# allows. Adds display state on top
    /// of IObj.
    /// </summary>
    public interface IRenderableObj : IObj
    {
        string Callback { get; set; }
        bool Deleted { get; set; }
        long LikeCount { get; set; }
        bool Hidden { get; set; }
        bool Silent { get; set; }
        
    }

    /// <summary>
    /// This interface is for objects included in the inflight queue.
    /// </summary>
    public interface IInFlightObj
    {
        string SenderName { get; set; }
        byte[] SenderThumbnailHash { get; set; }
        string SenderPrincipal { get; set; }
        string FeedIdentifier { get; set; }
    }

    public interface INearbyFeedSharingObj : IRenderableObj
    {
        long Expiration { get; set; }
        string Pin {get; set;}
    }


    /// <summary>
    /// Extends IPictureObj, so a canvas carries every picture field as well as its editor data.
    /// </summary>
    public interface ICanvasObj : IPictureObj
    {
        string EditorAppName { get; set; }

        /// <summary>
        /// Describes the format of the backing data
        /// </summary>
        byte[] EditorFormatHash { get; set; }

        /// <summary>
        /// The object that this canvas render is based on
        /// </summary>
        byte[] ParentObjId { get; set; }
    }   

    public interface IAppObj : IRenderableObj
    {
        string AppName { get; set; }
        string DisplayCaption { get; set; }
        string DisplayText { get; set; }
        byte[] DisplayThumbnailHash { get; set; }
        string DisplayTitle { get; set; }
        string DisplayHtmlSmall { get; set; }
        string IosBundleID { get; set; }
        Dictionary<string, object> Json { get; set; }
        string Noun { get; set; }
        string Platform { get; set; }
        int ThumbnailHeight { get; set; }
        int ThumbnailWidth { get; set; }
        string WebCallback { get; set; }
    }

    public interface IMembershipObj : IRenderableObj
    {
        string Name { get; set; }
        string Principal { get; set; }
        bool HasApp { get; set; }
        string LinkingToken { get; set; }

        string ThumbnailBrl { get; set; }
        byte[] ThumbnailHash { get; set; }

        /// <summary>
        /// Each permission list appears both as an array and as an encoded string.
        /// </summary>
        string[] AddedPermissions { get; set; }
        string EncodedAddedPermissions { get; set; }
        string[] RemovedPermissions { get; set; }
        string EncodedRemovedPermissions { get; set; }
    }

    public interface IFeedDetailsObj : IObj
    {
        string Brl { get; set; }
        string Name { get; set; }
        byte[] ThumbnailHash { get; set; }
    }

    public interface IAnimatedGifObj : IRenderableObj
    {
        bool AllowsCopy { get; set; }
        byte[] GifHash { get; set; }
        int Height { get; set; }
        int Width { get; set; }
        byte[] ThumbnailHash { get; set; }
        bool Emote { get; set; }
    }

    public interface IVideoObj : IRenderableObj
    {
        byte[] FileHash { get; set; }
        string MimeType { get; set; }
        byte[] ThumbnailHash { get; set; }
        int ThumbnailHeight { get; set; }
        int ThumbnailWidth { get; set; }
    }

    /// <summary>
    /// Starts at 1, so App is 1, Friend 2 and Like 3. The default value 0 names no member.
    /// </summary>
    public enum NotificationType
    {
        App = 1,
        Friend,
        Like,
    }
    public interface IWebAppNotificationObj : IRenderableObj
    {
        string AppName { get; set;}
        byte[] ThumbnailHash { get; set; }
        string EncodedJson { get; set; }
        string WebCallback { get; set; }
    }

    public interface IFavoriteThingObj : IObj
    {
        string Identifier { get; set; }
        string Kind { get; set; }
        bool IsFavorite { get; set; }
    }

    public interface IFileObj : IRenderableObj
    {
        byte[] FileHash { get; set; }
        string Filename { get; set; }
        string MimeType { get; set; }
    }

    public interface ILastReadObj : IObj
    {
        long LastReadTime { get; set; }
    }

    public interface INotificationReadObj : IObj
    {
        long LastReadTime { get; set; }
    }

    public interface ILocationObj : IRenderableObj
    {
        string CustomName {get; set;}
        double Latitude { get; set;}
        double Longitude { get; set;}
        string PlaceName { get; set;}
        byte[] ThumbnailHash { get; set;}
    }

    /// <summary>
    /// Not renderable, yet it has its own Callback, like IRenderableObj.
    /// </summary>
    public interface IDataObj : IObj
    {
        Dictionary<string, object> Json { get; set;}
        string Text { get; set;}
        string Noun { get; set; }
        string Callback { get; set; }
        string MimeType { get; set; }
        byte[] FileHash { get; set; }
    }

   
    public interface IILBCObj: IRenderableObj
    {
        byte[] AudioHash { get; set; }
        double Duration { get; set; }
    }

    public interface IFeedRemovalObj : IObj
    {
        string RemovedFromFeed { get; set; }
    }
}
