/*
 * Ties a troubleshoot step to a BaseItem entry whose action receives the typed item.
 */
using Lucy.Core.Common.ViewModels.Base;
using System;
using System.Threading.Tasks;

namespace Lucy.Core.Common.Models
{
    public class TroubleshootItem : BaseItem
    {
        public TroubleshootStep Step { get; }

        /// <summary>
        /// The base class calls the action with a BaseItem; this lambda casts it back to
        /// TroubleshootItem before calling action.
        /// </summary>
        public TroubleshootItem(string id, string title, ItemPlacement placement, Func<TroubleshootItem, Task> action, TroubleshootStep step) : base(id, title, placement, item => action((TroubleshootItem) item))
        {
            Step = step;
        }
    }
}
