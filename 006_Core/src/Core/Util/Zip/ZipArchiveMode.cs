/*
 * Two modes for a zip archive: building a new one or reading one.
 */
namespace Core.Util.Zip
{
    enum ZipArchiveMode
    {
        Create,
        Read
    }
}
