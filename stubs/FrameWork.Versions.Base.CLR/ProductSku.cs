// Stand-in for FrameWork.Versions.Base.CLR's product SKUs: the product's native registration layer is not here.
namespace FrameWork.Versions.Base.CLR
{
    public enum ProductSku
    {
        None,
    }
}
