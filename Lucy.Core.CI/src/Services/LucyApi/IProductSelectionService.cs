/*
 * Declares the product selection API: reading or removing the current product, loading the
 * catalogue as ProductsListData, and registering an IncontinenceProduct, which returns an int.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.CI.Models;

namespace Lucy.Core.CI.Services.LucyApi
{
    public interface IProductSelectionService : IDisposable
    {
        Task<ResponseData<IncontinenceProductModel>> GetCurrentProductAsync();
        Task<ResponseData> RemoveCurrentProductAsync(int id);
        Task<ResponseData<ProductsListData>> GetProductsDataAsync();
        Task<ResponseData<int>> RegisterProductAsync(IncontinenceProduct product);
    }
}
