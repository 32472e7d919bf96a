/*
 * Groups a serializable list of image, extended image and shadow layers under one set of colour
 * and fade values, and forwards each change to its members. Each colour setter stores the value as
 * a float, then writes it to every ImageLayer whose ColorCorrect is set and to every ImageLayerEx;
 * ShadowLayer members receive only Fade. LoadImages makes the members read their images from the
 * base folder and angle. It also copies Enabled and all colour values across, so values set before
 * the layers were filled still reach them. SetPreview supplies the control whose LoadProgress is
 * called once per loaded layer, and Dispose releases every member before the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;
using FrameWork.Data.Switcher;

namespace Components.LiveSet.Preview.CLR
{
	[Serializable]
	public class ImageLayerGroup : Layer
	{
		/// <summary>
		/// Serialized as a Layers element whose children are named by their concrete type. Every
		/// loop in this class compares GetType() for equality, so an entry of any other type is
		/// skipped, and so is a subclass of ImageLayer.
		/// </summary>
		[XmlArray("Layers")]
		[XmlArrayItem("ImageLayer", typeof(ImageLayer))]
		[XmlArrayItem("ImageLayerEx", typeof(ImageLayerEx))]
		[XmlArrayItem("ShadowLayer", typeof(ShadowLayer))]
		public ArrayList Layers;

		/// <summary>
		/// Set by ImageBase or by LoadImages; LoadImages appends the angle name to it to form each
		/// member's root folder.
		/// </summary>
		string m_imagebase;

		/// <summary>
		/// Stored by SetPreview; ReleaseResources only sets it to null and does not free it.
		/// </summary>
		unsafe device* m_previewdevice;

		string m_angle;

		/// <summary>
		/// Colour values are held as floats although the properties expose double, so setting 0.1
		/// reads back as about 0.100000001490116.
		/// </summary>
		float m_hue;

		float m_saturation;

		float m_brightness;

		float m_contrast;

		float m_contrast_mid;

		float m_uoffset;

		float m_voffset;

		float m_ugain;

		float m_vgain;

		double m_fade;

		bool m_shadowenabled;

		/// <summary>
		/// Optional; LoadImages calls LoadProgress on it only when it is non-null.
		/// </summary>
		PreviewControl m_pc;

		[XmlAttribute]
		public double Contrast
		{
			get
			{
				return m_contrast;
			}
			set
			{
				// The field is written first so that LoadImages can apply it again to layers
				// filled in later; with an empty Layers list, only the field changes.
				m_contrast = (float)value;
				int layerIndex = 0;
				// The if and do-while pair loops once per entry. Entries must be non-null, because
				// GetType on a null entry would throw.
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							// Only colour-corrected ImageLayers take the group value; an
							// ImageLayerEx is updated regardless.
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).Contrast = m_contrast;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).Contrast = m_contrast;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				// Keeps the group reachable until the loop ends, so the finalizer path into
				// ReleaseResources cannot run while members are still being written.
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double ContrastMid
		{
			get
			{
				return m_contrast_mid;
			}
			set
			{
				m_contrast_mid = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).ContrastMid = m_contrast_mid;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).ContrastMid = m_contrast_mid;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double Brightness
		{
			get
			{
				return m_brightness;
			}
			set
			{
				m_brightness = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).Brightness = m_brightness;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).Brightness = m_brightness;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double Saturation
		{
			get
			{
				return m_saturation;
			}
			set
			{
				m_saturation = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).Saturation = m_saturation;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).Saturation = m_saturation;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double Hue
		{
			get
			{
				return m_hue;
			}
			set
			{
				// Example: if Layers holds an ImageLayer with ColorCorrect false, an ImageLayerEx
				// and a ShadowLayer, setting Hue to 0.25 changes m_hue and the ImageLayerEx only.
				m_hue = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).Hue = m_hue;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).Hue = m_hue;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double UOffset
		{
			get
			{
				return m_uoffset;
			}
			set
			{
				// Each U or V property writes only its own member property, so setting UOffset
				// leaves the members' VOffset unchanged.
				m_uoffset = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).UOffset = m_uoffset;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).UOffset = m_uoffset;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double VOffset
		{
			get
			{
				return m_voffset;
			}
			set
			{
				m_voffset = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).VOffset = m_voffset;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).VOffset = m_voffset;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double UGain
		{
			get
			{
				return m_ugain;
			}
			set
			{
				m_ugain = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).UGain = m_ugain;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).UGain = m_ugain;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public double VGain
		{
			get
			{
				return m_vgain;
			}
			set
			{
				m_vgain = (float)value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).VGain = m_vgain;
							}
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).VGain = m_vgain;
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlAttribute]
		public bool ShadowEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_shadowenabled;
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
				// Unlike the colour values, Fade reaches every member type, including ShadowLayer,
				// and ignores ColorCorrect. LoadImages does not copy it, so members keep their own
				// Fade until this setter runs. It is XmlIgnore, so a deserialized group starts at
				// the constructor's 1.0.
				m_fade = value;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							((ImageLayer)Layers[layerIndex]).Fade = m_fade;
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).Fade = m_fade;
							}
							else
							{
								if (typeof(ShadowLayer) == Layers[layerIndex].GetType())
								{
									((ShadowLayer)Layers[layerIndex]).Fade = m_fade;
								}
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
			}
		}

		[XmlIgnore]
		public string ImageBase
		{
			get
			{
				return m_imagebase;
			}
			// Setting this does not reload anything; members keep their images until LoadImages is
			// called again.
			set
			{
				m_imagebase = value;
			}
		}

		/// <summary>
		/// Hue, brightness and the U/V offsets start at 0, and saturation, both contrasts and the
		/// U/V gains start at 1. LoadImages pushes these values to the members unless the setters
		/// change them first.
		/// </summary>
		public unsafe ImageLayerGroup()
		{
			Layers = new ArrayList();
			m_imagebase = string.Empty;
			m_previewdevice = null;
			m_angle = string.Empty;
			m_hue = 0f;
			m_saturation = 1f;
			m_brightness = 0f;
			m_contrast = 1f;
			m_contrast_mid = 1f;
			m_uoffset = 0f;
			m_voffset = 0f;
			m_ugain = 1f;
			m_vgain = 1f;
			m_fade = 1.0;
			m_shadowenabled = true;
			m_pc = null;
		}

		/// <summary>
		/// Only stores the two references. Call it before LoadImages if progress callbacks are
		/// wanted, because LoadImages reads m_pc at each member.
		/// </summary>
		public unsafe void SetPreview(PreviewControl pc, device* previewdevice)
		{
			m_pc = pc;
			m_previewdevice = previewdevice;
		}

		public void LoadImages(string imagebase, string anglename)
		{
			// If either argument is empty, nothing is stored or loaded, and the earlier base,
			// angle and images stay as they were.
			if (anglename != string.Empty && imagebase != string.Empty)
			{
				m_imagebase = imagebase;
				m_angle = anglename;
				int layerIndex = 0;
				if (layerIndex < Layers.Count)
				{
					do
					{
						// Example: an imagebase of "sets" and an anglename of "front" give each
						// member the root "sets\front", and the member opens its own FileName
						// under it.
						Type type = Layers[layerIndex].GetType();
						if (typeof(ImageLayer) == type)
						{
							((ImageLayer)Layers[layerIndex]).LoadImages(m_imagebase + "\\" + anglename);
							((ImageLayer)Layers[layerIndex]).Enabled = Enabled;
							// Enabled comes from the base Layer. As in the setters, colour values
							// go only to colour-corrected ImageLayers, while the ImageLayerEx
							// branch below always gets them.
							if (((ImageLayer)Layers[layerIndex]).ColorCorrect)
							{
								((ImageLayer)Layers[layerIndex]).Brightness = m_brightness;
								((ImageLayer)Layers[layerIndex]).Contrast = m_contrast;
								((ImageLayer)Layers[layerIndex]).ContrastMid = m_contrast_mid;
								((ImageLayer)Layers[layerIndex]).Hue = m_hue;
								((ImageLayer)Layers[layerIndex]).Saturation = m_saturation;
								((ImageLayer)Layers[layerIndex]).UGain = m_ugain;
								((ImageLayer)Layers[layerIndex]).UOffset = m_uoffset;
								((ImageLayer)Layers[layerIndex]).VGain = m_vgain;
								((ImageLayer)Layers[layerIndex]).VOffset = m_voffset;
							}
							// Progress is reported after each member of a known type loads, so two
							// image layers and one shadow layer give three calls.
							m_pc?.LoadProgress();
						}
						else
						{
							if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
							{
								((ImageLayerEx)Layers[layerIndex]).LoadImages(m_imagebase + "\\" + anglename);
								((ImageLayerEx)Layers[layerIndex]).Enabled = Enabled;
								((ImageLayerEx)Layers[layerIndex]).Brightness = m_brightness;
								((ImageLayerEx)Layers[layerIndex]).Contrast = m_contrast;
								((ImageLayerEx)Layers[layerIndex]).ContrastMid = m_contrast_mid;
								((ImageLayerEx)Layers[layerIndex]).Hue = m_hue;
								((ImageLayerEx)Layers[layerIndex]).Saturation = m_saturation;
								((ImageLayerEx)Layers[layerIndex]).UGain = m_ugain;
								((ImageLayerEx)Layers[layerIndex]).UOffset = m_uoffset;
								((ImageLayerEx)Layers[layerIndex]).VGain = m_vgain;
								((ImageLayerEx)Layers[layerIndex]).VOffset = m_voffset;
								m_pc?.LoadProgress();
							}
							else
							{
								// A ShadowLayer only loads here; its Enabled and colour values are
								// not set.
								if (typeof(ShadowLayer) == Layers[layerIndex].GetType())
								{
									((ShadowLayer)Layers[layerIndex]).LoadImages(m_imagebase + "\\" + anglename);
									m_pc?.LoadProgress();
								}
							}
						}
						layerIndex++;
					}
					while (layerIndex < Layers.Count);
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		double m_highlight;

		/// <summary>
		/// How strongly the group is highlighted in the preview, set through the parent group while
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
		/// Makes anglename the angle that the group is shown in. Its layers' images are those that
		/// LoadImages read for that angle.
		/// </summary>
		public void SelectAngle(string anglename)
		{
			m_angle = anglename;
		}

		/// <summary>
		/// Set once ReleaseResources has run, so a second Dispose, or a finalizer after Dispose,
		/// does nothing.
		/// </summary>
		private bool m_destructed;

		private void DisposeManaged()
		{
			ReleaseResources();
		}

		private unsafe void ReleaseResources()
		{
			if (!m_destructed)
			{
				// The device and the control are dropped without being freed here.
				m_previewdevice = null;
				m_pc = null;
				ArrayList layers = Layers;
				if (layers != null)
				{
					int layerIndex = 0;
					if (layerIndex < layers.Count)
					{
						do
						{
							// Reads Layers rather than the local copy; both refer to the same
							// list.
							Type type = Layers[layerIndex].GetType();
							if (typeof(ImageLayer) == type)
							{
								ImageLayer imageLayer = (ImageLayer)Layers[layerIndex];
								((IDisposable)imageLayer)?.Dispose();
							}
							else
							{
								if (typeof(ImageLayerEx) == Layers[layerIndex].GetType())
								{
									ImageLayerEx imageLayerEx = (ImageLayerEx)Layers[layerIndex];
									((IDisposable)imageLayerEx)?.Dispose();
								}
								else
								{
									if (typeof(ShadowLayer) == Layers[layerIndex].GetType())
									{
										ShadowLayer shadowLayer = (ShadowLayer)Layers[layerIndex];
										((IDisposable)shadowLayer)?.Dispose();
									}
								}
							}
							// Each slot is set to null after its member is disposed and the list
							// is then cleared, so any later loop over Layers sees zero entries.
							Layers[layerIndex] = null;
							layerIndex++;
						}
						while (layerIndex < Layers.Count);
					}
					Layers.Clear();
					(Layers as IDisposable)?.Dispose();
				}
				m_destructed = true;
			}
		}

		/// <summary>
		/// Both paths reach ReleaseResources and end in base.Dispose through finally, so the base
		/// class is released even if a member's Dispose throws.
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
