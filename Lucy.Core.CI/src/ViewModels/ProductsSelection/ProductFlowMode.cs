/*
 * Lists six modes for the product selection flow; NewProduct is the default value.
 */
namespace Lucy.Core.CI.ViewModels.ProductsSelection
{
    public enum ProductFlowMode
    {
        NewProduct,
        ReplaceProduct,
        TransmitterFlow,
        FromHomeView,
        ChangeProductType,
        ReplaceProductType
    }
}
