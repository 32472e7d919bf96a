/*
 * Hosts a native preview window inside WPF through HwndHost and keeps the state that preview
 * renders: the loaded VSEProject, the current angle, start and end zoom targets, the T-bar
 * position, overlay toggles and native device handles. Saving serializes the VSEProject to XML,
 * can first copy proxy, frame, background and per-angle images into folders named after the new
 * file, and then rewrites layer image bases. Layer trees are walked recursively by exact runtime
 * type. BuildMasterList binds layers to this preview and groups them by Master name, and
 * ApplyMasterList then hands those groups to LayerGroups as slaves, which FadeOnGroup follows.
 * Native device calls are bracketed by the devicelock monitor, and loading and export progress
 * reach listeners through events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Components.LiveSet.Preview.CLR
{
	/// <summary>
	/// Summary for PreviewControl
	/// </summary>
	public partial class PreviewControl : HwndHost
	{
		/// <summary>
		/// Interop events
		/// </summary>
		public delegate void ExportProgressEventHandler(object sender, ProgressArgs e);
		
		public delegate void LoadProgressEventHandler(object sender, ProgressArgs e);

		/// <summary>
		/// Callback signature with the native window, the HWND, a message and its two parameters;
		/// m_procdelegate holds an instance of it.
		/// </summary>
		private unsafe delegate nint MyProcDelegate(FrameWork.OpenGL.window* window, HWND__* hwnd, int message, ulong wParam, long lParam);

		private delegate void RefreshDelegate();
		
		public event EventHandler PreviewZoomChanged;
		
		public event EventHandler AnimatingChanged;
		
		public event ExportProgressEventHandler ExportProgressCallback;
		
		public event LoadProgressEventHandler LoadProgressCallback;
		
		/// <summary>
		/// One 640x360 Bgra32 bitmap per slot; UpdateAllAngleThumbs grows the list to one more
		/// entry than there are angles, so 3 angles give 4 bitmaps.
		/// </summary>
		public List<WriteableBitmap> AngleThumbs = new List<WriteableBitmap>();
		
		private bool m_error = false;
        private Thread DisplayThread;
        private bool DiaplayThreadAbort;

        /// <summary>
        /// Monitor held around every FreePreviewResources call on m_device in ConvertPSD and
        /// Refresh.
        /// </summary>
        private object devicelock = new object();

		private bool m_previewcreated = false;
		
		private unsafe HWND__* m_hwnd;

        private unsafe HDC__* m_hdc;

        private MyProcDelegate m_procdelegate;

        private unsafe HWND__* m_parentwnd;
		
		private unsafe FrameWork.OpenGL.window* m_window;
		
		private unsafe FrameWork.Bitmaps.io.read_with_info* m_missingimg = null;

        private unsafe device* m_device;
		private int m_width;
		
		private int m_height;
		
		private double m_dScaleX;
		
		private double m_dScaleY;
		
		private VSEProject m_project;
		
		private VSEAngle m_selectedangle;
		
		private string m_filename;
		
		private string m_rootdir = string.Empty;
		
		private string m_imagebase = string.Empty;
		
		private int testnum = 0;
		
		/// <summary>
		/// Set by RequestRefresh, which SetOverlays, FadeGroup and OnRender all use to signal that
		/// the preview needs repainting.
		/// </summary>
		private bool m_dirty = false;
		
		/// <summary>
		/// Starts true and is set again only by RequestZoomRefresh.
		/// </summary>
		private bool m_redraw = true;
		
		private bool m_dragging = false;
		
		private int lastposX;
		
		private int lastposY;
		
		private bool m_zoomInselected = false;
		
		private bool m_zoomOutselected = false;
		
		private unsafe Components.LiveSet.Preview.layer.image* m_blacklayer;
		
		private unsafe FrameWork.OpenGL.array_all* m_safearea;
		
		private unsafe Components.LiveSet.Preview.layer.image* m_safearealayer;
		
		private unsafe FrameWork.OpenGL.array_all* m_watermark;
		
		private unsafe Components.LiveSet.Preview.layer.image* m_watermarklayer;
		
		private unsafe Components.LiveSet.Preview.layer.mapping* m_p_shared_mapping_layer = null;
		
		private unsafe FrameWork.OpenGL.resource.resource* m_p_shared_uv_rsc = null;
		
		private unsafe image_access* m_p_shared_uv = null;
		
		private bool m_169enabled = false;
		
		private bool m_43enabled = false;
		
		private bool m_crossenabled = false;
		
		private double m_tbarpos = 0;
		
		private double m_oldtbarpos = 0;

		/// <summary>
		/// Maps a Master name to every layer that names it; it starts null and must be given a
		/// dictionary before BuildMasterList runs, because that method indexes it directly.
		/// </summary>
		private Dictionary<string, List<Layer>> MasterList = null;

		/// <summary>
		/// Cache keyed by the layer's Filename exactly as written, not by the resolved path, so
		/// layers with the same Filename share one FlareRender.
		/// </summary>
		private readonly Dictionary<string, FlareRender> m_flare_renders = new Dictionary<string, FlareRender>();

		private unsafe tagPOINT* m_mouseanchor;
		
		private unsafe ExportShim* m_exportshim;

		private unsafe compiler* m_compiler;
		
		private int m_framecount;
		
		/// <summary>
		/// Counts the leaf layers BuildMasterList finds outside the four handled layer types;
		/// LoadProgress divides by it.
		/// </summary>
		private int m_totalimages;
		
		private int m_imagesloaded;
		
		private bool m_animate = false;
		
		private unsafe t_bar_smoother* m_tbar;
		
		/// <summary>
		/// Start and end zoom states; SetCurrentZoomTarget writes only the end offsets, and all six
		/// values are read back through the ZoomStart and ZoomEnd accessors.
		/// </summary>
		private float m_startZoom = 1;
		
		private float m_startXoffset = 0.5F;
		
		private float m_startYoffset = 0.5F;
		
		private float m_endZoom = 1;
		
		private float m_endXoffset = 0.5F;
		
		private float m_endYoffset = 0.5F;

		/// <summary>
		/// Index into the project's Angles, used by CurrentAngle and restored by
		/// UpdateAllAngleThumbs after redrawing other angles.
		/// </summary>
		private int m_currentangle = 0;

		private bool m_altkey = false;

		private int m_axisdrag = 0;

		private bool m_registered = false;
		
		private bool m_destructed = false;

		private int m_exportprogresslines = 0;

		private int m_max_video_sources = 1;// by default.  must be overriden before creating the control..
		private int m_max_keyframes = 100;// by default.  must be overriden before creating the control.

		/// <summary>
		/// Compared with the calling thread's id in Refresh; only a call from this thread frees
		/// device resources.
		/// </summary>
		private uint m_threadid;
		
		private bool m_is_animating = false;

		/// <summary>
		/// Used by the disposing branch of Dispose; it does the same work as the finalizer branch.
		/// </summary>
		private void DisposePreview()
		{
			RemovePreview();
		}

		/// <summary>
		/// Plain setter with no range check; the field comment requires it to be called before the
		/// control is created.
		/// </summary>
		public void maxSources(int max)
		{
			m_max_video_sources = max;
		}

		public void maxKeyframes(int max)
		{
			m_max_keyframes = max;
		}
		
		/// <summary>
		/// True if converted successfully.
		/// </summary>
		/// <param name="infile"></param>
		/// <returns></returns>
		public unsafe bool ConvertPSD(string infile, string outdir)
		{
			// Device preview resources are freed under devicelock before the PSD conversion
			// starts.
			Monitor.Enter(devicelock);
			Module1.FreePreviewResources(m_device, true);
			Monitor.Exit(devicelock);
			
			// The converter works from its constructor arguments; the result is the negation of
			// error(), and the converter is disposed when the using block exits on either return.
			using(PSDconverter psdRead = new PSDconverter(infile, outdir))
			{
				
				if (psdRead.error() == false) return true;
				else return false;
			}
		}
		
		
		/// <summary>
		/// True if there is an error creating this control.
		/// </summary>
		/// <returns></returns>
		public bool Error()
		{
			return m_error;
		}
		
		protected void OnPreviewZoomChanged(EventArgs e)
		{
			
			// Skips raising when nothing is subscribed; the other three On methods follow the same
			// pattern.
			if (this.PreviewZoomChanged != null) {
				PreviewZoomChanged(this, e);
			}
		}
		
		protected void OnAnimatingChanged(EventArgs e)
		{
			if (this.AnimatingChanged != null) {
				AnimatingChanged(this, e);
			}
		}
		
		protected void OnExportProgressCallback(object sender, ProgressArgs e)
		{
			if (this.ExportProgressCallback != null) {
				ExportProgressCallback(sender, e);
			}
		}
		
		protected void OnLoadProgressCallback(object sender, ProgressArgs e)
		{
			if (this.LoadProgressCallback != null) {
				LoadProgressCallback(sender, e);
			}
		}
		
		/// <summary>
		/// Forces rerendering of the preview window.
		/// </summary>
		public unsafe void Refresh()
		{
			// Does nothing unless the preview has been created and the call comes from the thread
			// recorded in m_threadid.
			uint threadId = Module1.GetCurrentThreadId();
			if((m_previewcreated == true) && (m_threadid == threadId))
			{
				Monitor.Enter(devicelock);
				Module1.FreePreviewResources(m_device, true);
				Monitor.Exit(devicelock);
			}
		}
		
		/// <summary>
		/// Currently rather meaningless
		/// </summary>
		public void RequestRefresh()
		{
			m_dirty = true;
		}
		
		public void RequestZoomRefresh()
		{
			m_redraw = true;
		}
		
		/// <summary>
		/// Attempts to grab a still that is [filename].png to the size of [filename] always to 1920x1080
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool GrabStill(string filename)
		{
			
			// Size is fixed at 1920x1080 whatever the preview size; the result is whatever
			// WriteImage returns.
			return WriteImage(filename, 1920, 1080);

		}

		/// <summary>
		/// True if this control is rendering animation right now.
		/// </summary>
		/// <returns></returns>
		public bool IsAnimating()
		{
			return m_is_animating;
		}
		
		/// <summary>
		/// Saves the current project, anticipating that the filename already is set, as in open existing or saved previously to a filename
		/// </summary>
		/// <returns></returns>
		public bool SaveProject()
		{
			// Only an empty m_filename is rejected; otherwise the save reuses the current path,
			// keeps the image base and copies no images.
			if (m_filename == string.Empty) return false;
			
			return SaveProjectAs(m_filename, false, false);
		}
		
		
		/// <summary>
		/// Saves project to a specific filename.  Optionally takes more complete content dept protection
		/// </summary>
		/// <param name="newfilename"></param>
		/// <param name="ContentDept"></param>
		/// <returns></returns>
		public bool SaveProjectAs(string newfilename, bool ContentDept, bool complete_copy)
		{
			
			// Fails early on an empty name, a missing project or a project with no angles, before
			// touching the cursor or the disk.
			if (newfilename == string.Empty) return false;
			string oldpath, newpath, anglename, angleoldpath, anglepath;
			VSEProject proj;
			int anglenum;
			
			proj = m_project;
			if (proj == null) return false;

			if (proj.Angles.Count < 1) return false;
			
			// A normal save keeps the existing ImageBase or fills an empty one with m_rootdir; a
			// content dept save clears it.
			if (ContentDept == false)
			{
				if (m_project.ImageBase == string.Empty) m_project.ImageBase = m_rootdir;
			}
			else
			{
				m_project.ImageBase = string.Empty;
			}
			// Wait cursor is cleared again on both the exception path and the success path.
			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

			// For a project file Dir\Show.x this gives Dir\Show\Proxy; newpath is built the same
			// way from the new file name.
			oldpath = System.IO.Path.GetDirectoryName(m_filename) + "\\" + System.IO.Path.GetFileNameWithoutExtension(m_filename) + "\\Proxy";

			newpath = System.IO.Path.GetDirectoryName(newfilename) + "\\" + System.IO.Path.GetFileNameWithoutExtension(newfilename) + "\\Proxy";

			if (!System.IO.Directory.Exists(newpath))
			{
				System.IO.Directory.CreateDirectory(newpath);
			}

			if (complete_copy)
			{
				// Compared case-insensitively, so saving under the same name with different letter
				// case copies nothing.
				if (oldpath.ToLower() != newpath.ToLower())
				{
					// Copies proxy, frame and background images of the layer tree into the new
					// Proxy folder and shortens rooted names to bare file names.
					CopyProxy(m_project.ProjectLayers, oldpath, newpath);
					anglenum = 0;
					// Each angle gets a folder named by its DisplayName next to Proxy, and
					// CopyUsedImages copies the images that angle uses from the old angle folder.
					if (0 < m_project.Angles.Count)
					{
						do
						{
							anglename = ((VSEAngle)m_project.Angles[anglenum]).DisplayName;

							angleoldpath = System.IO.Path.GetDirectoryName(m_filename) + "\\" + System.IO.Path.GetFileNameWithoutExtension(m_filename) + "\\" + anglename;

							anglepath = System.IO.Path.GetDirectoryName(newfilename) + "\\" + System.IO.Path.GetFileNameWithoutExtension(newfilename) + "\\" + anglename;

							if (System.IO.Directory.Exists(anglepath) == false)
							{
								System.IO.Directory.CreateDirectory(anglepath);
							}

							CopyUsedImages(m_project.ProjectLayers, anglenum, angleoldpath, anglepath);

							anglenum = anglenum + 1;
						}
						while (anglenum < m_project.Angles.Count);
					}

					// After a full copy ImageBase is cleared, and that empty value is what
					// UpdateProjectBase later pushes through the layers.
					m_project.ImageBase = string.Empty;
				}
			}

			XmlSerializer serializer = new XmlSerializer(typeof(VSEProject));

			try
			{
				// Serialization and the 640x360 thumbnail, written as the same name with a .png
				// extension, share one try; any exception shows a message box, clears the cursor
				// and returns false with m_filename unchanged.
				TextWriter writer = new StreamWriter(newfilename);

				serializer.Serialize(writer, m_project);

				writer.Close();
				
				WriteImage(System.IO.Path.ChangeExtension(newfilename, ".png"), 640, 360);

			}
			catch(Exception ex)
			{
				System.Windows.MessageBox.Show(ex.ToString());
				
				System.Windows.Input.Mouse.OverrideCursor = null;
				
				return false;
			}
			
			// Updated only after a successful write, so a later SaveProject targets the new file.
			m_filename = newfilename;

			// Runs only when the Proxy folder changed; ContentDept becomes changeall, so
			// ImageLayerGroup bases are rewritten only for content dept saves.
			if (oldpath.ToLower() != newpath.ToLower())
			{
				string basedir = m_project.ImageBase;
				UpdateProjectBase(m_project.ProjectLayers, basedir, ContentDept);
			}

			System.Windows.Input.Mouse.OverrideCursor = null;
			return true;
		}
		
		
		/// <summary>
		/// Sets visual references to 16:9 and 4:3 mattes and a cross at center.
		/// </summary>
		/// <param name="hd"></param>
		/// <param name="sd"></param>
		/// <param name="center"></param>
		public void SetOverlays(bool hd, bool sd, bool center)
		{
				// Flags are stored first because BuildSafeArea reads them; it rebuilds at the
				// current m_width and m_height before a repaint is requested.
				m_169enabled = hd;
				m_43enabled = sd;
				m_crossenabled = center;

				BuildSafeArea(m_width, m_height);
				RequestRefresh();
		}


		/// <summary>
		/// Attempts to apply fading effects to the currently playing angle
		/// </summary>
		/// <param name="onoff"></param>
		public void Fade(bool onoff)
		{
			// hand the top level group to the preview and let it figure it out
			FadeGroup(ProjectLayers(), onoff);
		}
		
		/// <summary>
		/// Returns 0 when no project is loaded or its Angles list is null.
		/// </summary>
		public int NumAngles()
		{
			VSEProject proj;
			proj = m_project;
			if (proj == null) return 0;
			ArrayList angles = proj.Angles;
			if (angles == null) return 0;
			return angles.Count;
		}
		
		public VSEAngle Angle(int angle)
		{
			VSEProject proj;
			proj = m_project;
			if (proj == null) return null;
			ArrayList angles = proj.Angles;
			// Returns null for an index past the end, for example index 3 when there are 3 angles.
			if (angles != null && angle <= angles.Count - 1) return (VSEAngle)m_project.Angles[angle];
			return null;
		}
		
		public VSEAngle CurrentAngle()
		{
			VSEProject proj;
			proj = m_project;
			if (proj == null) return null;
			ArrayList angles = proj.Angles;
			if (angles != null)
			{
				// Uses m_currentangle with the same bounds rule as Angle.
				if (m_currentangle <= angles.Count - 1) return (VSEAngle)m_project.Angles[m_currentangle];
			}
			return null;
		}
		
		/// <summary>
		/// Actually obtains a reference to the top level layer (which is a group)
		/// </summary>
		/// <returns></returns>
		public LayerGroup ProjectLayers()
		{
			VSEProject proj;
			proj = m_project;
			if (proj == null) return null;
			return proj.ProjectLayers;
		}
		
		public string FlaresDirectory { get; set; }

		/// <summary>
		/// Should probably not use this, seemed like a good idea at the time
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SetCurrentZoomTarget(double x, double y)
		{
			// Sets only the end offsets; end zoom and the start state keep their values.
			m_endXoffset = (float)x;
			m_endYoffset = (float)y;
		}
		
		/// <summary>
		/// Gets the effective zoom factor for use with SetCurrentZoomTarget
		/// </summary>
		/// <returns></returns>
		public double ZoomStartLevel()
		{
			return (double)m_startZoom;
		}

		public double ZoomStartX()
		{
			return m_startXoffset;
		}

		public double ZoomStartY()
		{
			return m_startYoffset;
		}

		public double ZoomEndLevel()
		{
			return (double)m_endZoom;
		}

		public double ZoomEndX()
		{
			return m_endXoffset;
		}

		public double ZoomEndY()
		{
			return m_endYoffset;
		}

		public double TBarPos()
		{
			return m_tbarpos;
		}

		/// <summary>
		/// Setter overload paired with the getter above; it only stores the value.
		/// </summary>
		public void TBarPos(double newpos)
		{
			m_tbarpos = newpos;
		}

		/// <summary>
		/// Runs synchronously on the caller's thread, pausing with Module1.Sleep(25) between steps
		/// and requesting a repaint after each one.
		/// </summary>
		public void FadeGroup(object layer, bool enable)
		{

			if (enable)
			{
				// Fading in applies 0, 0.25, 0.5, 0.75 and 1.0; the next value, 1.25, fails the
				// 1.0001 test and ends the loop.
				float fade = (float)0.0;
				do
				{
					FadeOnGroup(layer, fade);
					RequestRefresh();
					Module1.Sleep(25);
					fade = (float)((double)fade + 0.25);
				}while((double)fade < 1.0001);

			}
			else
			{

				// Fading out applies 1.0 down to -0.75 in 0.25 steps, eight values in all; -1.0
				// fails the -0.9 test.
				float fade = (float)1.0;do
				{
					FadeOnGroup(layer, fade);
					RequestRefresh();
					Module1.Sleep(25);
					fade = (float)((double)fade - 0.25);
				}while((double)fade > -0.9);

			}
			
			// After the last step the group's on or off state is set to match the requested
			// direction.
			ToggleGroup(layer, enable);

		}

		/// <summary>
		/// For all preoccupied angle thumnails, redraw them and get their image
		/// </summary>
		public void UpdateAllAngleThumbs()
		{
			// Grows the list until it holds Angles.Count plus one bitmap; a list that is already
			// longer is left as is.
			if (AngleThumbs.Count <= m_project.Angles.Count)
			{
				do
				{
					AngleThumbs.Add(new WriteableBitmap(640, 360, 96.0, 96.0, PixelFormats.Bgra32, null));
				}while(AngleThumbs.Count <= m_project.Angles.Count);
			}
			int savedAngle = m_currentangle;
			int angleIndex = 0;
			// Every angle except the current one is redrawn. The loop can change the current
			// selection, so savedAngle is reselected afterward.
			if ((NumAngles() - 1) >= 0)
			{
				do
				{
					if(angleIndex != m_currentangle)
						UpdateAngleThumb(angleIndex, false);
					
					angleIndex = checked(angleIndex + 1);
				} while (angleIndex < NumAngles());
			}
			SelectAngle(savedAngle);
		}

		public void LoadProgress()
		{
			// Each call counts one more loaded image; with 3 of 8 loaded, 37.5 rounds to 38
			// because Convert.ToInt32 rounds halves to even, and a zero total reports 0.
			int imagesLoaded = m_imagesloaded + 1;
			m_imagesloaded = imagesLoaded;
			int percent = 0;
			int totalImages = m_totalimages;
			if (totalImages > 0)
			{
				percent = Convert.ToInt32((double)imagesLoaded / (double)totalImages * 100.0);
			}
			OnLoadProgressCallback(this, new ProgressArgs("Loading magical and revolutionary stuff ...", percent));
		}

		public void ExportProgress(string progress)
		{
			int lines = m_exportprogresslines + 1;
			m_exportprogresslines = lines;
			ProgressArgs e;
			// Percent is lines over 34, so the 17th call reports 50; nothing clamps it, so the
			// 40th reports 118, and the counter is not reset here.
			int percent = Convert.ToInt32((double)lines / 34.0 * 100.0);
			e = new ProgressArgs(progress, percent);
			OnExportProgressCallback(this, e);
		}

		/// <summary>
		/// Left empty; native teardown goes through RemovePreview from Dispose.
		/// </summary>
		protected override void DestroyWindowCore(HandleRef hwnd)
		{
		}

		/// <summary>
		/// A WPF render pass only flags a repaint, and only once a device context exists.
		/// </summary>
		protected unsafe override void OnRender(DrawingContext drawingContext)
		{
			if (m_hdc != null) RequestRefresh();
		}

		/// <summary>
		/// Types are matched exactly with GetType, so subclasses match no branch. LayerGroups are
		/// recursed, but children of MappingLayerGroup and BoxLayer are not visited.
		/// </summary>
		private void CopyProxy(Layer layer, string srcdir, string destdir)
		{
			BoxLayer box;
			MappingLayerGroup mapgrp;
			int layerIndex;
			LayerGroup grp;
			Type type = layer.GetType();
			if (typeof(LayerGroup) == type)
			{
				grp = (LayerGroup)layer;
				layerIndex = 0;
				if (0 < grp.Layers.Count)
				{
					do
					{
						CopyProxy((Layer)grp.Layers[layerIndex], srcdir, destdir);
						layerIndex = checked(layerIndex + 1);
					} while (layerIndex < grp.Layers.Count);
				}
			}
			else if (typeof(MappingLayerGroup) == type)
			{
				mapgrp = (MappingLayerGroup)layer;
				// Mapping proxies are copied only when VideoInput is -1 and a name is set.
				if (mapgrp.VideoInput == -1 && mapgrp.ProxyName != string.Empty)
				{
					// A relative name is copied from srcdir to the same name in destdir; a rooted
					// name is copied only if the file exists and is then shortened to its file
					// name, so it later resolves in destdir.
					if (System.IO.Path.IsPathRooted(mapgrp.ProxyName) == false)
					{
						try
						{
							string fileName = mapgrp.ProxyName;
							System.IO.File.Copy(srcdir + "\\" + fileName, destdir + "\\" + fileName, true);
							// Clearing attributes to Normal removes a read-only flag carried over
							// from the source; copies overwrite existing files.
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
						}
						catch(Exception ex)
						{
							// A failed copy shows two message boxes and the walk goes on with the
							// next image or layer.
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + srcdir + "\\" + mapgrp.ProxyName);
						}
					}
					else if (System.IO.File.Exists(mapgrp.ProxyName))
					{
						try
						{
							string fileName = System.IO.Path.GetFileName(mapgrp.ProxyName);
							System.IO.File.Copy(mapgrp.ProxyName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
							mapgrp.ProxyName = fileName;
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + mapgrp.ProxyName);
						}
					}
				}
			}
			else if (typeof(BoxLayer) == type)
			{
				box = (BoxLayer)layer;

				if (box.ProxyName != string.Empty)
				{
					// For boxes, relative proxy names are copied whatever VideoInput is, but
					// rooted ones only when VideoInput is -1.
					if (System.IO.Path.IsPathRooted(box.ProxyName) == false)
					{
						try
						{
							string fileName = box.ProxyName;
							System.IO.File.Copy(srcdir + "\\" + fileName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + srcdir + "\\" + box.ProxyName);
						}
					}
					else if ((box.VideoInput == -1) && File.Exists(box.ProxyName) == true)
					{
						try
						{
							string fileName = System.IO.Path.GetFileName(box.ProxyName);
							System.IO.File.Copy(box.ProxyName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
							box.ProxyName = fileName;
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + box.ProxyName);
						}
					}
				}

				// Case-insensitive "none" means no frame image, so nothing is copied.
				if (box.FrameName != string.Empty && box.FrameName.ToLower() != "none")
				{
					if (System.IO.Path.IsPathRooted(box.FrameName) == false)
					{
						try
						{
							string fileName = box.FrameName;
							System.IO.File.Copy(srcdir + "\\" + fileName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + srcdir + "\\" + box.FrameName);
						}
					}
					else if (File.Exists(box.FrameName) == true)
					{
						try
						{
							string fileName = System.IO.Path.GetFileName(box.FrameName);
							System.IO.File.Copy(box.FrameName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
							box.FrameName = fileName;
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + box.FrameName);
						}
					}
				}

				// Backgrounds named none, black or white, in any letter case, are not files and
				// are skipped.
				if (box.BackName != string.Empty &&
					box.BackName.ToLower() != "none" &&
					box.BackName.ToLower() != "black" &&
					box.BackName.ToLower() != "white")
				{
					if (System.IO.Path.IsPathRooted(box.BackName) == false)
					{
						try
						{
							string fileName = box.BackName;
							System.IO.File.Copy(srcdir + "\\" + fileName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + srcdir + "\\" + box.BackName);
						}
					}
					else if (File.Exists(box.BackName) == true)
					{
						try
						{
							string fileName = System.IO.Path.GetFileName(box.BackName);
							System.IO.File.Copy(box.BackName, destdir + "\\" + fileName, true);
							System.IO.File.SetAttributes(destdir + "\\" + fileName, System.IO.FileAttributes.Normal);
							box.BackName = fileName;
						}
						catch(Exception ex)
						{
							System.Windows.MessageBox.Show(ex.ToString());
							System.Windows.MessageBox.Show("Failed to copy " + box.BackName);
						}
					}
				}
			}
		}

		private void load_flare_file(FlareLayer flare_layer)
		{
			// Layers with no Filename, or only whitespace, are left without a render.
			if (flare_layer != null && !string.IsNullOrWhiteSpace(flare_layer.Filename))
			{
				if (m_flare_renders.ContainsKey(flare_layer.Filename))
				{
					flare_layer.SetFlareRender(m_flare_renders[flare_layer.Filename]);
				}
				else
				{
					var file_name = flare_layer.Filename;
					// The name is used as written if that file exists; otherwise it is combined
					// with FlaresDirectory when the file exists there.
					if (!string.IsNullOrEmpty(FlaresDirectory) && 
					    !File.Exists(file_name) && File.Exists(Path.Combine(FlaresDirectory, file_name)))
					{
						file_name = Path.Combine(FlaresDirectory, file_name);
					}
					// If neither file exists, nothing is cached or set, so a later call tries to
					// resolve the name again.
					if (File.Exists(file_name))
					{
						m_flare_renders.Add(flare_layer.Filename, new FlareRender(file_name));
						flare_layer.SetFlareRender(m_flare_renders[flare_layer.Filename]);
					}
				}
			}
		}

		/// <summary>
		/// LayerGroups get both RootDir and ImageBase and are recursed; MappingLayerGroups always
		/// get the new ImageBase; ImageLayerGroups get it only when changeall is true; children of
		/// the latter two are not visited.
		/// </summary>
		private void UpdateProjectBase(Layer layer, string newbase, bool changeall)
		{
			LayerGroup grp;
			int layerIndex;
			Type type = layer.GetType();
			if (typeof(LayerGroup) == type)
			{
				grp = (LayerGroup)layer;
				grp.RootDir = newbase;
				grp.ImageBase = newbase;
				layerIndex = 0;
				if (0 < grp.Layers.Count)
				{
					do
					{
						UpdateProjectBase((Layer)grp.Layers[layerIndex], newbase, changeall);
						layerIndex = checked(layerIndex + 1);
					}while (layerIndex < grp.Layers.Count);
				}
				
			}
			else
			{
				if (typeof(MappingLayerGroup) == layer.GetType())
				{
					MappingLayerGroup mapgrp = (MappingLayerGroup)layer;
					mapgrp.ImageBase = newbase;
				}
				else
				{

					if (changeall)
					{
						if (layer.GetType() == typeof(ImageLayerGroup))
						{
							ImageLayerGroup imggrp = (ImageLayerGroup)layer;
							imggrp.ImageBase = newbase;
						}
					}
				}
			}
		}



		/// <summary>
		/// Recurses through a group's children and then its m_slaves from ApplyMasterList; leaf
		/// types of the three handled kinds take the value as Fade, and others are ignored.
		/// </summary>
		private void FadeOnGroup(object layer, float percentage)
		{
			if (typeof(LayerGroup) == layer.GetType())
			{
				LayerGroup group = (LayerGroup)layer;
				int layerIndex;
				layerIndex = 0;
				if (0 < group.Layers.Count)
				{
					do
					{
						FadeOnGroup(group.Layers[layerIndex], percentage);
						layerIndex = checked(layerIndex + 1);
					} while (layerIndex < group.Layers.Count);
				}
				int slaveIndex;
				
				slaveIndex = 0;
				if (0 < group.m_slaves.Count)
				{
					do
					{
						FadeOnGroup(group.m_slaves[slaveIndex], percentage);
						
						slaveIndex = checked(slaveIndex + 1);
					}while(slaveIndex < group.m_slaves.Count);
				}
			}
			else
			{
				if (typeof(ImageLayerGroup) == layer.GetType())
				{
					((ImageLayerGroup)layer).Fade = percentage;
				}
				else
				{
					if (typeof(MappingLayerGroup) == layer.GetType())
					{
						((MappingLayerGroup)layer).Fade = percentage;
					}
					else
					{
						if (typeof(BoxLayer) == layer.GetType())
						{
							((BoxLayer)layer).Fade = percentage;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each of the four handled types is bound with SetPreview(this, m_device) and, if its
		/// Master is set, appended to MasterList under that name. BoxLayer children are not
		/// visited.
		/// </summary>
		private unsafe void BuildMasterList(Layer layer)
		{
			MappingLayerGroup mapgrp;
			ImageLayerGroup imggrp;
			LayerGroup grp;
			BoxLayer box;
			int imageLayerIndex;
			int groupLayerIndex;
			int mappingLayerIndex;
			List<Layer> layerMasterList;
			List<Layer> boxMasterList;
			List<Layer> mappingMasterList;
			List<Layer> imageMasterList;
			List<Layer> groupMasterList;
			if (typeof(LayerGroup) == layer.GetType())
			{
				grp = (LayerGroup)layer;
				grp.SetPreview(this, m_device);
				if(grp.Master != string.Empty)
				{
					if(MasterList.ContainsKey(grp.Master) == false)
					{
						groupMasterList =  new List<Layer>();
						groupMasterList.Add(grp);
						MasterList.Add(grp.Master, groupMasterList);
					}
					else
					{
						MasterList[grp.Master].Add(grp);
					}
				}
				groupLayerIndex = 0;
				if (0 < grp.Layers.Count)
				{
					do
					{
						BuildMasterList((Layer)grp.Layers[groupLayerIndex]);
						groupLayerIndex = checked(groupLayerIndex + 1);
					} while (groupLayerIndex < grp.Layers.Count);
				}
			}
			else
			{
				if (typeof(ImageLayerGroup) == layer.GetType())
				{
					imggrp = (ImageLayerGroup)layer;
					imggrp.SetPreview(this, m_device);
					if (imggrp.Master != string.Empty)
					{
						if (!MasterList.ContainsKey(imggrp.Master))
						{
							imageMasterList = new List<Layer>();
							imageMasterList.Add(imggrp);

							MasterList.Add(imggrp.Master, imageMasterList);
						}
						else
						{
							MasterList[imggrp.Master].Add(imggrp);
						}
					}
					imageLayerIndex = 0;
					if (0 < imggrp.Layers.Count)
					{
						do
						{
							BuildMasterList((Layer)imggrp.Layers[imageLayerIndex]);
							imageLayerIndex = checked(imageLayerIndex + 1);
						} while (imageLayerIndex < imggrp.Layers.Count);
					}
				}
				else
				{
					if (typeof(MappingLayerGroup).Equals(layer.GetType()))
					{
						mapgrp = (MappingLayerGroup)layer;
						// In projects with MajorVersion below 2, a mapping group on video input 0
						// is forced keyable, while one on input 1 keeps its stored value.
						if(m_project.MajorVersion < 2 && mapgrp.VideoInput == 0)
						{
							mapgrp.Keyable = true;
						}
						mapgrp.SetPreview(this, m_device);
						if(mapgrp.Master != string.Empty)
						{
							if (!MasterList.ContainsKey(mapgrp.Master))
							{
								mappingMasterList = new List<Layer>();
								mappingMasterList.Add(mapgrp);

								MasterList.Add(mapgrp.Master, mappingMasterList);
							}
							else
							{
								MasterList[mapgrp.Master].Add(mapgrp);
							}
						}

						mappingLayerIndex = 0;
						if (0 < mapgrp.Layers.Count)
						{
							do
							{
								BuildMasterList((Layer)mapgrp.Layers[mappingLayerIndex]);
								mappingLayerIndex = checked(mappingLayerIndex + 1);
							} while (mappingLayerIndex < mapgrp.Layers.Count);
						}
					}
					else
					{
						if (typeof(BoxLayer) == layer.GetType())
						{
							box = (BoxLayer)layer;
							box.SetPreview(this, m_device);
							if (box.Master != string.Empty)
							{
								if (!MasterList.ContainsKey(box.Master))
								{
									boxMasterList = new List<Layer>();
									boxMasterList.Add(box);

									MasterList.Add(box.Master, boxMasterList);
								}
								else
								{
									MasterList[box.Master].Add(box);
								}
							}
						}
						else
						{
							// Other layer types are only counted toward load progress and recorded
							// under their Master; they are not bound to this preview.
							m_totalimages = checked(m_totalimages + 1);
							if (layer.Master != string.Empty)
							{
								if (!MasterList.ContainsKey(layer.Master))
								{
									layerMasterList = new List<Layer>();
									layerMasterList.Add(layer);

									MasterList.Add(layer.Master, layerMasterList);
								}
								else
								{
									MasterList[layer.Master].Add(layer);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs BuildMasterList first; a LayerGroup whose Name is a key takes that same List as
		/// m_slaves, so layers with Master "Intro" become slaves of the group named "Intro".
		/// </summary>
		private void ApplyMasterList(Layer layer)
		{
			LayerGroup grp;
			int layerIndex;
			// Recursion stops at any node that is not exactly LayerGroup, so groups nested in
			// other layer types get no slaves.
			if (typeof(LayerGroup) != layer.GetType())
			{
				return;
			}
			grp = (LayerGroup)layer;
			if (MasterList.ContainsKey(grp.Name))
			{
				grp.m_slaves = MasterList[grp.Name];
			}
			layerIndex = 0;
			if (0 < grp.Layers.Count)
			{
				do
				{
					ApplyMasterList((Layer)grp.Layers[layerIndex]);
					layerIndex = checked(layerIndex + 1);
				} while (layerIndex < grp.Layers.Count);
			}
		}
		
		
		/// <summary>
		/// Both branches remove the preview first, and base.Dispose runs in finally even if that
		/// removal throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposePreview();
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
					RemovePreview();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}

		
	}

}
