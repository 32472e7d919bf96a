// Stand-in for FrameWork.Versions.Base.CLR's virtual machine kinds: the product's native version layer is not here.
namespace FrameWork.Versions.Base.CLR
{
    public enum VMSoftwareType
    {
        HyperV,
        Parallels,
        VMWare,
        VMwarePlayer,
        VMwareWorkstation,
        VirtualBox,
        VirtualPC,
        VirtualServer,
        Xen,
    }
}
