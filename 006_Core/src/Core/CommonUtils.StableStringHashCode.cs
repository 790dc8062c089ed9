namespace Core
{
    public partial class CommonUtils
    {
        /// <summary>
        /// A string hash that is the same in every run of the program (31 * h + c over the
        /// characters), unlike string.GetHashCode, so hashes kept in the database stay valid.
        /// </summary>
        public static int StableStringHashCode(string s)
        {
            unchecked
            {
                int hash = 0;
                foreach (char c in s)
                {
                    hash = 31 * hash + c;
                }
                return hash;
            }
        }
    }
}
