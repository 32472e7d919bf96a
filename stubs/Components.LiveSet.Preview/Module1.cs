// Stand-in for the native functions of the live-set preview engine (C++ linked into Components.LiveSet.Preview.CLR, not here): it renders nothing.
// Layer objects are plain native memory that keeps the values set on it; readers, renderers and the
// compiler make nothing, so their callers take their failure paths. Sleep and GetCurrentThreadId are the kernel32 functions.
using System;
using System.Runtime.InteropServices;
using Components.LiveSet.Preview;
using Components.LiveSet.Preview.layer;
using FrameWork.Bitmaps;
using FrameWork.Bitmaps.io;
using FrameWork.Data.Switcher;
using FrameWork.OpenGL;
using FrameWork.OpenGL.resource;

public static unsafe class Module1
{
    public static void* @new(ulong size)
    {
        return NativeMemory.AllocZeroed((nuint)size);
    }

    public static void delete(void* p, ulong size)
    {
        NativeMemory.Free(p);
    }

    // The colour settings of a layer: contrast, contrast mid, brightness, saturation, hue, U/V
    // offset and U/V gain, each read then written.
    public static float bsw(input_settings_procamp_type* p) { return p->contrast; }
    public static void bsx(input_settings_procamp_type* p, float value) { p->contrast = value; }
    public static float bsy(input_settings_procamp_type* p) { return p->contrast_mid; }
    public static void bsz(input_settings_procamp_type* p, float value) { p->contrast_mid = value; }
    public static float bta(input_settings_procamp_type* p) { return p->brightness; }
    public static void btb(input_settings_procamp_type* p, float value) { p->brightness = value; }
    public static float btc(input_settings_procamp_type* p) { return p->saturation; }
    public static void btd(input_settings_procamp_type* p, float value) { p->saturation = value; }
    public static float bte(input_settings_procamp_type* p) { return p->hue; }
    public static void btf(input_settings_procamp_type* p, float value) { p->hue = value; }
    public static float btg(input_settings_procamp_type* p) { return p->u_offset; }
    public static void bth(input_settings_procamp_type* p, float value) { p->u_offset = value; }
    public static float bti(input_settings_procamp_type* p) { return p->v_offset; }
    public static void btj(input_settings_procamp_type* p, float value) { p->v_offset = value; }
    public static float btk(input_settings_procamp_type* p) { return p->u_gain; }
    public static void btl(input_settings_procamp_type* p, float value) { p->u_gain = value; }
    public static float btm(input_settings_procamp_type* p) { return p->v_gain; }
    public static void btn(input_settings_procamp_type* p, float value) { p->v_gain = value; }

    // Native destructors: the stand-in objects hold nothing beyond their own memory, which delete frees.
    public static void bvq(image* p) { }
    public static void bvw(image_ex* p) { }
    public static void bwt(mapping* p) { }
    public static void bwv(mapping_ex* p) { }
    public static void byo(mapping_shadow* p) { }
    public static void bvh(@file* p) { }
    public static void bvn(lens_flare_render* p) { }
    public static void btv(ao* p) { }
    public static void btx(resource* p) { }
    public static void bwj(read_with_info* p) { }
    public static void bwo(read_with_info* p) { }

    /// <summary>The lens-flare renderer's error flag: no flare file is ever read.</summary>
    public static bool btz(lens_flare_render* p) { return true; }

    public static void FreePreviewResources(device* dev, bool all) { }

    [DllImport("kernel32.dll")]
    public static extern uint GetCurrentThreadId();

    [DllImport("kernel32.dll")]
    public static extern void Sleep(uint milliseconds);

    /// <summary>Reads an image file's header into f. The image codecs are not here: false.</summary>
    public static bool ReadImageFile(@file* f, string filename) { return false; }

    /// <summary>Reads a proxy bitmap. The image codecs are not here: null.</summary>
    public static ao* ReadBitmap(string filename, int input, int maxwidth, int maxheight, bool keyable) { return null; }

    /// <summary>The texture of a live video input. No input is here: null.</summary>
    public static resource* ReadInputResource(device* dev, int input, bool keyable) { return null; }

    /// <summary>Why the video card cannot run the preview, or "" when it can. No card is tested here: "".</summary>
    public static string CheckDeviceSupport() { return string.Empty; }

    /// <summary>Loads a lens-flare description file. The flare renderer is not here: null.</summary>
    public static lens_flare_render* CreateFlareRender(string filename) { return null; }

    /// <summary>The preview window: a plain Win32 child window of parent, which nothing draws into.</summary>
    public static window* CreatePreviewWindow(HWND__* parent, int width, int height)
    {
        window* w = (window*)@new((ulong)sizeof(window));
        w->hwnd = (HWND__*)CreateWindowExW(0, "STATIC", "", WS_CHILD | WS_VISIBLE, 0, 0, width, height, (IntPtr)parent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        return w;
    }

    public static void DestroyPreviewWindow(window* w)
    {
        if (w->hwnd != null)
            DestroyWindow((IntPtr)w->hwnd);
        delete(w, (ulong)sizeof(window));
    }

    /// <summary>The render device of a preview window: it holds nothing.</summary>
    public static device* CreatePreviewDevice(window* w) { return (device*)@new(1); }

    public static void DestroyPreviewDevice(device* dev) { delete(dev, 1); }

    /// <summary>Renders the scene into a BGRA buffer. Nothing is rendered: false, the buffer is untouched.</summary>
    public static bool RenderPreview(device* dev, int width, int height, int stride, byte* pixels, bool withzoom) { return false; }

    /// <summary>The 16:9 and 4:3 mattes and the centre cross. Nothing is drawn: null.</summary>
    public static array_all* BuildSafeArea(device* dev, int width, int height, bool hd, bool sd, bool center) { return null; }

    /// <summary>Starts compiling an angle into a live set. The compiler is not here: null.</summary>
    public static compiler* CreateCompiler(device* dev, string anglename, string outputpath) { return null; }

    public static void DestroyCompiler(compiler* c) { }

    const uint WS_CHILD = 0x40000000;
    const uint WS_VISIBLE = 0x10000000;

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    static extern IntPtr CreateWindowExW(uint exstyle, string classname, string windowname, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

    [DllImport("user32.dll")]
    static extern bool DestroyWindow(IntPtr hwnd);
}
