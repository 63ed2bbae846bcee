/*
 * Lists the four kinds of change a record can undergo.
 */
namespace Braritra.Shared.Models
{
    public enum CrudAction
    {
        Created,
        Updated,
        Deleted,
        Restored
    }
}
