/*
 * Names the two vote directions; being internal, it stays within this assembly.
 */
namespace Lucy.Core.ViewModels.Notebook.Items
{
    internal enum VoteType
    {
        Up,
        Down
    }
}
