using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Components.LiveSet.Preview.CLR
{
	/// <summary>
	/// The preview window and the project that the host loads into it: loading and freeing a
	/// project, selecting angles, toggling groups, thumbnails, stills, export and the camera zoom.
	/// The OpenGL window, the rendering and the live-set compiler belong to the native engine.
	/// </summary>
	public partial class PreviewControl
	{
		public PreviewControl()
		{
			m_filename = string.Empty;
			// One thumbnail is there from the start, for the host's first angle.
			AngleThumbs.Add(NewThumb());
		}

		private static WriteableBitmap NewThumb()
		{
			return new WriteableBitmap(640, 360, 96.0, 96.0, PixelFormats.Bgra32, null);
		}

		/// <summary>
		/// Creates the native preview window as a child of the host's window, with its render
		/// device. The window is sized to the control.
		/// </summary>
		protected unsafe override HandleRef BuildWindowCore(HandleRef hwndParent)
		{
			m_parentwnd = (HWND__*)hwndParent.Handle;
			m_width = Math.Max(1, (int)ActualWidth);
			m_height = Math.Max(1, (int)ActualHeight);

			m_window = Module1.CreatePreviewWindow(m_parentwnd, m_width, m_height);
			m_hwnd = m_window->hwnd;
			m_device = Module1.CreatePreviewDevice(m_window);
			m_error = m_hwnd == null || m_device == null;

			m_threadid = Module1.GetCurrentThreadId();
			m_previewcreated = true;
			BuildSafeArea(m_width, m_height);

			return new HandleRef(this, (IntPtr)m_hwnd);
		}

		/// <summary>
		/// Frees the project, the compilers, the flare renderers and the native window and device.
		/// It runs once.
		/// </summary>
		private unsafe void RemovePreview()
		{
			if (m_destructed)
				return;

			FreeProject();
			FreeCompilers();

			foreach (FlareRender fr in m_flare_renders.Values)
			{
				fr.dump_resources_now();
				fr.Dispose();
			}
			m_flare_renders.Clear();

			if (m_safearea != null)
			{
				Module1.delete(m_safearea, 0);
				m_safearea = null;
			}
			if (m_device != null)
			{
				Module1.DestroyPreviewDevice(m_device);
				m_device = null;
			}
			if (m_window != null)
			{
				Module1.DestroyPreviewWindow(m_window);
				m_window = null;
			}
			m_hwnd = null;
			m_previewcreated = false;
			m_destructed = true;
		}

		/// <summary>
		/// Reads a project file. Its images are looked for under its ImageBase, or, when that is
		/// empty, in the folder beside the file named after it ("C:\Sets\a.vse" gives "C:\Sets\a"),
		/// one sub-folder per angle DisplayName. The angle flagged DefaultAngle (the last one, if
		/// several are) is selected, else angle 0. A file that cannot be read leaves no project and
		/// reports a failed load.
		/// </summary>
		public bool LoadProject(string filename)
		{
			FreeProject();

			VSEProject proj;
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(VSEProject));
				using (StreamReader reader = new StreamReader(filename))
				{
					proj = (VSEProject)serializer.Deserialize(reader);
				}
			}
			catch (Exception ex)
			{
				ProgressArgs failed = new ProgressArgs(ex.Message);
				failed.Complete = true;
				failed.Failed = true;
				OnLoadProgressCallback(this, failed);
				return false;
			}

			m_project = proj;
			m_filename = filename;
			m_rootdir = System.IO.Path.GetDirectoryName(filename) + "\\" + System.IO.Path.GetFileNameWithoutExtension(filename);
			m_imagebase = proj.ImageBase != string.Empty ? proj.ImageBase : m_rootdir;

			List<string> anglenames = new List<string>();
			int defaultangle = 0;
			for (int i = 0; i < proj.Angles.Count; i++)
			{
				VSEAngle angle = (VSEAngle)proj.Angles[i];
				anglenames.Add(angle.DisplayName);
				if (angle.DefaultAngle)
					defaultangle = i;
			}
			proj.ProjectLayers.ParseAngles(anglenames);

			MasterList = new Dictionary<string, List<Layer>>();
			m_totalimages = 0;
			m_imagesloaded = 0;
			BuildMasterList(proj.ProjectLayers);
			ApplyMasterList(proj.ProjectLayers);

			SelectAngle(defaultangle);

			ProgressArgs done = new ProgressArgs();
			done.Complete = true;
			OnLoadProgressCallback(this, done);
			return true;
		}

		/// <summary>
		/// Drops the project and everything it holds; the control then shows nothing.
		/// </summary>
		public unsafe void FreeProject()
		{
			if (m_project != null)
			{
				m_project.Dispose();
				m_project = null;
			}
			m_selectedangle = null;
			m_currentangle = 0;
			m_filename = string.Empty;
			m_rootdir = string.Empty;
			m_imagebase = string.Empty;
			MasterList = null;

			if (m_device != null)
				Module1.FreePreviewResources(m_device, true);
			RequestRefresh();
		}

		/// <summary>
		/// Shows angle: the layers load that angle's images and are attached for it, and its lens
		/// flares get their renderers. An index outside the project does nothing.
		/// </summary>
		public unsafe void SelectAngle(int angle)
		{
			VSEAngle selected = Angle(angle);
			if (selected == null || angle < 0)
				return;

			m_currentangle = angle;
			m_selectedangle = selected;

			LayerGroup layers = ProjectLayers();
			layers.LoadImages(m_imagebase, m_rootdir, selected.DisplayName, m_p_shared_uv);
			layers.SelectAngle(selected.DisplayName, angle);

			foreach (FlareLayer flare in selected.LensFlares)
				load_flare_file(flare);

			RequestRefresh();
		}

		/// <summary>
		/// Shows or hides a group, or a lens flare. A group's slaves follow it, and its child
		/// groups learn whether their parent is shown.
		/// </summary>
		public void ToggleGroup(object layer, bool enable)
		{
			if (typeof(LayerGroup) == layer.GetType())
			{
				LayerGroup grp = (LayerGroup)layer;
				grp.Enabled = enable;
				SyncChildGroups(grp, enable && grp.ParentEnabled);
				for (int i = 0; i < grp.m_slaves.Count; i++)
					ToggleGroup(grp.m_slaves[i], enable);
			}
			else if (layer is Layer)
			{
				((Layer)layer).Enabled = enable;
			}
			RequestRefresh();
		}

		private static void SyncChildGroups(LayerGroup grp, bool shown)
		{
			for (int i = 0; i < grp.Layers.Count; i++)
			{
				if (typeof(LayerGroup) == grp.Layers[i].GetType())
				{
					LayerGroup child = (LayerGroup)grp.Layers[i];
					child.SyncParentEnabled(shown);
					SyncChildGroups(child, shown && child.Enabled);
				}
			}
		}

		/// <summary>
		/// Takes a lens flare out of the current angle and frees it.
		/// </summary>
		public void RemoveFlareLayer(FlareLayer layer)
		{
			VSEAngle current = CurrentAngle();
			if (current == null || layer == null)
				return;
			current.LensFlares.Remove(layer);
			layer.Dispose();
			RequestRefresh();
		}

		/// <summary>
		/// Redraws the thumbnail of an angle, which becomes the current angle. With withzoom the
		/// current camera zoom is drawn, else the whole angle. AngleThumbs grows to hold it.
		/// </summary>
		public unsafe void UpdateAngleThumb(int angle, bool withzoom)
		{
			while (AngleThumbs.Count <= angle)
				AngleThumbs.Add(NewThumb());

			if (angle != m_currentangle || m_selectedangle == null)
				SelectAngle(angle);

			WriteableBitmap thumb = AngleThumbs[angle];
			thumb.Lock();
			bool drawn = Module1.RenderPreview(m_device, thumb.PixelWidth, thumb.PixelHeight, thumb.BackBufferStride, (byte*)thumb.BackBuffer, withzoom);
			if (drawn)
				thumb.AddDirtyRect(new Int32Rect(0, 0, thumb.PixelWidth, thumb.PixelHeight));
			thumb.Unlock();
		}

		/// <summary>
		/// Redraws the current angle's thumbnail at the current camera zoom.
		/// </summary>
		public void UpdateZoomThumb()
		{
			UpdateAngleThumb(m_currentangle, true);
		}

		/// <summary>
		/// Renders the preview at width x height and writes it as a PNG file. False when nothing
		/// could be rendered or written.
		/// </summary>
		private unsafe bool WriteImage(string filename, int width, int height)
		{
			WriteableBitmap image = new WriteableBitmap(width, height, 96.0, 96.0, PixelFormats.Bgra32, null);
			image.Lock();
			bool drawn = Module1.RenderPreview(m_device, width, height, image.BackBufferStride, (byte*)image.BackBuffer, true);
			if (drawn)
				image.AddDirtyRect(new Int32Rect(0, 0, width, height));
			image.Unlock();
			if (!drawn)
				return false;

			try
			{
				using (FileStream stream = new FileStream(filename, FileMode.Create))
				{
					PngBitmapEncoder encoder = new PngBitmapEncoder();
					encoder.Frames.Add(BitmapFrame.Create(image));
					encoder.Save(stream);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The 16:9 and 4:3 mattes and the centre cross, built for the current size from the
		/// overlay flags.
		/// </summary>
		private unsafe void BuildSafeArea(int width, int height)
		{
			if (m_safearea != null)
			{
				Module1.delete(m_safearea, 0);
				m_safearea = null;
			}
			m_safearea = Module1.BuildSafeArea(m_device, width, height, m_169enabled, m_43enabled, m_crossenabled);
		}

		/// <summary>
		/// Copies, for SaveProjectAs, the image files that the layers shown in angle use, from the
		/// angle's old folder to its new one. Groups not shown in the angle are skipped. Names of
		/// files that are not in the old folder, such as the shared "mapping layer.dds", are
		/// passed over.
		/// </summary>
		private void CopyUsedImages(Layer layer, int angle, string srcdir, string destdir)
		{
			Type type = layer.GetType();
			if (typeof(LayerGroup) == type)
			{
				LayerGroup grp = (LayerGroup)layer;
				if (angle < grp.usedangles.Count && grp.usedangles[angle] == false)
					return;
				for (int i = 0; i < grp.Layers.Count; i++)
					CopyUsedImages((Layer)grp.Layers[i], angle, srcdir, destdir);
			}
			else if (typeof(ImageLayerGroup) == type)
			{
				foreach (Layer l in ((ImageLayerGroup)layer).Layers)
				{
					if (typeof(ImageLayer) == l.GetType())
						CopyImage(((ImageLayer)l).FileName, srcdir, destdir);
					else if (typeof(ImageLayerEx) == l.GetType())
					{
						CopyImage(((ImageLayerEx)l).FileName, srcdir, destdir);
						CopyImage(((ImageLayerEx)l).DiffuseImage, srcdir, destdir);
						CopyImage(((ImageLayerEx)l).SpecularImage, srcdir, destdir);
					}
					else if (typeof(ShadowLayer) == l.GetType())
						CopyImage(((ShadowLayer)l).FileName, srcdir, destdir);
				}
			}
			else if (typeof(MappingLayerGroup) == type)
			{
				foreach (Layer l in ((MappingLayerGroup)layer).Layers)
				{
					if (typeof(MappingLayer) == l.GetType())
						CopyImage(((MappingLayer)l).FileName, srcdir, destdir);
					else if (typeof(MappingLayerEx) == l.GetType())
					{
						CopyImage(((MappingLayerEx)l).FileName, srcdir, destdir);
						CopyImage(((MappingLayerEx)l).DiffuseImage, srcdir, destdir);
						CopyImage(((MappingLayerEx)l).SpecularImage, srcdir, destdir);
					}
					else if (typeof(ShadowMappingLayer) == l.GetType())
						CopyImage(((ShadowMappingLayer)l).FileName, srcdir, destdir);
				}
			}
			else if (typeof(BoxLayer) == type)
			{
				CopyImage(((BoxLayer)layer).UVName, srcdir, destdir);
			}
		}

		private void CopyImage(string name, string srcdir, string destdir)
		{
			if (string.IsNullOrEmpty(name) || !File.Exists(srcdir + "\\" + name))
				return;
			try
			{
				File.Copy(srcdir + "\\" + name, destdir + "\\" + name, true);
				File.SetAttributes(destdir + "\\" + name, FileAttributes.Normal);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.ToString());
				System.Windows.MessageBox.Show("Failed to copy " + srcdir + "\\" + name);
			}
		}

		/// <summary>
		/// Compiles an angle into a live set at path. Progress and the end come through
		/// ExportProgressCallback; when the compiler cannot start, a failed end is sent at once and
		/// false is returned.
		/// </summary>
		public unsafe bool ExportLiveSet(int angle, string path)
		{
			VSEAngle selected = Angle(angle);
			if (selected == null)
				return false;

			FreeCompilers();
			m_exportprogresslines = 0;
			SelectAngle(angle);

			m_compiler = Module1.CreateCompiler(m_device, selected.DisplayName, path);
			if (m_compiler == null)
			{
				ProgressArgs failed = new ProgressArgs("Export of " + selected.DisplayName + " failed");
				failed.Complete = true;
				failed.Failed = true;
				OnExportProgressCallback(this, failed);
				return false;
			}
			return true;
		}

		public unsafe void FreeCompilers()
		{
			if (m_compiler != null)
			{
				Module1.DestroyCompiler(m_compiler);
				m_compiler = null;
			}
		}

		/// <summary>
		/// Unregistered copies show the watermark over the preview.
		/// </summary>
		public void SetKey(bool registered)
		{
			m_registered = registered;
			RequestRefresh();
		}

		public void AltKey(bool down)
		{
			m_altkey = down;
		}

		/// <summary>
		/// The camera zoom now shown: the move from the start to the end zoom at the T-bar
		/// position. Setting one cuts straight to it.
		/// </summary>
		public double ZoomLevel
		{
			get { return m_startZoom + (m_endZoom - m_startZoom) * m_tbarpos; }
			set { CutToZoom((float)value, (float)PosX, (float)PosY); }
		}

		public double PosX
		{
			get { return m_startXoffset + (m_endXoffset - m_startXoffset) * m_tbarpos; }
			set { CutToZoom((float)ZoomLevel, (float)value, (float)PosY); }
		}

		public double PosY
		{
			get { return m_startYoffset + (m_endYoffset - m_startYoffset) * m_tbarpos; }
			set { CutToZoom((float)ZoomLevel, (float)PosX, (float)value); }
		}

		/// <summary>
		/// Starts a camera move from the zoom now shown to x, y and zoom; the host drives it with
		/// TBarPos from 0 to 1.
		/// </summary>
		public void AnimateTo(double x, double y, double zoom)
		{
			float level = (float)ZoomLevel;
			float posx = (float)PosX;
			float posy = (float)PosY;
			m_startZoom = level;
			m_startXoffset = posx;
			m_startYoffset = posy;
			m_endZoom = (float)zoom;
			m_endXoffset = (float)x;
			m_endYoffset = (float)y;
			m_oldtbarpos = 0;
			m_tbarpos = 0;
			m_animate = true;
			SetAnimating(true);
		}

		/// <summary>
		/// Ends a camera move where it is.
		/// </summary>
		public void StopAnimate()
		{
			if (m_animate)
				HoldZoom((float)ZoomLevel, (float)PosX, (float)PosY);
			m_animate = false;
			SetAnimating(false);
		}

		public void CutToZoom(float zoom, float x, float y)
		{
			HoldZoom(zoom, x, y);
			m_redraw = true;
			OnPreviewZoomChanged(EventArgs.Empty);
		}

		private void HoldZoom(float zoom, float x, float y)
		{
			m_startZoom = m_endZoom = zoom;
			m_startXoffset = m_endXoffset = x;
			m_startYoffset = m_endYoffset = y;
			m_oldtbarpos = m_tbarpos = 0;
		}

		private void SetAnimating(bool animating)
		{
			if (m_is_animating != animating)
			{
				m_is_animating = animating;
				OnAnimatingChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Cuts to the current angle's selected camera keyframe, its default or its own zoom.
		/// </summary>
		public void RefreshZoom()
		{
			VSEAngle angle = CurrentAngle();
			if (angle == null || angle.SelectedKeyframe < 0 || angle.SelectedKeyframe >= angle.CameraKeyframes.Count)
				return;
			PositionKey key = angle.CameraKeyframes[angle.SelectedKeyframe] as PositionKey;
			if (key == null)
				return;
			if (key.UseDefaultZoom)
				CutToZoom((float)key.DefaultZoomLevel, (float)key.DefaultZoomX, (float)key.DefaultZoomY);
			else
				CutToZoom((float)key.ZoomLevel, (float)key.ZoomX, (float)key.ZoomY);
		}
	}
}
