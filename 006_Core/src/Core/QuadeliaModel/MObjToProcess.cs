using SQLite;

namespace Core.QuadeliaModel
{
    [SQLite.Table(TABLE)]
    public class MObjToProcess
    {
        public const string TABLE = "MObjToProcess";

        /// <summary>
        /// Id of the MObjState that we want to process in the background.
        /// </summary>
        [PrimaryKey]
        public long ObjId { get; set; }
    }
}
