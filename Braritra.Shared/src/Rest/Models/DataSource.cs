/*
 * Marks whether data came live or from a cache.
 */
namespace Braritra.Shared.Rest.Models
{
    public enum DataSource
    {
        Live,
        Cached
    }
}
