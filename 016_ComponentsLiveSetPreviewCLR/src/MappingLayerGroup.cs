/*
 * Keeps a group of mapping layers that are moved, scaled, rotated, faded and colour-corrected
 * together, and one key proxy picture for the group. Each property setter stores its value and
 * then pushes it into every child whose exact runtime type matches, so the children follow the
 * group. The colour and UV settings reach only MappingLayerEx children, and the shadow settings
 * reach only ShadowMappingLayer children. SetPreview supplies the control and device that
 * LoadImages later uses, so it comes first. LoadImages loads each child's images for an angle,
 * copies the group's values into each child, and then reads the proxy from a bitmap file or,
 * failing that, from the live input. Dispose releases the children and the native proxy objects
 * once, guarded by m_destructed.
 */
using System;
using System.Drawing.Imaging;
using System.Collections;
using System.Xml.Serialization;
using FrameWork.OpenGL;
using FrameWork.Bitmaps;

namespace Components.LiveSet.Preview.CLR
{
	[Serializable()]
	public partial class MappingLayerGroup : Layer
	{


		/// <summary>
		/// Device handed in by SetPreview. ReadResource passes it on when the proxy falls back to
		/// the live input. can() only nulls this pointer and never frees it.
		/// </summary>
		unsafe private device* m_previewdevice;
		/// <summary>
		/// Shared UV image handed to LoadImages and passed to every child's LoadImages. The group
		/// keeps the pointer, but can() does not release it.
		/// </summary>
		unsafe private image_access* m_p_shared_uv;

		/// <summary>
		/// Folder from the last LoadImages. Child angle folders and relative proxy names are built
		/// under it. It is stored even when LoadImages gets null, and in that case nothing is
		/// loaded.
		/// </summary>
		private string m_imagebase;
		/// <summary>
		/// Full path of the proxy last read. LoadImages and LoadProxy compare the new path with it
		/// to skip a re-read, and ReloadProxy empties it to force one.
		/// </summary>
		private string m_loadedproxy;
		/// <summary>
		/// Keyable value at the last proxy read. Toggling Keyable alone therefore also causes a
		/// re-read with the same path.
		/// </summary>
		private bool m_lastkeyable;

		// default proxy to use on first patch load
		private string m_defaultproxy;

		// name of bitmap to load
		private string m_imagename;
		private string m_uvimagename;

		// specular ones
		private string m_specularname;
		// diffuse maps
		private string m_diffusename;

		/// <summary>
		/// Starts at 16/9, about 1.7778. AspectRatio pushes it to children of all three layer
		/// types.
		/// </summary>
		private float m_aspectratio;

		/// <summary>
		/// Proxy read from a bitmap file by SafeRead. The group owns this native object: it is
		/// disposed and freed before each re-read and again in can().
		/// </summary>
		unsafe private ao* m_colorbmp;
		/// <summary>
		/// Proxy taken from the live input, used only when no bitmap could be read. After a load,
		/// at most one of m_colorbmp and m_colorrsc is set. It is freed the same way as m_colorbmp.
		/// </summary>
		unsafe private FrameWork.OpenGL.resource.resource* m_colorrsc;

		/// <summary>
		/// Colour and UV settings are kept as float, although their properties take and return
		/// double. Only MappingLayerEx children receive them.
		/// </summary>
		private float m_hue;
		private float m_saturation;
		private float m_brightness;
		private float m_contrast;
		private float m_contrast_mid;
		private float m_uoffset;
		private float m_voffset;
		private float m_ugain;
		private float m_vgain;

		/// <summary>
		/// Not saved, because Fade is XmlIgnore. It restarts at 1 from the constructor after a
		/// patch is read.
		/// </summary>
		private double m_fade;

		/// <summary>
		/// Group opacity. Shadow children get it multiplied by m_shadowopacity, and all other
		/// children get it as it is.
		/// </summary>
		private double m_alpha;

		/// <summary>
		/// Angle name recorded by SelectAngle.
		/// </summary>
		private string m_angle;

