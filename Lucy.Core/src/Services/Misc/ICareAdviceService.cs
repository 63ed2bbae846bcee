/*
 * Declares a synchronous source of care advice items, their count and an Invalidate call.
 */
namespace Lucy.Core.Services.Misc
{
    using System.Collections.Generic;
    using Lucy.Core.Models;

    public interface ICareAdviceService
    {
        IList<CareAdviceItem> GetItems();
        int GetItemsCount();
        void Invalidate();
    }
}
