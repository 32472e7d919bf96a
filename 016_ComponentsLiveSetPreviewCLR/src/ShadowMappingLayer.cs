/*
 * Wraps a native shadow mapping layer held in a 656-byte block. Placement, rotation, the keyable
 * flag and the RGBA shadow colour are read and written straight in that block, while the UV image
 * name, fade, alpha, video input and crop stay in managed fields. LoadImages opens the UV image
 * under a root folder or marks the shared UV map as in use. Dispose frees the image and the native
 * block at most once through ReleaseNativeResources.
 */
using System;

namespace Components.LiveSet.Preview.CLR;

[Serializable]
public class ShadowMappingLayer : Layer
{
	/// <summary>
	/// Makes the native layer that holds the placement and shadow colour; ReleaseNativeResources
	/// frees it. Until they are set, the layer is uncropped, fully opaque and on no video input.
	/// </summary>
	public unsafe ShadowMappingLayer()
	{
		// The 656 here must match the size passed to Module1.delete in ReleaseNativeResources.
		m_shadowmappinglayer = (Components.LiveSet.Preview.layer.mapping_shadow*)Module1.@new(656uL);
		m_uvimagename = string.Empty;
		m_fade = 1.0;
		m_alpha = 1.0;
		m_input = -1;
		m_cropright = 1f;
		m_cropbottom = 1f;
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double SizeX
	{
		// Like every native-backed property here, this dereferences m_shadowmappinglayer without a
		// check, so it works only before release nulls the pointer.
		get { return m_shadowmappinglayer->size_x; }
		set { m_shadowmappinglayer->size_x = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double SizeY
	{
		get { return m_shadowmappinglayer->size_y; }
		set { m_shadowmappinglayer->size_y = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double PositionX
	{
		get { return m_shadowmappinglayer->position_x; }
		set { m_shadowmappinglayer->position_x = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double PositionY
	{
		get { return m_shadowmappinglayer->position_y; }
		set { m_shadowmappinglayer->position_y = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double RotationX
	{
		get { return m_shadowmappinglayer->rotation_x; }
		set { m_shadowmappinglayer->rotation_x = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double RotationY
	{
		get { return m_shadowmappinglayer->rotation_y; }
		set { m_shadowmappinglayer->rotation_y = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double RotationZ
	{
		get { return m_shadowmappinglayer->rotation_z; }
		set { m_shadowmappinglayer->rotation_z = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe bool Keyable
	{
		get { return m_shadowmappinglayer->keyable; }
		set { m_shadowmappinglayer->keyable = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double ShadowColorR
	{
		// The channels are separate doubles in the block; ShadowColorA is distinct from the
		// managed Alpha, which is not written to the block.
		get { return m_shadowmappinglayer->shadow_r; }
		set { m_shadowmappinglayer->shadow_r = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double ShadowColorG
	{
		get { return m_shadowmappinglayer->shadow_g; }
		set { m_shadowmappinglayer->shadow_g = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double ShadowColorB
	{
		get { return m_shadowmappinglayer->shadow_b; }
		set { m_shadowmappinglayer->shadow_b = value; }
	}

	[System.Xml.Serialization.XmlAttribute]
	public unsafe double ShadowColorA
	{
		get { return m_shadowmappinglayer->shadow_a; }
		set { m_shadowmappinglayer->shadow_a = value; }
	}

	/// <summary>
	/// Aspect ratio, fade, video input, AllowVideo and alpha are left out of XML here, so
	/// deserialization keeps their constructor values: 0, 1.0, -1, false and 1.0.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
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
	/// Crop has getters only and nothing in this class writes these fields, so it always reads 0,
	/// 0, 1, 1, and XmlSerializer skips read-only properties despite the attribute.
	/// </summary>
	[System.Xml.Serialization.XmlAttribute]
	public double CropLeft => m_cropleft;

	[System.Xml.Serialization.XmlAttribute]
	public double CropTop => m_croptop;

	[System.Xml.Serialization.XmlAttribute]
	public double CropRight => m_cropright;

	[System.Xml.Serialization.XmlAttribute]
	public double CropBottom => m_cropbottom;

	[System.Xml.Serialization.XmlAttribute]
	public string FileName
	{
		get
		{
			return m_uvimagename;
		}
		set
		{
			m_uvimagename = value;
		}
	}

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

	[System.Xml.Serialization.XmlIgnore]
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

	[System.Xml.Serialization.XmlIgnore]
	public bool AllowVideo
	{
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

	[System.Xml.Serialization.XmlIgnore]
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
	/// <summary>
	/// Owned by this object: allocated by the constructor, then deleted and nulled once by
	/// ReleaseNativeResources.
	/// </summary>
	private unsafe Components.LiveSet.Preview.layer.mapping_shadow* m_shadowmappinglayer;

	private croppedimage m_uvfile;

	/// <summary>
	/// Stored by LoadImages and never freed here.
	/// </summary>
	private unsafe image_access* m_p_shared_uv;

	private bool m_use_shared_uv;

	private string m_uvimagename;

	private string m_displayname;

	private bool m_enabled;

	private bool m_optional;

	private float m_aspectratio;

	private double m_fade;

	private double m_alpha;

	private int m_input;

	private bool m_allowvideo;

	/// <summary>
	/// Guards release so it runs at most once across Dispose and finalization.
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
			Components.LiveSet.Preview.layer.mapping_shadow* shadowmappinglayer = m_shadowmappinglayer;
			// The UV image is disposed before the native layer is deleted.
			m_uvfile?.Dispose();
			m_uvfile = null;
			if (shadowmappinglayer != null)
			{
				// A native call on the layer comes before delete, which uses the same 656 that
				// allocated the block.
				Module1.byo(shadowmappinglayer);
				Module1.delete(shadowmappinglayer, 656uL);
			}
			m_shadowmappinglayer = null;
			m_destructed = true;
		}
	}

	public unsafe void LoadImages(string RootDir, image_access* p_shared_uv)
	{
		m_p_shared_uv = p_shared_uv;
		// Loading needs both a non-empty root and a non-empty name; otherwise the current image
		// and shared flag are kept, though the shared pointer above is still replaced.
		if (RootDir != string.Empty && m_uvimagename != string.Empty)
		{
			m_uvfile?.Dispose();
			m_uvfile = null;
			// The match is case-insensitive, so "MAPPING LAYER.dds" selects the shared map and
			// leaves m_uvfile null.
			if (m_uvimagename.ToLower() == "mapping layer.dds")
			{
				m_use_shared_uv = true;
			}
			else
			{
				m_use_shared_uv = false;
				string fileName = RootDir + "\\" + m_uvimagename;
				croppedimage uvFile = new croppedimage();
				// The new image is stored before load runs, so if load throws, the field still
				// holds it and release disposes it later.
				m_uvfile = uvFile;
				uvFile.load(fileName);
			}
		}
		GC.KeepAlive(this);
	}

	protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		// Explicit disposal releases first, and base.Dispose runs in finally so it happens even if
		// release throws.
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
