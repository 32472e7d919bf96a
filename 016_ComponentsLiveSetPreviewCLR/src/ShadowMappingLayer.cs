using System;

namespace Components.LiveSet.Preview.CLR;

/// <summary>
/// Shadow layer that maps through a single UV image over native memory held in
/// m_shadowmappinglayer.
/// </summary>
[Serializable]
public class ShadowMappingLayer : Layer
{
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
	public double Fade => m_fade;

	[System.Xml.Serialization.XmlIgnore]
	public int VideoInput => m_input;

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
	public double Alpha => m_alpha;
	private unsafe Components.LiveSet.Preview.layer.mapping_shadow* m_shadowmappinglayer;

	private croppedimage m_uvfile;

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

	private bool m_destructed;

	private float m_cropleft;

	private float m_croptop;

	private float m_cropright;

	private float m_cropbottom;

	private void ReleaseResources()
	{
		ReleaseNativeResources();
	}

	/// <summary>
	/// Idempotent: m_destructed stops a double native delete when Dispose is followed by
	/// finalization.
	/// </summary>
	private unsafe void ReleaseNativeResources()
	{
		if (!m_destructed)
		{
			Components.LiveSet.Preview.layer.mapping_shadow* shadowmappinglayer = m_shadowmappinglayer;
			m_uvfile?.Dispose();
			m_uvfile = null;
			if (shadowmappinglayer != null)
			{
				Module1.byo(shadowmappinglayer);
				Module1.delete(shadowmappinglayer, 656uL);
			}
			m_shadowmappinglayer = null;
			m_destructed = true;
		}
	}

	/// <summary>
	/// A UV name that lowers to "mapping layer.dds" uses the shared UV image instead of loading a
	/// file. An empty RootDir or name leaves the current image untouched.
	/// </summary>
	public unsafe void LoadImages(string RootDir, image_access* p_shared_uv)
	{
		m_p_shared_uv = p_shared_uv;
		if (RootDir != string.Empty && m_uvimagename != string.Empty)
		{
			m_uvfile?.Dispose();
			m_uvfile = null;
			string text = "mapping layer.dds";
			if (m_uvimagename.ToLower() == text)
			{
				m_use_shared_uv = true;
			}
			else
			{
				m_use_shared_uv = false;
				string uvimagename = m_uvimagename;
				string fileName = RootDir + "\\" + uvimagename;
				croppedimage croppedimage2 = new croppedimage();
				// The field is assigned before load, so if load throws the partly built image is
				// still released on dispose.
				m_uvfile = croppedimage2;
				croppedimage2.load(fileName);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The base class is disposed in finally, so it runs even if the native release throws.
	/// </summary>
	protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool A_0)
	{
		if (A_0)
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
