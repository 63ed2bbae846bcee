namespace Lucy.Core.Common.ViewModels.Base
{
    /// <summary>
    /// Where an item stands in its section, for the rounded corners of the first and last cells.
    /// </summary>
    public enum ItemPlacement
    {
        First,
        Middle,
        Last,
        /// <summary>
        /// For a section's only item, rounded at top and bottom.
        /// </summary>
        FirstAndLast
    }
}
