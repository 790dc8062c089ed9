namespace Core
{
    /// <summary>
    /// What every storage context is: a unit of work over one SQLite connection (both
    /// BaseStorageContext classes, of the messaging store and of the model store, are one). No
    /// caller reaches a context through this type, so it declares no members.
    /// </summary>
    public interface IStorageContext
    {
    }
}
