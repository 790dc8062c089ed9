namespace Core
{
    public partial class SpecialHeartViewModel
    {
        /// <summary>
        /// The events file read into its data contract.
        /// </summary>
        static T DecodeJson<T> (string json)
        {
            return JsonUtils.DeserializeObject<T> (json);
        }
    }
}
