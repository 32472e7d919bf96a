/*
 * Wraps one native image layer block for a shadow image, together with its file name, fade and
 * alpha. Colour values are not stored here. Each getter and setter passes the native block, viewed
 * as an input_settings_procamp_type, to a Module1 function, and values are narrowed to float on
 * the way in. LoadImages replaces the held cropped image with one read from the root folder.
 * Dispose frees that image and the native block, and the m_destructed guard makes sure this
 * happens only once.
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
	public class ShadowLayer : Layer
	{
		/// <summary>
		/// A 264-byte native block that this object owns, freed in ReleaseResources. Every colour
		/// property dereferences it, so none of them may be used after Dispose.
		/// </summary>
		unsafe layer.image* m_imagelayer;

		croppedimage m_imagefile;

		string m_imagename;

		double m_fade;

		double m_alpha;

		/// <summary>
		/// Makes the native layer that holds the colour values; ReleaseResources frees it.
		/// </summary>
		public unsafe ShadowLayer()
		{
			m_imagelayer = (image*)Module1.@new(264ul);
			m_imagename = string.Empty;
			m_fade = 1.0;
			m_alpha = 1.0;
		}

		[XmlAttribute]
		public string FileName
		{
			get
			{
				return m_imagename;
			}
			set
			{
				m_imagename = value;
			}
		}

		/// <summary>
		/// Set by ImageLayerGroup.Fade; not serialized.
		/// </summary>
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
		public double Alpha
		{
			get
			{
				return m_alpha;
			}
		}

		/// <summary>
		/// ImageLayerGroup does not forward its colour values to shadow layers, so these change
		/// only when set on this layer directly.
		/// </summary>
		[XmlAttribute]
		public unsafe double Contrast
		{
			get
			{
				// Keeping this object alive after the native call stops it, and its block, from
				// being finalized while Module1 still uses the pointer.
				double result = Module1.bsw((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The double is narrowed to float, so the getter can return a slightly different
				// value from the one set.
				Module1.bsx((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double ContrastMid
		{
			get
			{
				double result = Module1.bsy((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.bsz((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double Brightness
		{
			get
			{
				double result = Module1.bta((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.btb((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double Saturation
		{
			get
			{
				double result = Module1.btc((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.btd((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double Hue
		{
			get
			{
				double result = Module1.bte((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.btf((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double UOffset
		{
			get
			{
				double result = Module1.btg((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.bth((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double VOffset
		{
			get
			{
				double result = Module1.bti((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.btj((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double UGain
		{
			get
			{
				double result = Module1.btk((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.btl((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public unsafe double VGain
		{
			get
			{
				double result = Module1.btm((input_settings_procamp_type*)m_imagelayer);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Module1.btn((input_settings_procamp_type*)m_imagelayer, (float)value);
				GC.KeepAlive(this);
			}
		}

		public void LoadImages(string RootDir)
		{
			// With an empty root or file name nothing changes, and the old image stays loaded.
			if (RootDir != string.Empty && m_imagename != string.Empty)
			{
				((IDisposable)m_imagefile)?.Dispose();
				m_imagefile = null;
				string fn = m_imagename;
				// Example: a root of "sets\front" from ImageLayerGroup and a FileName of
				// "shadow.dds" give "sets\front\shadow.dds".
				fn = RootDir + "\\" + fn;
				// The new image is stored in the field before load runs, so ReleaseResources can
				// still dispose it if load throws.
				croppedimage croppedimage = (m_imagefile = new croppedimage());
				croppedimage.load(fn);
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
				((IDisposable)m_imagefile)?.Dispose();
				m_imagefile = null;
				image* imagelayer = m_imagelayer;
				// bvq runs on the block before delete returns the same 264 bytes that the
				// constructor allocated; the pointer is then set to null.
				if ((ulong)imagelayer != 0)
				{
					Module1.bvq(imagelayer);
					Module1.delete((void*)imagelayer, 264ul);
				}
				m_imagelayer = null;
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