		/// <summary>
		/// Video input index, -1 by default. It is pushed to the children and is also passed to
		/// SafeRead and ReadResource when the proxy is read.
		/// </summary>
		private int m_input;
		private bool m_allowvideo;

		private double m_sizex;
		private double m_sizey;
		private double m_positionx;
		private double m_positiony;

		private double m_rotx;
		private double m_roty;
		private double m_rotz;

		/// <summary>
		/// Read by ShadowEnabled, which has no setter. The constructor starts it at true.
		/// </summary>
		private bool m_shadowenabled;
		/// <summary>
		/// Default 0.6. With Alpha 1 a shadow child gets 0.6, and with Alpha 0.5 it gets 0.3.
		/// </summary>
		private double m_shadowopacity;
		/// <summary>
		/// Shadow colour channels, starting as opaque black (0, 0, 0, 1). They are sent only to
		/// ShadowMappingLayer children.
		/// </summary>
		private double m_shadowR, m_shadowG, m_shadowB, m_shadowA;

		// keying
		private bool m_keyable;
		/// <summary>
		/// Stored and saved through KeyOptional, but never pushed to the children.
		/// </summary>
		private bool m_key_optional;

		/// <summary>
		/// Preview control from SetPreview. LoadImages calls its LoadProgress once for each child
		/// it loads, but only when the control is set.
		/// </summary>
		private PreviewControl m_pc;

		/// <summary>
		/// The children are saved under a Layers element, and the item element name decides which
		/// of the three types each entry is read back as. Every loop in this class compares the
		/// exact runtime type, so an entry of any other type, subclasses of these three included,
		/// is skipped by the setters and by LoadImages.
		/// </summary>
		[XmlArray("Layers")]
		[XmlArrayItem("MappingLayer", typeof(MappingLayer))]
		[XmlArrayItem("ShadowMappingLayer", typeof(ShadowMappingLayer))]
		[XmlArrayItem("MappingLayerEx", typeof(MappingLayerEx))]
		public System.Collections.ArrayList Layers;

		/// <summary>
		/// Set by can(), so a second Dispose through either branch does nothing.
		/// </summary>
		private bool m_destructed;

		/// <summary>
		/// Stored and saved through LockAspect. The children do not receive it.
		/// </summary>
		private bool m_lock_aspect;


		/// <summary>
		/// XmlSerializer also runs this constructor before it applies saved attributes, so any
		/// attribute missing from a saved patch keeps the default set here.
		/// </summary>
		unsafe public MappingLayerGroup()
		{
			// Created before anything else because every setter loops over Layers.
			Layers = new System.Collections.ArrayList();

			m_previewdevice = null;
			m_p_shared_uv = null;

			m_imagebase = string.Empty;

			m_loadedproxy = string.Empty;
			m_lastkeyable = false;

			// set to defaultproxy upon patch load
			m_defaultproxy = string.Empty;

			m_imagename = string.Empty;
			m_uvimagename = string.Empty;

			m_specularname = string.Empty;
			m_diffusename = string.Empty;

			// 16.0 / 9.0f is worked out in double and then narrowed to float, giving about 1.7778.
			m_aspectratio = (float)(16.0 / 9.0f);

			m_colorbmp = null;
			m_colorrsc = null;

			m_hue = 0.0f;
			m_saturation = 1.0f;
			m_brightness = 0.0f;
			m_contrast = 1.0f;
			m_contrast_mid = 1.0f;
			m_uoffset = 0.0f;
			m_voffset = 0.0f;
			m_ugain = 1.0f;
			m_vgain = 1.0f;

			m_fade = 1;

			m_alpha = 1;

			m_input = -1;
			m_allowvideo = false;

			m_sizex = 1;
			m_sizey = 1;
			m_positionx = 0;
			m_positiony = 0;

			m_rotx = 0;
			m_roty = 0;
			m_rotz = 0;

			m_shadowenabled = true;
			m_shadowopacity = 0.6;
			m_shadowR = 0;
			m_shadowG = 0;
			m_shadowB = 0;
			m_shadowA = 1.0;

			m_keyable = false;
			m_key_optional = true;

			m_pc = null;

			m_destructed = false;

			m_lock_aspect = true;
		}

