/*
 * Selection modes for item lists: none, add, create or delete.
 */
namespace App.Droid
{
    public enum ItemsSelectionMode
    {
        None,
        Add,
        Create,
        Delete
    }
}
