// Stand-in for FrameWork.Versions.Base.CLR's hardware kinds: the product's native registration layer is not here.
namespace FrameWork.Versions.Base.CLR
{
    public enum ZennoNiaHardwareType
    {
        INVALID,
        FailedEasyCap,
    }
}