		/// <summary>
		/// Stores the control and device that LoadImages, LoadProgress and ReadResource use later.
		/// A null control is tolerated, because LoadImages checks it before calling it.
		/// </summary>
		unsafe public void SetPreview(PreviewControl pc, device* previewdevice)
		{
			m_pc = pc;

			m_previewdevice = previewdevice;
		}


		[XmlAttribute()]
		unsafe public bool Keyable
		{
			get
			{
				return m_keyable;
			}

			set
			{
				// Changing Keyable does not re-read the proxy. The next LoadImages or LoadProxy
				// sees it differ from m_lastkeyable and re-reads then.
				m_keyable = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.Keyable = m_keyable;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Keyable = m_keyable;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.Keyable = m_keyable;
						}
					}
				}

				// Keeps this group reachable until the loop above is over, so the runtime cannot
				// treat it as collectable while its children are being updated.
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public bool KeyOptional
		{
			get
			{
				return m_key_optional;
			}

			set
			{
				// Only stored. No child receives this value.
				m_key_optional = value;
			}
		}

		[XmlAttribute()]
		unsafe public bool LockAspect
		{
			get
			{
				return m_lock_aspect;
			}

			set
			{
				m_lock_aspect = value;
			}
		}

		[XmlAttribute()]
		unsafe public float AspectRatio
		{
			get
			{
				return m_aspectratio;
			}

			set
			{
				// Pushed to children of all three types, the same way as the size, position and
				// rotation setters below.
				m_aspectratio = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.AspectRatio = m_aspectratio;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.AspectRatio = m_aspectratio;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.AspectRatio = m_aspectratio;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double SizeX
		{
			get
			{
				return m_sizex;
			}

			set
			{
				m_sizex = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.SizeX = m_sizex;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.SizeX = m_sizex;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.SizeX = m_sizex;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double SizeY
		{
			get
			{
				return m_sizey;
			}

			set
			{
				m_sizey = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.SizeY = m_sizey;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.SizeY = m_sizey;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.SizeY = m_sizey;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double PositionX
		{
			get
			{
				return m_positionx;
			}

			set
			{
				m_positionx = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.PositionX = m_positionx;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.PositionX = m_positionx;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.PositionX = m_positionx;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double PositionY
		{
			get
			{
				return m_positiony;
			}

			set
			{
				m_positiony = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.PositionY = m_positiony;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.PositionY = m_positiony;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.PositionY = m_positiony;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double RotationX
		{
			get
			{
				return m_rotx;
			}

			set
			{
				m_rotx = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.RotationX = m_rotx;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.RotationX = m_rotx;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.RotationX = m_rotx;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double RotationY
		{
			get
			{
				return m_roty;
			}

			set
			{
				m_roty = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.RotationY = m_roty;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.RotationY = m_roty;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.RotationY = m_roty;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double RotationZ
		{
			get
			{
				return m_rotz;
			}

			set
			{
				m_rotz = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.RotationZ = m_rotz;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.RotationZ = m_rotz;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.RotationZ = m_rotz;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlIgnore()]
		unsafe public string DefaultProxy
		{
			get
			{
				return m_defaultproxy;
			}

			set
			{
				m_defaultproxy = value;
			}
		}

		[XmlAttribute()]
		unsafe public string ProxyName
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

		[XmlIgnore()]
		unsafe public string ImageBase
		{
			get
			{
				return m_imagebase;
			}

			set
			{
				m_imagebase = value;
			}
		}

		[XmlAttribute()]
		unsafe public int VideoInput
		{
			get
			{
				return m_input;
			}

			set
			{
				m_input = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.VideoInput = m_input;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.VideoInput = m_input;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.VideoInput = m_input;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public bool AllowVideo
		{
			get
			{
				return m_allowvideo;
			}

			set
			{
				m_allowvideo = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.AllowVideo = m_allowvideo;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.AllowVideo = m_allowvideo;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.AllowVideo = m_allowvideo;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double Contrast
		{
			get
			{
				return m_contrast;
			}

			set
			{
				// Narrowed to float, so setting 0.1 reads back through the double getter as about
				// 0.10000000149.
				m_contrast = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					// Only MappingLayerEx children have the colour settings. MappingLayer and
					// ShadowMappingLayer children keep their own values.
					if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Contrast = m_contrast;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double ContrastMid
		{
			get
			{
				return m_contrast_mid;
			}

			set
			{
				m_contrast_mid = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.ContrastMid = m_contrast_mid;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double Brightness
		{
			get
			{
				return m_brightness;
			}

			set
			{
				m_brightness = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Brightness = m_brightness;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double Saturation
		{
			get
			{
				return m_saturation;
			}

			set
			{
				m_saturation = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Saturation = m_saturation;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double Hue
		{
			get
			{
				return m_hue;
			}

			set
			{
				m_hue = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Hue = m_hue;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double UOffset
		{
			get
			{
				return m_uoffset;
			}

			set
			{
				m_uoffset = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.UOffset = m_uoffset;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double VOffset
		{
			get
			{
				return m_voffset;
			}

			set
			{
				m_voffset = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.VOffset = m_voffset;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double UGain
		{
			get
			{
				return m_ugain;
			}

			set
			{
				m_ugain = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.UGain = m_ugain;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double VGain
		{
			get
			{
				return m_vgain;
			}

			set
			{
				m_vgain = (float)value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayerEx) == t)
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.VGain = m_vgain;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}


		[XmlAttribute()]
		unsafe public double Alpha
		{
			get
			{
				return m_alpha;
			}

			set
			{
				m_alpha = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.Alpha = m_alpha;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Alpha = m_alpha;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							// Shadow children get the product. For example, Alpha 0.5 with the
							// default opacity 0.6 gives 0.3.
							ml.Alpha = m_shadowopacity * m_alpha;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public bool ShadowEnabled
		{
			// Has no setter, so code can only read this value.
			get
			{
				return m_shadowenabled;
			}
		}

		[XmlAttribute()]
		unsafe public double ShadowOpacity
		{
			get
			{
				return m_shadowopacity;
			}

			set
			{
				m_shadowopacity = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						// Uses the same product as the Alpha setter, so the final shadow opacity
						// is the same whichever of Alpha and ShadowOpacity is set last.
						ml.Alpha = m_alpha * m_shadowopacity;
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double ShadowColorR
		{
			get
			{
				return m_shadowR;
			}

			set
			{
				// Sent only to ShadowMappingLayer children. The G, B and A channels below work the
				// same way.
				m_shadowR = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						ml.ShadowColorR = m_shadowR;
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double ShadowColorG
		{
			get
			{
				return m_shadowG;
			}

			set
			{
				m_shadowG = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						ml.ShadowColorG = m_shadowG;
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double ShadowColorB
		{
			get
			{
				return m_shadowB;
			}

			set
			{
				m_shadowB = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						ml.ShadowColorB = m_shadowB;
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlAttribute()]
		unsafe public double ShadowColorA
		{
			get
			{
				return m_shadowA;
			}

			set
			{
				m_shadowA = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						ml.ShadowColorA = m_shadowA;
					}
				}

				GC.KeepAlive(this);
			}
		}

		[XmlIgnore()]
		unsafe public double Fade
		{
			get
			{
				return m_fade;
			}

			set
			{
				// Pushed to children of all three types, like Alpha, but never multiplied by the
				// shadow opacity.
				m_fade = value;

				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						if (ml != null)
						{
							ml.Fade = m_fade;
						}
					}
					else
						if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						if (ml != null)
						{
							ml.Fade = m_fade;
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						if (ml != null)
						{
							ml.Fade = m_fade;
						}
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// For each child, this loads its images from the folder imagebase\AngleName, copies the
		/// group's settings into it and reports progress. After all children are done it reads the
		/// key proxy. For example, imagebase Set and AngleName Front give Set\Front for every
		/// child. When imagebase is null, nothing is loaded, the proxy included, but m_imagebase
		/// and m_p_shared_uv are still updated.
		/// </summary>
		unsafe public void LoadImages(string imagebase, string rootdir, string AngleName, image_access* p_shared_uv)
		{
			m_p_shared_uv = p_shared_uv;

			// find the image in the base texture based on the logged angle

			m_imagebase = imagebase;

			if (imagebase != null)
			{
				for (int i = 0; i < Layers.Count; ++i)
				{
					Type t = Layers[i].GetType();
					if (typeof(MappingLayer) == t)
					{
						MappingLayer ml = (MappingLayer)Layers[i];
						string dir = m_imagebase + "\\" + AngleName;

						// The child loads its images first. The group's values set just after this
						// replace whatever the child held for those properties.
						ml.LoadImages(dir, p_shared_uv);

						((MappingLayer)Layers[i]).Alpha = m_alpha;

						((MappingLayer)Layers[i]).Enabled = Enabled;

						((MappingLayer)Layers[i]).RotationX = m_rotx;
						((MappingLayer)Layers[i]).RotationY = m_roty;
						((MappingLayer)Layers[i]).RotationZ = m_rotz;

						((MappingLayer)Layers[i]).SizeX = m_sizex;
						((MappingLayer)Layers[i]).SizeY = m_sizey;

						((MappingLayer)Layers[i]).VideoInput = m_input;

						// The control is read into a local and null-checked, so progress is
						// reported only when SetPreview gave a control.
						PreviewControl pc = m_pc;
						if (pc != null)
						{
							pc.LoadProgress();
						}

					}
					else
							if (typeof(MappingLayerEx) == Layers[i].GetType())
					{
						// Besides the shared geometry, fade input and opacity values,
						// MappingLayerEx children also take the nine colour and UV values.
						MappingLayerEx ml = (MappingLayerEx)Layers[i];
						string dir = m_imagebase + "\\" + AngleName;

						ml.LoadImages(dir, p_shared_uv);

						((MappingLayerEx)Layers[i]).Alpha = m_alpha;

						((MappingLayerEx)Layers[i]).Enabled = Enabled;

						((MappingLayerEx)Layers[i]).RotationX = m_rotx;
						((MappingLayerEx)Layers[i]).RotationY = m_roty;
						((MappingLayerEx)Layers[i]).RotationZ = m_rotz;

						((MappingLayerEx)Layers[i]).SizeX = m_sizex;
						((MappingLayerEx)Layers[i]).SizeY = m_sizey;

						((MappingLayerEx)Layers[i]).VideoInput = m_input;

						// stick these in here too - to make copy and paste complete
						((MappingLayerEx)Layers[i]).Brightness = m_brightness;
						((MappingLayerEx)Layers[i]).Contrast = m_contrast;
						((MappingLayerEx)Layers[i]).ContrastMid = m_contrast_mid;
						((MappingLayerEx)Layers[i]).Hue = m_hue;
						((MappingLayerEx)Layers[i]).Saturation = m_saturation;

						((MappingLayerEx)Layers[i]).UGain = m_ugain;
						((MappingLayerEx)Layers[i]).UOffset = m_uoffset;
						((MappingLayerEx)Layers[i]).VGain = m_vgain;
						((MappingLayerEx)Layers[i]).VOffset = m_voffset;

						PreviewControl pc = m_pc;
						if (pc != null)
						{
							pc.LoadProgress();
						}
					}
					else
						if (typeof(ShadowMappingLayer) == Layers[i].GetType())
					{
						// Alpha is set twice for this child. The last assignment, Alpha times
						// shadow opacity, is the one that stays, and the shadow colour is copied
						// as well.
						ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
						string dir = m_imagebase + "\\" + AngleName;

						ml.LoadImages(dir, p_shared_uv);

						((ShadowMappingLayer)Layers[i]).Alpha = m_alpha;

						((ShadowMappingLayer)Layers[i]).Enabled = Enabled;

						((ShadowMappingLayer)Layers[i]).RotationX = m_rotx;
						((ShadowMappingLayer)Layers[i]).RotationY = m_roty;
						((ShadowMappingLayer)Layers[i]).RotationZ = m_rotz;

						((ShadowMappingLayer)Layers[i]).SizeX = m_sizex;
						((ShadowMappingLayer)Layers[i]).SizeY = m_sizey;

						((ShadowMappingLayer)Layers[i]).VideoInput = m_input;

						((ShadowMappingLayer)Layers[i]).ShadowColorA = m_shadowA;
						((ShadowMappingLayer)Layers[i]).ShadowColorR = m_shadowR;
						((ShadowMappingLayer)Layers[i]).ShadowColorG = m_shadowG;
						((ShadowMappingLayer)Layers[i]).ShadowColorB = m_shadowB;

						((ShadowMappingLayer)Layers[i]).Alpha = m_alpha * m_shadowopacity;

						PreviewControl pc = m_pc;
						if (pc != null)
						{
							pc.LoadProgress();
						}

					}
				}

				// then the key proxy image if required

				if (m_imagename != string.Empty)
				{
					// A rooted name is used as it is. Any other name resolves to
					// imagebase\Proxy\name, so imagebase Set and ProxyName key.png give
					// Set\Proxy\key.png.
					string buffer = string.Empty;

					if (System.IO.Path.IsPathRooted(m_imagename))
					{
						buffer = m_imagename;
					}
					else
					{
						string last = m_imagename;

						buffer = m_imagebase + "\\" + "Proxy" + "\\" + last;
					}

					// The proxy is re-read only when the path or Keyable has changed since the
					// last read. VideoInput is not compared, so a changed input needs ReloadProxy.
					if (m_loadedproxy != buffer || m_lastkeyable != m_keyable)
					{
						// Both values are recorded before the read. If the read fails, it is not
						// tried again until the path or Keyable changes or ReloadProxy runs.
						m_loadedproxy = buffer;
						m_lastkeyable = m_keyable;

						// The old native objects are disposed and freed before new ones are read.
						// Their pointers are then nulled, so can() never frees them a second time.
						if (m_colorbmp != null)
						{
							m_colorbmp->Dispose();
							delete(m_colorbmp, 24);
						}

						m_colorbmp = null;

						if (m_colorrsc != null)
						{
							m_colorrsc->Dispose();
							delete(m_colorrsc, 24);
						}

						m_colorrsc = null;

						// The file read always passes keyable false and a size bound of 3840 x
						// 2160. Only a null result falls back to the live input, which is read
						// with m_keyable.
						m_colorbmp = SafeRead(m_loadedproxy, m_input, 3840, 2160, false);

						if (m_colorbmp == null)
						{
							m_colorrsc = ReadResource(m_input, m_keyable);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the key proxy image named by ProxyName, when there is one, as LoadImages does, for
		/// ReloadProxy.
		/// </summary>
		unsafe void LoadProxy()
		{
			if (m_imagename != string.Empty)
			{
				string buffer = string.Empty;

				if (System.IO.Path.IsPathRooted(m_imagename))
				{
					buffer = m_imagename;
				}
				else
				{
					string last = m_imagename;

					// Uses the m_imagebase stored by the last LoadImages. Before any LoadImages it
					// is empty, so the path starts with the separator.
					buffer = m_imagebase + "\\" + "Proxy" + "\\" + last;
				}

				// Same change test as in LoadImages, so a call with an unchanged path and Keyable
				// does nothing.
				if (m_loadedproxy != buffer || m_lastkeyable != m_keyable)
				{
					m_loadedproxy = buffer;
					m_lastkeyable = m_keyable;

					if (m_colorbmp != null)
					{
						m_colorbmp->Dispose();
						delete(m_colorbmp, 24);
					}

					m_colorbmp = null;

					if (m_colorrsc != null)
					{
						m_colorrsc->Dispose();
						delete(m_colorrsc, 24);
					}

					m_colorrsc = null;

					m_colorbmp = SafeRead(m_loadedproxy, m_input, 3840, 2160, false);

					if (m_colorbmp == null)
					{
						m_colorrsc = ReadResource(m_input, m_keyable);
					}
				}
			}
		}

		/// <summary>
		/// Reads the key proxy again, after ProxyName, VideoInput or Keyable has changed.
		/// </summary>
		public void ReloadProxy()
		{
			// Emptying the stored path makes any computed path differ from it, so LoadProxy always
			// re-reads when ProxyName is set. With no ProxyName, nothing is read and the old proxy
			// stays.
			m_loadedproxy = string.Empty;
			LoadProxy();
		}

		/// <summary>
		/// Makes AngleName the angle that the group is shown in. Its layers' images are those that
		/// LoadImages read for that angle.
		/// </summary>
		public void SelectAngle(string AngleName)
		{
			// Only records the name. No images are loaded or released here.
			m_angle = AngleName;
		}

		/// <summary>
		/// How strongly the group is highlighted in the preview, set through the parent group while
		/// it is picked in the layer list. It is not saved.
		/// </summary>
		[XmlIgnore()]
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

		private double m_highlight;

		/// <summary>
		/// Reads a proxy bitmap no larger than maxwidth x maxheight. A file that is missing or that
		/// the engine cannot read gives null rather than an error.
		/// </summary>
		unsafe ao* SafeRead(string filename, int input, int maxwidth, int maxheight, bool keyable)
		{
			if (!System.IO.File.Exists(filename))
			{
				return null;
			}

			try
			{
				// Any exception from the read, not only a missing file, gives null. The caller
				// then falls back to the live input.
				return Module1.ReadBitmap(filename, input, maxwidth, maxheight, keyable);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The picture of a live video input, through the preview device.
		/// </summary>
		unsafe FrameWork.OpenGL.resource.resource* ReadResource(int input, bool keyable)
		{
			// Uses the device stored by SetPreview, which is null until SetPreview has been
			// called.
			return Module1.ReadInputResource(m_previewdevice, input, keyable);
		}

		unsafe static void delete(void* p, ulong size)
		{
			// Frees native memory through Module1 with the size the caller passes. Every caller in
			// this class disposes the object before freeing it.
			Module1.delete(p, size);
		}

		/// <summary>
		/// Both branches end in can(), the managed one by way of cam(). base.Dispose sits in
		/// finally, so the base class is disposed even if releasing the children throws.
		/// </summary>
		unsafe protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// clean up managed
				try
				{
					cam();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				// clean up unmanaged
				try
				{
					can();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}
		void cam()
		{
			// clean up managed
			can();
		}

		unsafe void can()
		{
			// Guard that makes every call after the first one do nothing.
			if (!m_destructed)
			{
				// The device and the control are only dropped, never freed, because the group does
				// not release them anywhere.
				m_previewdevice = null;
				m_pc = null;

				{
					if (Layers != null)
					{
						// Each child of the three types is disposed and its slot then nulled. An
						// entry of any other type is only nulled.
						for (int i = 0; i < Layers.Count; ++i)
						{
							Type t = Layers[i].GetType();
							if (typeof(MappingLayer) == t)
							{
								MappingLayer ml = (MappingLayer)Layers[i];
								if (ml != null)
								{
									ml.Dispose();
								}
								ml = null;
							}
							else
								if (typeof(MappingLayerEx) == Layers[i].GetType())
							{
								MappingLayerEx ml = (MappingLayerEx)Layers[i];
								if (ml != null)
								{
									ml.Dispose();
								}
								ml = null;
							}
							else
								if (typeof(ShadowMappingLayer) == Layers[i].GetType())
							{
								ShadowMappingLayer ml = (ShadowMappingLayer)Layers[i];
								if (ml != null)
								{
									ml.Dispose();
								}
								ml = null;
							}

							Layers[i] = null;
						}

						Layers.Clear();

						IDisposable id = Layers as System.IDisposable;
						if (id != null)
						{
							id.Dispose();
						}

						id = null;
					}

					// The native proxy objects are freed last and their pointers nulled, the same
					// way as before a proxy re-read.
					if (m_colorbmp != null)
					{
						m_colorbmp->Dispose();
						delete(m_colorbmp, 24);
					}

					m_colorbmp = null;

					if (m_colorrsc != null)
					{
						m_colorrsc->Dispose();
						delete(m_colorrsc, 24);
					}

					m_colorrsc = null;
				}

				// Set only after everything is released. If a child's Dispose throws, this line is
				// not reached, and a later Dispose goes through the release steps again.
				m_destructed = true;

			}
		}






	}
}
