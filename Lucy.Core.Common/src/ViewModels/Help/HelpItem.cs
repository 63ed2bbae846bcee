using System.Threading.Tasks;
using Lucy.Core.Common.ViewModels.Base;

namespace Lucy.Core.Common.ViewModels.Help
{
    public class HelpItem : BaseItem
    {
        public ItemDetail Detail { get; }

        /// <summary>
        /// Indicates whether the cell contains additional external image (i.e. is presenting a new view controller).
        /// True -> external image is presented
        /// False -> checkmark is presented
        /// </summary>
        public bool HasAdditionalImage { get; }

        /// <summary>
        /// The defaults give a row in the middle of its section, with Default detail and a
        /// checkmark rather than an external image.
        /// </summary>
        public HelpItem(string id, string title, System.Func<Task> action, ItemPlacement placement = ItemPlacement.Middle, ItemDetail detail = ItemDetail.Default, bool hasAdditionalImage = false)
            : base(id, title, placement, action)
        {
            Detail = detail;
            HasAdditionalImage = hasAdditionalImage;
        }
    }
}
