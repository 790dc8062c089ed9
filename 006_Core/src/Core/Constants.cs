using System;

namespace Core
{
    public static class Constants
    {
        public const string MIMETYPE_PNG = "image/png";

        /// <summary>
        /// Playground feeds get a fixed image; other feeds get one of five default images.
        /// </summary>
        /// <returns>The feed image.</returns>
        /// <param name="feedIdentifier">Feed identifier.</param>
        public static string DefaultFeedImage (string feedIdentifier) {
            // A failing playground check is swallowed so that a default image is still returned.
            try {
                if(FeedUtils.IsPlaygroundFeed(feedIdentifier)) {
                    return "Shared/DefaultFeedIcons/playground_default_icon.jpg";
                }
            }catch(Exception){
            }           
            // Null feeds always get image 0; others take the absolute hash modulo 5, giving 0 to
            // 4, so a hash of -7 selects image 2.
            int test = 0;
            if(feedIdentifier != null) {
                test = System.Math.Abs(CommonUtils.SafeHashCode(feedIdentifier)) % 5;
            }
            return string.Format("Shared/DefaultFeedIcons/{0}.jpg", test);
        }

    }
}
