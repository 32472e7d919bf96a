using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Program.Tests.ApplicationTORRALIXBridge;

public class ProxyHXTestServiceTests
{
    private const string ProxyHX = "Application.Network.ProxyHX.x64.exe";

    [Fact]
    public void GpuTestMapsExitFlagsAndListsGpus()
    {
        using var programs = new FakeHelperProgram();
        // NO_HEVC_ENC (8) | NO_H264_DEC (64); a GPU reported twice is listed once.
        programs.Write(ProxyHX, "echo 'GPU #0 is NVIDIA RTX 4000.'\necho 'GPU #1 is Intel UHD.'\necho 'GPU #0 is NVIDIA RTX 4000.'\nexit 72");

        var service = new ProxyHXTestService(NullLogger<ProxyHXTestService>.Instance);
        FakeHelperProgram.WaitFor(() => service.TestCompleted);

        Assert.True(service.TestCompleted);
        Assert.True(service.HasCompatibleGPU);
        Assert.False(service.SupportsHEVCEncoding);
        Assert.True(service.SupportsHEVCDecoding);
        Assert.True(service.SupportsH264Encoding);
        Assert.False(service.SupportsH264Decoding);
        Assert.False(service.Windows10PlusError);
        Assert.False(service.TestStateUnknown);
        Assert.Equal(["Auto", "NVIDIA RTX 4000", "Intel UHD"], service.GPUList);
    }

    [Fact]
    public void GpuLineWithoutANameIsSkipped()
    {
        using var programs = new FakeHelperProgram();
        programs.Write(ProxyHX, "echo 'GPU #0 is'\necho 'GPU #1 is Intel UHD.'\nexit 0");

        var service = new ProxyHXTestService(NullLogger<ProxyHXTestService>.Instance);
        FakeHelperProgram.WaitFor(() => service.TestCompleted);

        Assert.Equal(["Auto", "Intel UHD"], service.GPUList);
    }

    [Fact]
    public void NoGpuClearsEveryCodec()
    {
        using var programs = new FakeHelperProgram();
        programs.Write(ProxyHX, "exit 4");

        var service = new ProxyHXTestService(NullLogger<ProxyHXTestService>.Instance);
        FakeHelperProgram.WaitFor(() => service.TestCompleted);

        Assert.Equal(["Auto"], service.GPUList);
        Assert.False(service.HasCompatibleGPU);
        Assert.False(service.SupportsHEVCEncoding || service.SupportsHEVCDecoding || service.SupportsHEVC10Encoding
                     || service.SupportsHEVC10Decoding || service.SupportsH264Encoding || service.SupportsH264Decoding);
    }
}
