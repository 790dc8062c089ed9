namespace Core
{
    public static class LDUtils
    {
        public static byte[] CreateKey(object ldItem)
        {
            if (ldItem == null)
                return new byte[0];

            // A null item gives an empty key; any other item is keyed by its UTF-8 JSON text, so
            // equal JSON gives equal keys.
            return System.Text.Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(ldItem));
        }

        /// <summary>
        /// The item id's key, called on the id (gameId.CreateKey()).
        /// </summary>
        public static byte[] CreateKey(this Gartevia.LDItemId itemId)
        {
            return CreateKey((object)itemId);
        }
    }
}
