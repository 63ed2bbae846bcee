/*
 * Client for the product endpoints under product/. It reads the user's current product, lists the
 * available products, registers a product and deletes one by id, and every request carries the
 * user's id in an X-ClientId header. The current product is read through SendAsync with a callback
 * that treats a 404 as no product. The product list is read as market models and rewrapped into
 * ProductsListData.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Braritra.Shared.Logging;
using Braritra.Shared.Rest.Models;
using Braritra.Shared.Rest.Services;
using Lucy.Core.CI.Models;
using Lucy.Core.Common.Security;
using Lucy.Core.Common.Services.LucyApi.Rest;
using Newtonsoft.Json;

namespace Lucy.Core.CI.Services.LucyApi.Rest
{
    /// <summary>
    /// Product selection service.
    /// </summary>
    public class RestProductSelectionService : RestLucyService, IProductSelectionService
    {
        /// <inheritdoc />
        protected override string RelativeUri => "product/";

        /// <inheritdoc />
        public RestProductSelectionService(
            ISecurityManager securityManager, IHttpMessageHandlerFactory httpMessageHandlerFactory, ILogService logService, LucyContext lucyContext) :
            base(securityManager, httpMessageHandlerFactory, logService)
        {
            // The header is set once on the client's default headers, so all later requests carry
            // the id that was read at construction.
            Client.DefaultRequestHeaders.Add("X-ClientId", lucyContext.UserId.ToString());
        }

        /// <summary>
        /// Gets the current product.
        /// </summary>
        /// <returns>The current product.</returns>
        public Task<ResponseData<IncontinenceProductModel>> GetCurrentProductAsync() =>
            SendAsync<IncontinenceProductModel>(HttpMethod.Get, "getproduct", null, true, TryGetProduct);

        /// <summary>
        /// Removes the product.
        /// </summary>
        /// <returns>The product.</returns>
        /// <param name="id">Identifier.</param>
        public Task<ResponseData> RemoveCurrentProductAsync(int id) => DeleteAsync($"deleteproduct?id={id}");

        /// <summary>
        /// Gets the products data.
        /// </summary>
        /// <returns>The products data.</returns>
        public async Task<ResponseData<ProductsListData>> GetProductsDataAsync()
        {
            var data = await GetAsync<IList<MarketModel>>("getproducts");
            return ParseProductsData(data);
        }

        /// <summary>
        /// Copies Error and Source unchanged and wraps Value only when a list is present. A null
        /// list therefore gives a null Value rather than an empty ProductsListData.
        /// </summary>
        static ResponseData<ProductsListData> ParseProductsData(ResponseData<IList<MarketModel>> result) =>
            new ResponseData<ProductsListData>
            {
                Source = result.Source,
                Error = result.Error,
                Value = result.Value == null
                            ? null
                            : new ProductsListData(result.Value)
            };

        /// <summary>
        /// Registers the product.
        /// </summary>
        /// <returns>The product.</returns>
        /// <param name="product">Product.</param>
        public Task<ResponseData<int>> RegisterProductAsync(IncontinenceProduct product) => 
            PostAsync<int>("setproduct", product.GetModel());

        /// <summary>
        /// A 404 returns true with a null product, so the caller gets null instead of a model. Any
        /// other non-success status returns false, and a success status deserializes the body with
        /// the inherited Serializer.
        /// </summary>
        bool TryGetProduct(HttpResponseMessage response, JsonTextReader json, out IncontinenceProductModel result)
        {
            result = null;

            if (response.StatusCode == HttpStatusCode.NotFound)
                return true;

            if (!response.IsSuccessStatusCode)
                return false;

            result = Serializer.Deserialize<IncontinenceProductModel>(json);
            return true;
        }
    }
}
