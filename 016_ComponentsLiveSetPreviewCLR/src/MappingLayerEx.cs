/*
 * Wraps a native mapping layer for the live-set preview. Placement, rotation and the keyable flag
 * live in a 400-byte native block reached through m_mappinglayer, and the colour adjustments go to
 * and from that same block through native calls. Crop, image names, opacity and video input stay
 * in managed fields. The public properties carry XML attributes, so an XmlSerializer round trip
 * writes and restores every setting except Fade. Once the names are set, LoadImages opens the UV,
 * diffuse and specular images from a root folder or marks the UV map as shared, and Dispose
 * releases the images and the native block at most once through ReleaseNativeResources.
 */
using FrameWork.Data.Switcher;
using System;

namespace Components.LiveSet.Preview.CLR;

[Serializable]
public class MappingLayerEx : Layer
{
	/// <summary>
	/// Makes the native layer that holds the colour values and placement; ReleaseNativeResources
	/// frees it. Until they are set, the layer is uncropped, fully opaque and on no video input.
	/// </summary>
	public unsafe MappingLayerEx()
	{
		// The size here must match the 400 passed to Module1.delete in ReleaseNativeResources,
		// since both refer to the same block.
		m_mappinglayer = (Components.LiveSet.Preview.layer.mapping_ex*)Module1.@new(400uL);
		m_imagename = string.Empty;
		m_uvimagename = string.Empty;
		m_specularname = string.Empty;
		m_diffusename = string.Empty;
		m_fade = 1.0;
		m_alpha = 1.0;
		m_input = -1;
		// Left and top keep their default of 0 while right and bottom start at 1, so the default
		// crop spans the whole image.
		m_cropright = 1f;
		m_cropbottom = 1f;
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double SizeX
	{
		// Reads and writes the native block directly with no null check, so this and the other
		// placement properties work only until ReleaseNativeResources sets m_mappinglayer to null.
		get { return m_mappinglayer->size_x; }
		set { m_mappinglayer->size_x = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double SizeY
	{
		get { return m_mappinglayer->size_y; }
		set { m_mappinglayer->size_y = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double PositionX
	{
		get { return m_mappinglayer->position_x; }
		set { m_mappinglayer->position_x = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double PositionY
	{
		get { return m_mappinglayer->position_y; }
		set { m_mappinglayer->position_y = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double RotationX
	{
		get { return m_mappinglayer->rotation_x; }
		set { m_mappinglayer->rotation_x = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double RotationY
	{
		get { return m_mappinglayer->rotation_y; }
		set { m_mappinglayer->rotation_y = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double RotationZ
	{
		get { return m_mappinglayer->rotation_z; }
		set { m_mappinglayer->rotation_z = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe bool Keyable
	{
		get { return m_mappinglayer->keyable; }
		set { m_mappinglayer->keyable = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public double CropLeft
	{
		get
		{
			return m_cropleft;
		}
		set
		{
			// The value is narrowed to float, so it may not come back unchanged: 0.1 is stored and
			// returned as about 0.10000000149, and the same holds for the other three crop
			// setters.
			m_cropleft = (float)value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public double CropTop
	{
		get
		{
			return m_croptop;
		}
		set
		{
			m_croptop = (float)value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public double CropRight
	{
		get
		{
			return m_cropright;
		}
		set
		{
			m_cropright = (float)value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public double CropBottom
	{
		get
		{
			return m_cropbottom;
		}
		set
		{
			m_cropbottom = (float)value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public string ProxyName
	{
		get
		{
			return m_imagename;
		}
		set
		{
			// Only stored; LoadImages does not read this name.
			m_imagename = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public string FileName
	{
		get
		{
			return m_uvimagename;
		}
		set
		{
			// This is the UV image name: LoadImages compares it with "mapping layer.dds" and
			// otherwise loads it from under RootDir.
			m_uvimagename = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public string SpecularImage
	{
		get
		{
			return m_specularname;
		}
		set
		{
			m_specularname = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public string DiffuseImage
	{
		get
		{
			return m_diffusename;
		}
		set
		{
			m_diffusename = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public float AspectRatio
	{
		get
		{
			return m_aspectratio;
		}
		set
		{
			m_aspectratio = value;
		}
	}

	/// <summary>
	/// Left out of XML, so after deserialization it keeps the constructor's 1.0.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public double Fade
	{
		get
		{
			return m_fade;
		}
		set
		{
			m_fade = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public double Alpha
	{
		get
		{
			return m_alpha;
		}
		set
		{
			m_alpha = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public int VideoInput
	{
		get
		{
			return m_input;
		}
		set
		{
			m_input = value;
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public bool AllowVideo
	{
		// MarshalAs U1 makes the bool cross to native code as a single byte.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		get
		{
			return m_allowvideo;
		}
		[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		set
		{
			m_allowvideo = value;
		}
	}

	/// <summary>
	/// Unlike the placement properties, each colour setting goes through a pair of native functions
	/// that take the layer pointer cast to input_settings_procamp_type*.
	/// </summary>
	[System.Xml.Serialization.XmlAttribute]
	public unsafe double Contrast
	{
		get
		{
			double result = Module1.bsw((input_settings_procamp_type*)m_mappinglayer);
			// Keeps this object reachable until the native call returns; without it, finalization
			// could run Dispose(false) and delete the block while the call still uses it.
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			// The value is narrowed to float before it is passed on, as in every colour setter
			// here.
			Module1.bsx((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double ContrastMid
	{
		get
		{
			double result = Module1.bsy((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.bsz((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double Brightness
	{
		get
		{
			double result = Module1.bta((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.btb((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double Saturation
	{
		get
		{
			double result = Module1.btc((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.btd((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double Hue
	{
		get
		{
			double result = Module1.bte((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.btf((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double UOffset
	{
		get
		{
			double result = Module1.btg((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.bth((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double VOffset
	{
		get
		{
			double result = Module1.bti((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.btj((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double UGain
	{
		get
		{
			double result = Module1.btk((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.btl((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double VGain
	{
		get
		{
			double result = Module1.btm((input_settings_procamp_type*)m_mappinglayer);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.btn((input_settings_procamp_type*)m_mappinglayer, (float)value);
			GC.KeepAlive(this);
		}
	}
	/// <summary>
	/// Owned by this object: allocated in the constructor, deleted once in ReleaseNativeResources
	/// and null afterwards.
	/// </summary>
	private unsafe Components.LiveSet.Preview.layer.mapping_ex* m_mappinglayer;

	/// <summary>
	/// LoadImages stores it but nothing here frees it, so the shared image stays with whoever
	/// passed it in.
	/// </summary>
	private unsafe image_access* m_p_shared_uv;

	/// <summary>
	/// True when the UV name matched the shared map name, in which case m_uvfile stays null.
	/// </summary>
	private bool m_use_shared_uv;

	private croppedimage m_uvfile;

	private croppedimage m_specfile;

	private croppedimage m_difffile;

	private string m_imagename;

	private string m_uvimagename;

	private string m_specularname;

	private string m_diffusename;

	private float m_aspectratio;

	private unsafe FrameWork.Bitmaps.io.read_with_info* m_colorinfo;

	private double m_fade;

	private double m_alpha;

	private int m_input;

	private bool m_allowvideo;

	private eProxyType m_proxytype;

	private bool m_additive;

	/// <summary>
	/// Set once release has run, so a second Dispose, or finalization after Dispose, does nothing.
	/// </summary>
	private bool m_destructed;

	private float m_cropleft;

	private float m_croptop;

	private float m_cropright;

	private float m_cropbottom;

	private void ReleaseResources()
	{
		ReleaseNativeResources();
	}

	private unsafe void ReleaseNativeResources()
	{
		if (!m_destructed)
		{
			Components.LiveSet.Preview.layer.mapping_ex* mappinglayer = m_mappinglayer;
			FrameWork.Bitmaps.io.read_with_info* colorinfo = m_colorinfo;
			// m_colorinfo is freed through two native calls, and only when it is non-null.
			if (colorinfo != null)
			{
				Module1.bwj(colorinfo);
				Module1.bwo(colorinfo);
			}
			// The images are disposed before the native layer is deleted, and each field is nulled
			// so no disposed image is left referenced.
			m_uvfile?.Dispose();
			m_uvfile = null;
			m_specfile?.Dispose();
			m_specfile = null;
			m_difffile?.Dispose();
			m_difffile = null;
			if (mappinglayer != null)
			{
				// A native call on the layer runs before the block is deleted with the same 400
				// used to allocate it, and the field is then nulled so no freed address stays in
				// it.
				Module1.bwv(mappinglayer);
				Module1.delete(mappinglayer, 400uL);
			}
			m_mappinglayer = null;
			m_destructed = true;
		}
	}

	public unsafe void LoadImages(string RootDir, image_access* p_shared_uv)
	{
		// The shared UV pointer is stored even when RootDir is empty and nothing is loaded.
		m_p_shared_uv = p_shared_uv;
		// An empty RootDir skips all loading and leaves any images already loaded in place; a null
		// RootDir does not count as empty here.
		if (RootDir != string.Empty)
		{
			// An empty name leaves its image, and for UV the shared flag, as they were; a reload
			// disposes the previous image before the new one is made.
			if (m_uvimagename != string.Empty)
			{
				m_uvfile?.Dispose();
				m_uvfile = null;
				// ToLower makes the match case-insensitive, so "Mapping Layer.DDS" also selects
				// the shared map; the old m_uvfile was already disposed above, so the layer then
				// holds no UV image of its own.
				if (m_uvimagename.ToLower() == "mapping layer.dds")
				{
					m_use_shared_uv = true;
				}
				else
				{
					m_use_shared_uv = false;
					m_uvfile = new croppedimage();
					m_uvfile.load(RootDir + "\\" + m_uvimagename);
				}
			}
			if (m_diffusename != string.Empty)
			{
				m_difffile?.Dispose();
				m_difffile = null;
				m_difffile = new croppedimage();
				m_difffile.load(RootDir + "\\" + m_diffusename);
			}
			if (m_specularname != string.Empty)
			{
				m_specfile?.Dispose();
				m_specfile = null;
				m_specfile = new croppedimage();
				m_specfile.load(RootDir + "\\" + m_specularname);
			}
		}
		GC.KeepAlive(this);
	}

	protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		// Explicit disposal releases through ReleaseResources, and base.Dispose runs in finally so
		// the base class is cleaned up even if a release step throws.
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
			return;
		}
		// With disposing false, ReleaseNativeResources is called directly; m_destructed stops it
		// from repeating work done by an earlier Dispose.
		try
		{
			ReleaseNativeResources();
		}
		finally
		{
			base.Dispose(false);
		}
	}
}
