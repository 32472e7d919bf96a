/*
 * Holds one mapped placement. Size, position, rotation and the keyable flag live in a natively
 * allocated mapping block, while crop, alpha, fade, video input and the UV image name are managed
 * fields. LoadImages records the shared UV image pointer, then either marks the layer to use it or
 * loads its own cropped image from the root folder. Dispose releases the cropped image and the
 * native block, and the m_destructed guard makes sure this happens only once.
 */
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
		/// <summary>
		/// A 320-byte native block that this object owns. The placement properties dereference it
		/// directly, so none of them may be used after Dispose sets it to null.
		/// </summary>
		unsafe layer.mapping* m_mappinglayer;

		croppedimage m_uvfile;

		/// <summary>
		/// Kept from every LoadImages call, even one that loads nothing; ReleaseResources does not
		/// free it.
		/// </summary>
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

		/// <summary>
		/// Makes the native layer that holds the placement; ReleaseResources frees it. Until the
		/// group sets them, the layer is uncropped, fully opaque and on no video input.
		/// </summary>
		public unsafe MappingLayer()
		{
			m_mappinglayer = (mapping*)Module1.@new(320ul);
			m_uvimagename = string.Empty;
			m_fade = 1.0;
			m_alpha = 1.0;
			m_input = -1;
			m_cropright = 1f;
			m_cropbottom = 1f;
		}

		[XmlAttribute]
		public unsafe double SizeX
		{
			get { return m_mappinglayer->size_x; }
			set { m_mappinglayer->size_x = value; }
		}

		[XmlAttribute]
		public unsafe double SizeY
		{
			get { return m_mappinglayer->size_y; }
			set { m_mappinglayer->size_y = value; }
		}

		[XmlAttribute]
		public unsafe double PositionX
		{
			get { return m_mappinglayer->position_x; }
			set { m_mappinglayer->position_x = value; }
		}

		[XmlAttribute]
		public unsafe double PositionY
		{
			get { return m_mappinglayer->position_y; }
			set { m_mappinglayer->position_y = value; }
		}

		[XmlAttribute]
		public unsafe double RotationX
		{
			get { return m_mappinglayer->rotation_x; }
			set { m_mappinglayer->rotation_x = value; }
		}

		[XmlAttribute]
		public unsafe double RotationY
		{
			get { return m_mappinglayer->rotation_y; }
			set { m_mappinglayer->rotation_y = value; }
		}

		[XmlAttribute]
		public unsafe double RotationZ
		{
			get { return m_mappinglayer->rotation_z; }
			set { m_mappinglayer->rotation_z = value; }
		}

		[XmlAttribute]
		public unsafe bool Keyable
		{
			get { return m_mappinglayer->keyable; }
			set { m_mappinglayer->keyable = value; }
		}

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

		/// <summary>
		/// LoadImages compares this name, lower-cased, with "mapping layer.dds"; an empty name
		/// stops loading.
		/// </summary>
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
			set
			{
				m_fade = value;
			}
		}

		[XmlAttribute]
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
			set
			{
				m_alpha = value;
			}
		}

		public unsafe void LoadImages(string RootDir, image_access* p_shared_uv)
		{
			m_p_shared_uv = p_shared_uv;
			// The root and the file name must both be non-empty; otherwise the previous image and
			// the shared-UV choice stay as they were.
			if (RootDir != string.Empty && m_uvimagename != string.Empty)
			{
				((IDisposable)m_uvfile)?.Dispose();
				m_uvfile = null;
				// Example: "Mapping Layer.DDS" lower-cases to the special name, so the layer
				// switches to the shared UV image and m_uvfile stays null. Any other name is
				// loaded from RootDir\name.
				if (m_uvimagename.ToLower() == "mapping layer.dds")
				{
					m_use_shared_uv = true;
				}
				else
				{
					m_use_shared_uv = false;
					string fn = m_uvimagename;
					fn = RootDir + "\\" + fn;
					// The new image is stored in the field before load runs, so ReleaseResources
					// can still dispose it if load throws.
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
				// bwt runs on the block before delete returns the same 320 bytes that the
				// constructor's @new allocated; the pointer is then set to null.
				if ((ulong)mappinglayer != 0)
				{
					Module1.bwt(mappinglayer);
					Module1.delete((void*)mappinglayer, 320ul);
				}
				m_mappinglayer = null;
				m_destructed = true;
			}
		}

		/// <summary>
		/// Both paths reach ReleaseResources and end in base.Dispose through finally, so the base
		/// class is released even if freeing the image throws.
		/// </summary>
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
