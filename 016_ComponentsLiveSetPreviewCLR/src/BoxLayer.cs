/*
 * Drives one box in the live set preview as three mapping layers (video, frame and background)
 * that share placement and load from the same UV image. Placement setters write the value to all
 * three layers. Crop goes to the video and background layers, colour settings to the frame layer,
 * and the input number to the video layer. SetPreview stores the device, and LoadImages then loads
 * the layers for an angle and reads the proxy bitmaps through LoadProxies. ReloadProxy rereads the
 * proxies after their names change. The native bitmaps and resources belong to this object until
 * ReleaseResources frees them once, from Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Components.LiveSet.Preview;
using Components.LiveSet.Preview.layer;
using FrameWork.OpenGL.resource;
using FrameWork.Bitmaps;

namespace Components.LiveSet.Preview.CLR
{
    /// <summary>
    /// XmlSerializer writes the public properties marked XmlAttribute as attributes. Those marked
    /// XmlIgnore (ImageBase, Fade and Highlight) are left out and must be set again at run time.
    /// </summary>
    [Serializable()]
    public class BoxLayer : Layer
    {
		/// <summary>
		/// Holds the device passed to SetPreview. LoadProxies hands it to ReadInputResource when no
		/// video proxy file is read. ReleaseResources only forgets it and does not free it.
		/// </summary>
		unsafe private device* m_previewdevice;		// The preview/Texturing x device
		/// <summary>
		/// Passed through to each mapping layer's LoadImages and kept only as given; this class
		/// never frees it.
		/// </summary>
		unsafe private image_access* m_p_shared_uv;
		private String m_angle;
		private PreviewControl m_pc;
		private String m_imagebase;
		private String m_uvimagename;

		private MappingLayerEx m_framelayer;
		private MappingLayerEx m_videolayer;
		private MappingLayerEx m_backlayer;

		/// <summary>
		/// Holds the paths as last compared by LoadProxies, where an empty string means nothing was
		/// read from a file. ReloadProxy clears all three to force a fresh comparison.
		/// </summary>
		private String m_loadedvideoproxy;	// The texturing objects which we created, and which are now loaded on the device
		private String m_loadedframeproxy;	// The texturing objects which we created, and which are now loaded on the device
		private String m_loadedbackproxy;	// The texturing objects which we created, and which are now loaded on the device

		private bool m_lastkeyable;	// The last state of keyable, used to detect changes
		private bool m_keyable;			// The state of keyable, true if the movie should be key'd

		private String m_videoname;
		private String m_framename;
		private String m_backname;
		/// <summary>
		/// Native objects that LoadProxies reads and that FreeProxy or ReleaseResources frees, each
		/// with btv and a 24 byte delete; null means none is held.
		/// </summary>
		unsafe private ao* m_videobmp;
		unsafe private ao* m_framebmp;
		unsafe private ao* m_backbmp;

		/// <summary>
		/// Only the video resource is ever filled by LoadProxies, from the device input when no
		/// video proxy bitmap is read. Each is freed with btx and a 24 byte delete.
		/// </summary>
		unsafe private resource* m_videorsc;
		unsafe private resource* m_framersc;
		unsafe private resource* m_backrsc;

		/// <summary>
		/// The crop edges are kept here as floats so the getters return what was set. The
		/// constructor starts them at 0 for left and top and 1 for right and bottom.
		/// </summary>
		private float m_cropleft;
		private float m_croptop; 
		private float m_cropright;
		private float m_cropbottom;

		/// <summary>
		/// Set once ReleaseResources has run, so a second call from Dispose or the finalizer does
		/// not free anything twice.
		/// </summary>
		private bool m_destructed;

		/// <summary>
		/// Stored and serialized only; nothing in this class reads it.
		/// </summary>
		private bool m_lock_aspect;


        /// <summary>
        /// Starts with no device, no proxies and three new mapping layers, so property setters can
        /// forward to the layers before LoadImages runs.
        /// </summary>
        unsafe public BoxLayer()
        {
			m_previewdevice = null;
			m_p_shared_uv = null;
			m_angle = String.Empty; 
			m_pc = null; 
			m_imagebase = String.Empty; 
			m_uvimagename = String.Empty; 
			m_framelayer = new MappingLayerEx();
			m_videolayer = new MappingLayerEx();
			m_backlayer = new MappingLayerEx();
			m_loadedvideoproxy = String.Empty; 
			m_loadedframeproxy = String.Empty; 
			m_loadedbackproxy = String.Empty; 
			m_lastkeyable = false;	
			m_keyable = false;		
			m_videoname = String.Empty; 
			m_framename = String.Empty; 
			m_backname = String.Empty; 
			m_videobmp = null;
			m_framebmp = null;
			m_backbmp = null;
			m_videorsc = null;
			m_framersc = null;
			m_backrsc = null;
			m_cropleft = 0.0f; 
			m_croptop = 0.0f; 
			m_cropright = 1.0f; 
			m_cropbottom = 1.0f; 
			m_destructed = false;
			m_lock_aspect = true;
        }

        private void Destroy()
        {
            ReleaseResources();
        }

		/// <summary>
		/// Frees the three proxy bitmaps, then the three resources, then disposes the mapping
		/// layers. Each pointer is nulled after it is freed. The device and preview control are
		/// only forgotten, not released.
		/// </summary>
		unsafe void ReleaseResources()
		{
			ao* videoBitmap = default(ao*);
			ao* frameBitmap = default(ao*);
			ao* backBitmap = default(ao*);
			resource* videoResource = default(resource*);
			resource* frameResource = default(resource*);
			resource* backResource = default(resource*);
			if (!m_destructed)
			{
				m_previewdevice = null;
				m_pc = null; 
				videoBitmap = m_videobmp;
				if (videoBitmap != null)
				{
					Module1.btv(videoBitmap);
                    Module1.delete((void*)videoBitmap, 24);
                    m_videobmp = null;
				}
				frameBitmap = m_framebmp;
				if (frameBitmap != null)
				{
					Module1.btv(frameBitmap);
                    Module1.delete((void*)frameBitmap, 24);
                    m_framebmp = null;
				}
				backBitmap = m_backbmp;
				if (backBitmap != null)
				{
					Module1.btv(backBitmap);
                    Module1.delete((void*)backBitmap, 24);
                    m_backbmp = null;
				}
				videoResource = m_videorsc;
				if (videoResource != null)
				{
					Module1.btx(videoResource);
                    Module1.delete((void*)videoResource, 24);
                    m_videorsc = null;
				}
				frameResource = m_framersc;
				if (frameResource != null)
				{
					Module1.btx(frameResource);
                    Module1.delete((void*)frameResource, 24);
                    m_framersc = null;
				}
				backResource = m_backrsc;
				if (backResource != null)
				{
					Module1.btx(backResource);
                    Module1.delete((void*)backResource, 24);
                    m_backrsc = null;
				}
				MappingLayerEx backLayer = default(MappingLayerEx);
				MappingLayerEx videoLayer = m_videolayer;
				if (videoLayer != null)
				{
					videoLayer.Dispose();
				}
				MappingLayerEx frameLayer = m_framelayer;
				if (frameLayer != null)
				{
					frameLayer.Dispose();
				}
				backLayer = m_backlayer;
				if (backLayer != null)
				{
					backLayer.Dispose();
				}
				// The flag is set last, so an exception in a layer's Dispose leaves it false. A
				// later call then runs again and finds the freed pointers already null.
				m_destructed = true;
			}
		}

		/// <summary>
		/// Written to all three layers but read back from the video layer only.
		/// </summary>
		[XmlAttribute]
		public float AspectRatio
		{
            get
            {
                float result = m_videolayer.AspectRatio;
                // GC.KeepAlive keeps this box reachable until the layer call returns, so the
                // finalizer, which disposes the layers, cannot run during it. Every forwarding
                // accessor below does the same.
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.AspectRatio = value;
				m_videolayer.AspectRatio = value;
				m_framelayer.AspectRatio = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Size, position and rotation follow one pattern: the setter writes all three layers so
		/// they keep the same placement, and the getter reads one of them.
		/// </summary>
		[XmlAttribute]
		public double SizeX
		{
            get
            {
                double result = m_framelayer.SizeX;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.SizeX = value;
				m_videolayer.SizeX = value;
				m_framelayer.SizeX = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double SizeY
		{
            get
            {
                double result = m_framelayer.SizeY;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.SizeY = value;
				m_videolayer.SizeY = value;
				m_framelayer.SizeY = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double PositionX
		{
            get
            {
                double result = m_framelayer.PositionX;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.PositionX = value;
				m_videolayer.PositionX = value;
				m_framelayer.PositionX = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double PositionY
		{
            get
            {
                double result = m_videolayer.PositionY;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.PositionY = value;
				m_videolayer.PositionY = value;
				m_framelayer.PositionY = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double RotationX
		{
			
            get
            {
                double result = m_framelayer.RotationX;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.RotationX = value;
				m_videolayer.RotationX = value;
				m_framelayer.RotationX = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double RotationY
		{
            get
            {
                double result = m_framelayer.RotationY;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.RotationY = value;
				m_videolayer.RotationY = value;
				m_framelayer.RotationY = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double RotationZ
		{
            get
            {
                double result = m_framelayer.RotationZ;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_backlayer.RotationZ = value;
				m_videolayer.RotationZ = value;
				m_framelayer.RotationZ = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The double is narrowed to float, so 0.1 reads back as 0.100000001490116. Only the video
		/// and background layers are cropped; the frame layer gets no crop.
		/// </summary>
		[XmlAttribute]
		public double CropLeft
		{
            get
            {
                return (m_cropleft);
            }

			set
			{
				float crop = (float)value;
				m_cropleft = crop;
				m_videolayer.CropLeft = crop;
				m_backlayer.CropLeft = m_cropleft;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double CropTop
		{
            get
            {
                return (m_croptop);
            }

			set
			{
				float crop = (float)value;
				m_croptop = crop;
				m_videolayer.CropTop = crop;
				m_backlayer.CropTop = m_croptop;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double CropRight
		{
            get
            {
                return (m_cropright);
            }

			set
			{
				float crop = (float)value;
				m_cropright = crop;
				m_videolayer.CropRight = crop;
				m_backlayer.CropRight = m_cropright;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double CropBottom
		{
            get
            {
                return (m_cropbottom);
            }

			set
			{
				float crop = (float)value;
				m_cropbottom = crop;
				m_videolayer.CropBottom = crop;
				m_backlayer.CropBottom = m_cropbottom;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Setting a name only stores it; the new file is not read until LoadProxies runs again,
		/// for example through ReloadProxy.
		/// </summary>
		[XmlAttribute]
		public string ProxyName
		{
            get
            {
                return (m_videoname);
            }

            set
            {
                m_videoname = (string)value;
            }
		}
		/// <summary>
		/// "none", in any letter case, means no frame proxy file is read.
		/// </summary>
		[XmlAttribute]
		public string FrameName
		{
            get
			{
				return (m_framename);
			}

            set
            {
                m_framename = (string)value;
            }
		}
		/// <summary>
		/// "none", "black" or "white", compared in lower case, read no background file.
		/// </summary>
		[XmlAttribute]
		public string BackName
		{
            get
            {
                return (m_backname);
            }

			set
			{
				m_backname = (string)value;
			}
		}
		/// <summary>
		/// Each mapping layer gets this file name in LoadImages, so a change takes effect only on
		/// the next LoadImages.
		/// </summary>
		[XmlAttribute]
		public string UVName
		{
            get
            {
                return (m_uvimagename);
            }

			set
			{
				m_uvimagename = (string)value;
			}
		}

		/// <summary>
		/// Not saved. LoadImages overwrites it, and ProxyPath resolves relative proxy names under
		/// it.
		/// </summary>
		[XmlIgnore]
		public string ImageBase
		{
            get
            {
                return (m_imagebase);
            }

			set
			{
				m_imagebase = (string)value;
			}
		}
		/// <summary>
		/// Only the video layer has an input. ReadProxy and the device fallback in LoadProxies also
		/// pass this number.
		/// </summary>
		[XmlAttribute]
		public int VideoInput
		{
            get
            {
                int result = m_videolayer.VideoInput;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_videolayer.VideoInput = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The colour properties from here to VGain act on the frame layer alone.
		/// </summary>
		[XmlAttribute]
		public double Contrast
		{
            get
            {
                double result = m_framelayer.Contrast;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.Contrast = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double ContrastMid
		{
            get
            {
                double result = m_framelayer.Contrast;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.Contrast = (float)value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double Brightness
		{
            get
            {
                double result = m_framelayer.Brightness;
                GC.KeepAlive(this);
                return result;
            }

			set
			{

				m_framelayer.Brightness = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double Saturation
		{
            get
            {
                double result = m_framelayer.Saturation;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.Saturation = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double Hue
		{
            get
            {
                double result = m_framelayer.Hue;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.Hue = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double UOffset
		{
            get
            {
                double result = m_framelayer.UOffset;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.UOffset = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double VOffset
		{
            get
            {
                double result = m_framelayer.VOffset;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.VOffset = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double UGain
		{
            get
            {
                double result = m_framelayer.UGain;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.UGain = value;
				GC.KeepAlive(this);
			}
		}
		[XmlAttribute]
		public double VGain
		{
            get
            {
                double result = m_framelayer.VGain;
                GC.KeepAlive(this);
                return result;
            }

			set
			{
				m_framelayer.VGain = value;
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// The getter prefers the video layer's value and falls back to the stored flag only when
		/// that layer is null.
		/// </summary>
		[XmlAttribute]
		unsafe public bool Keyable
		{
			[return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = false;
                MappingLayerEx videoLayer = default(MappingLayerEx);
                videoLayer = m_videolayer;
                if (videoLayer != null)
				{
					result = videoLayer.Keyable;
				}
				else
				{
					result = m_keyable;
				}
				GC.KeepAlive(this);
				return result;
			}

			[param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // The flag is always stored, even with no video layer, because LoadProxies
                // compares it with the last loaded value to decide whether to reread the video
                // proxy.
                m_keyable = value;
                MappingLayerEx videoLayer = default(MappingLayerEx);
                videoLayer = m_videolayer;
                if (videoLayer != null)
				{
					videoLayer.Keyable = value;
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public bool LockAspect
		{
			[return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_lock_aspect;
            }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_lock_aspect = value;
			}
		}
		/// <summary>
		/// Not saved; set on all three layers and read from the frame layer.
		/// </summary>
		[XmlIgnore]
		public double Fade
		{
            get
            {
                double result = m_framelayer.Fade;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                m_videolayer.Fade = value;
                m_framelayer.Fade = value;
                m_backlayer.Fade = value;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Call this before LoadImages. LoadProxies reads the device when it falls back to the
        /// input, and the control receives load progress; with a null control, progress is skipped.
        /// </summary>
        unsafe public void SetPreview(PreviewControl pc, device* previewdevice)
		{
			m_pc = (PreviewControl)pc;
			m_previewdevice = previewdevice;
		}

		/// <summary>
		/// Loads the box for one angle: the three mapping layers read the UV image from the
		/// angle's folder under the image base, then the proxies are read. Progress is reported
		/// once for each of the three layers, as LayerGroup counts a box it skips.
		/// </summary>
		unsafe public void LoadImages(string imagebase, string rootdir, string anglename, image_access* p_shared_uv)
		{
			m_p_shared_uv = p_shared_uv;
			m_imagebase = imagebase;
			m_angle = anglename;

			// The parts are joined with a backslash; for example, image base C:\Set and angle
			// Front give C:\Set\Front.
			string dir = m_imagebase + "\\" + anglename;
			MappingLayerEx[] layers = { m_videolayer, m_framelayer, m_backlayer };
			for (int i = 0; i < layers.Length; i++)
			{
				layers[i].FileName = m_uvimagename;
				layers[i].LoadImages(dir, p_shared_uv);
				// Each layer copies the box's Enabled value as it is at load time.
				layers[i].Enabled = Enabled;
				m_pc?.LoadProgress();
			}

			// Proxies are read after the layers and are not counted in the three progress steps.
			LoadProxies();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads the proxies again, after ProxyName, FrameName, BackName, VideoInput or Keyable has
		/// changed.
		/// </summary>
		unsafe public void ReloadProxy()
		{
			// Emptying the remembered paths makes every non-empty name differ from them, so
			// LoadProxies rereads it even if the name is unchanged.
			m_loadedvideoproxy = string.Empty;
			m_loadedframeproxy = string.Empty;
			m_loadedbackproxy = string.Empty;
			LoadProxies();
		}

		/// <summary>
		/// Reads each proxy whose file has changed since it was last read; the video proxy also when
		/// Keyable has. Names resolve as a mapping group's key proxy does: a rooted name as given,
		/// any other under the "Proxy" folder of the image base. When no video proxy file can be
		/// read, the picture of VideoInput is used. "none" as frame or background, and "black" or
		/// "white" as background, name no file.
		/// </summary>
		unsafe void LoadProxies()
		{
			// For example, name clip.avi with image base C:\Set resolves to C:\Set\Proxy\clip.avi.
			// If that equals the loaded path and Keyable is unchanged, nothing is reread.
			string video = ProxyPath(m_videoname);
			if (m_loadedvideoproxy != video || m_lastkeyable != m_keyable)
			{
				m_loadedvideoproxy = video;
				m_lastkeyable = m_keyable;
				// The old bitmap and resource are freed before reading, so a failed read leaves
				// null rather than the previous picture.
				FreeProxy(ref m_videobmp, ref m_videorsc);
				m_videobmp = ReadProxy(video);
				// The device input takes the place of the proxy only when no file bitmap was read,
				// and the key flag is passed on to it.
				if (m_videobmp == null)
					m_videorsc = Module1.ReadInputResource(m_previewdevice, VideoInput, m_keyable);
			}

			// "none" maps to the empty path, which ReadProxy turns into null, so the old frame
			// proxy is freed and nothing replaces it.
			string frame = m_framename.ToLower() == "none" ? string.Empty : ProxyPath(m_framename);
			if (m_loadedframeproxy != frame)
			{
				m_loadedframeproxy = frame;
				FreeProxy(ref m_framebmp, ref m_framersc);
				m_framebmp = ReadProxy(frame);
			}

			string backname = m_backname.ToLower();
			string back = (backname == "none" || backname == "black" || backname == "white") ? string.Empty : ProxyPath(m_backname);
			if (m_loadedbackproxy != back)
			{
				m_loadedbackproxy = back;
				FreeProxy(ref m_backbmp, ref m_backrsc);
				m_backbmp = ReadProxy(back);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Empty and rooted names pass through unchanged. Any other name becomes the image base,
		/// the Proxy folder and the name, joined with backslashes.
		/// </summary>
		private string ProxyPath(string name)
		{
			if (name == string.Empty || System.IO.Path.IsPathRooted(name))
				return name;
			return m_imagebase + "\\" + "Proxy" + "\\" + name;
		}

		/// <summary>
		/// A proxy file that is missing or that the engine cannot read gives null.
		/// </summary>
		unsafe private ao* ReadProxy(string filename)
		{
			// Checking for the file first turns a missing file into null without calling
			// ReadBitmap.
			if (!System.IO.File.Exists(filename))
				return null;
			try
			{
				// The two size arguments are fixed numbers here, not taken from the layers.
				// VideoInput is read at the time of the call.
				return Module1.ReadBitmap(filename, VideoInput, 3840, 2160, false);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Frees with the same btv or btx calls and 24 byte delete as ReleaseResources. The
		/// caller's fields are nulled through ref, so they cannot be freed twice.
		/// </summary>
		unsafe private static void FreeProxy(ref ao* bmp, ref resource* rsc)
		{
			if (bmp != null)
			{
				Module1.btv(bmp);
				Module1.delete((void*)bmp, 24);
				bmp = null;
			}
			if (rsc != null)
			{
				Module1.btx(rsc);
				Module1.delete((void*)rsc, 24);
				rsc = null;
			}
		}

		/// <summary>
		/// Makes anglename the angle that the box is shown in. Its images are those that
		/// LoadImages read for that angle.
		/// </summary>
		public void SelectAngle(string anglename)
		{
			// Only the name changes; no image is reloaded here.
			m_angle = anglename;
		}

		private double m_highlight;

		/// <summary>
		/// How strongly the box is highlighted in the preview, set through the parent group while
		/// it is picked in the layer list. It is not saved.
		/// </summary>
		[XmlIgnore]
		public double Highlight
		{
			get
			{
				return m_highlight;
			}

			set
			{
				m_highlight = value;
			}
		}

		/// <summary>
		/// Both branches release the native resources and layers first. The finally block makes
		/// sure the base class is disposed with the same flag even if releasing throws.
		/// </summary>
		unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
			else
			{
				try
				{
                    ReleaseResources();
                }
				finally
				{
                    base.Dispose(false);
                }
            }
		}
	}
}
