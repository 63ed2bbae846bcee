/*
 * Five ways a modal can close, from Cancel to Delete.
 */
namespace Lucy.Core.Common.Models.Presentation
{
    public enum ModalCloseType
    {
        Cancel,
        Success,
        Undo,
        Edit,
        Delete
    }
}
