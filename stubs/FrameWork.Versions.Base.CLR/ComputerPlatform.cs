// Stand-in for FrameWork.Versions.Base.CLR's computer platforms: the product's native registration layer is not here.
namespace FrameWork.Versions.Base.CLR
{
    // "None" comes first so that default(ComputerPlatform) is no platform.
    public enum ComputerPlatform
    {
        None,
        T1,
        View,
        Wildcat,
        PhysicalLLoydStatic,
    }
}
