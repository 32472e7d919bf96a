using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Components.LiveSet.Preview.layer;
using FrameWork.Data.Switcher;

namespace Components.LiveSet.Preview.CLR
{
	[Serializable]
	public class MappingLayer : Layer
	{
		unsafe layer.mapping* m_mappinglayer;

		croppedimage m_uvfile;

		unsafe image_access* m_p_shared_uv;

		bool m_use_shared_uv;

		string m_uvimagename;

		float m_aspectratio;

		double m_fade;

		double m_alpha;

		int m_input;

		bool m_allowvideo;

		bool m_additive;

		float m_cropleft;

		float m_croptop;

		float m_cropright;

		float m_cropbottom;

		[XmlAttribute]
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

		[XmlAttribute]
		public double CropLeft
		{
			get
			{
				return m_cropleft;
			}
		}

		[XmlAttribute]
		public double CropTop
		{
			get
			{
				return m_croptop;
			}
		}

		[XmlAttribute]
		public double CropRight
		{
			get
			{
				return m_cropright;
			}
		}

		[XmlAttribute]
		public double CropBottom
		{
			get
			{
				return m_cropbottom;
			}
		}

		[XmlAttribute]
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

		[XmlIgnore]
		public double Fade
		{
			get
			{
				return m_fade;
			}
		}

		[XmlAttribute]
		public int VideoInput
		{
			get
			{
				return m_input;
			}
		}

		[XmlAttribute]
		public bool AllowVideo
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_allowvideo;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_allowvideo = value;
			}
		}

		[XmlAttribute]
		public double Alpha
		{
			get
			{
				return m_alpha;
			}
		}

		public unsafe void LoadImages(string RootDir, image_access* p_shared_uv)
		{
			// The shared UV pointer is stored even when the inputs are empty, so it changes on
			// every call.
			m_p_shared_uv = p_shared_uv;
			if (RootDir != string.Empty && m_uvimagename != string.Empty)
			{
				((IDisposable)m_uvfile)?.Dispose();
				m_uvfile = null;
				// This name is compared without regard to case, and it selects the shared UV image
				// passed in instead of loading a file; any other name is loaded from RootDir.
				if (m_uvimagename.ToLower() == "mapping layer.dds")
				{
					m_use_shared_uv = true;
				}
				else
				{
					m_use_shared_uv = false;
					string fn = m_uvimagename;
					fn = RootDir + "\\" + fn;
					// As in ShadowLayer, the field is assigned before load, so an image that fails
					// to load is still disposed later.
					croppedimage croppedimage = (m_uvfile = new croppedimage());
					croppedimage.load(fn);
				}
			}
			GC.KeepAlive(this);
		}

		private bool m_destructed;

		private void DisposeManaged()
		{
			ReleaseResources();
		}

		private unsafe void ReleaseResources()
		{
			if (!m_destructed)
			{
				((IDisposable)m_uvfile)?.Dispose();
				m_uvfile = null;
				mapping* mappinglayer = m_mappinglayer;
				if ((ulong)mappinglayer != 0)
				{
					// The native mapping layer is torn down before it is freed; the 320 passed to
					// delete is its byte size.
					Module1.bwt(mappinglayer);
					Module1.delete((void*)mappinglayer, 320ul);
				}
				// The pointer is nulled and m_destructed set, so running both Dispose paths
				// releases the memory only once.
				m_mappinglayer = null;
				m_destructed = true;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeManaged();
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
