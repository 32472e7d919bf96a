/*
 * Wraps a native file reader that is loaded at run time from an assembly next to this one, and
 * turns the reader's callback-based API into blocking calls. The constructor finds the reader type
 * by reflection and creates it with an initialization handler. It then blocks until that handler
 * copies the duration, frame rate, clip flag and error state and hooks the image events.
 * SetThumbnail and UpdateCurrentFrame each reset an AutoResetEvent, request an image and wait
 * until the matching handler builds a frozen Bgra32 bitmap and sets the event. ReleaseResources
 * unhooks and disposes the reader; Dispose also closes the three events.
 */
using System;
using System.Runtime.Loader;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Processing.FileReader.Main.CLR;
using Processing.FileReader.Main.CLR.Base;

namespace Modules.UI.Importing
{
	public sealed class MediaContentReader : IDisposable
	{
		/// <summary>
		/// Looked up in the directory of the executing assembly, not on a search path.
		/// </summary>
		public const string FileReaderDllName = "Processing.FileReader.Main.CLR.x64.dll";
		bool _Disposed;
		string FileLocation;
		BaseReader FileReader;
		AutoResetEvent _InitializedResetEvent;
		AutoResetEvent _ThumbnailResetEvent;
		AutoResetEvent _CurrentImageResetEvent;
		bool _IsRenderingComplete;

		public double Duration { get; set; }
		public double Framerate { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool IsClip { get; set; }
		public bool HasError { get; set; }
		public string ErrorMessage { get; set; }
		public ImageSource ThumbnailSource { get; set; }
		public ImageSource CurrentFrameSource { get; set; }
		public bool IsReadingFrame { get; private set; }


		/// <summary>
		/// Guards only _IsRenderingComplete, through the IsRenderingComplete property.
		/// </summary>
		readonly object SyncObject = new object();

		public MediaContentReader(string fileLocation)
		{
			FileLocation = fileLocation;
			_InitializedResetEvent = new AutoResetEvent(false);
			// Starts signalled, but SetThumbnail resets it before each request, so the initial
			// state does not let a wait pass early.
			_ThumbnailResetEvent = new AutoResetEvent(true);
			_CurrentImageResetEvent = new AutoResetEvent(false);
			try
			{
				if (!string.IsNullOrEmpty(fileLocation) && System.IO.File.Exists(System.IO.Path.GetFullPath(fileLocation)))
				{
					_InitializedResetEvent.Reset();

					Type Reader = null;
					try
					{
						var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
						// Loading into the same context as this assembly lets the created instance
						// be cast to the BaseReader type referenced here.
						var loadContext = AssemblyLoadContext.GetLoadContext(executingAssembly) ?? AssemblyLoadContext.Default;
						var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(executingAssembly.Location), FileReaderDllName);
						var assembly = loadContext.LoadFromAssemblyPath(path);
						if (assembly != null)
						{
							// The lookup ignores case and returns null instead of throwing; any
							// load failure also leaves Reader null, which ends in "Error reading
							// file".
							Reader = assembly.GetType("Processing.FileReader.Main.CLR.Reader", false, true);
						}
					}
					catch
					{
						Reader = null;
					}
					if (Reader != null)
					{
						// The private handler is bound by reflection and passed to the reader's
						// constructor together with the path.
						var mi = this.GetType().GetMethod("OnReaderInitializationComplete", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(object), typeof(EventArgs) }, null);
						var handler_ = Delegate.CreateDelegate(typeof(EventHandler), this, mi);
						FileReader = Activator.CreateInstance(Reader, new object[] { fileLocation, handler_ }) as BaseReader;
					}
					// Only a created reader sets this event, so the wait happens only when one exists.
					if (FileReader != null)
					{
						// The wait has no timeout; the constructor returns only after
						// OnReaderInitializationComplete sets the event.
						_InitializedResetEvent.WaitOne();
					}
					else
					{
						HasError = true;
						ErrorMessage = "Error reading file";
					}
				}
				else
				{
					HasError = true;
					ErrorMessage = "Unable to find file @ " + fileLocation;
				}
			}
			catch
			{
				HasError = true;
				ErrorMessage = "Unable to find file @ " + fileLocation;
			}
		}
		/// <summary>
		/// False when there is no reader or it is in error, so no thumbnail is made.
		/// </summary>
		public bool SetThumbnail(double framePosition)
		{
			if (FileReader == null || FileReader.Error()) return false;
			_ThumbnailResetEvent.Reset();
			FileReader.UpdateThumb(framePosition);
			// Blocks until OnThumbnailUpdated has built ThumbnailSource and set the event.
			_ThumbnailResetEvent.WaitOne();
			return true;
		}
		public void UpdateCurrentFrame(float framePosition)
		{
			if (FileReader == null || FileReader.Error()) return;
			// IsReadingFrame is true only while this call blocks waiting for
			// OnCurrentImageUpdated.
			IsReadingFrame = true;
			_CurrentImageResetEvent.Reset();
			FileReader.ReadFrame(framePosition);
			_CurrentImageResetEvent.WaitOne();
			IsReadingFrame = false;
		}
		public void ReleaseResources()
		{
			// A second call does nothing, because FileReader is set to null after disposal.
			if (FileReader != null)
			{
				FileReader.Flush();
				FileReader.OnInitialized -= OnReaderInitializationComplete;
				FileReader.OnImageUpdated -= OnCurrentImageUpdated;
				FileReader.OnThumbnailUpdated -= OnThumbnailUpdated;
				FileReader.Dispose();
				FileReader = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		private void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				// The finalizer path passes false, so it only marks the object disposed and
				// releases neither the reader nor the events.
				if (disposing)
				{
					ReleaseResources();
					if (_InitializedResetEvent != null)
					{
						_InitializedResetEvent.Dispose();
					}
					if (_ThumbnailResetEvent != null)
					{
						_ThumbnailResetEvent.Dispose();
					}
					if (_CurrentImageResetEvent != null)
					{
						_CurrentImageResetEvent.Dispose();
					}
				}
				_Disposed = true;
			}
		}

		~MediaContentReader()
		{
			Dispose(false);
		}

		void OnReaderInitializationComplete(object sender, EventArgs args)
		{
			if (sender != null && sender is BaseReader)
			{
				var initializedArgs = (BaseReader)sender;
				if (initializedArgs != null)
				{
					this.Duration = initializedArgs.Duration();
					this.ErrorMessage = initializedArgs.Error() ? "Error reading file" : string.Empty;
					// The frame rate is numerator over denominator; for example, 30000 / 1001
					// gives about 29.97.
					this.Framerate = (double)initializedArgs.FrameRate_N() / (double)initializedArgs.FrameRate_D();
					this.HasError = initializedArgs.Error();
					this.IsClip = !initializedArgs.IsStill();
					if (FileReader != null)
					{
						// The image events are hooked only after initialization, so no thumbnail
						// or frame callback is handled before this point.
						FileReader.OnThumbnailUpdated += OnThumbnailUpdated;
						FileReader.OnImageUpdated += OnCurrentImageUpdated;
					}
				}
				_InitializedResetEvent.Set();
			}
		}
		void OnThumbnailUpdated(object sender, BitmapUpdatedEventArgs args)
		{
			double wd = 96;
			int width = (int)(args.Xres);
			int height = (int)(args.Yres);
			IntPtr buf = args.ImageData;
			int stride = (int)(args.Stride);
			// Bitmaps are built at 96 DPI from the reader's buffer, with size stride times height;
			// for example, 180 rows with a stride of 1280 give 230400 bytes. Freezing makes the
			// bitmap readable from other threads.
			int buf_size = stride * height;
			ThumbnailSource = BitmapSource.Create(width, height, wd, wd, PixelFormats.Bgra32, BitmapPalettes.WebPaletteTransparent, buf, buf_size, stride);
			ThumbnailSource.Freeze();
			_ThumbnailResetEvent.Set();
		}
		void OnCurrentImageUpdated(object sender, BitmapUpdatedEventArgs args)
		{
			double wd = 96;
			int width = (int)(args.Xres);
			int height = (int)(args.Yres);
			IntPtr buf = args.ImageData;
			int stride = (int)(args.Stride);
			int buf_size = stride * height;
			// Unlike the thumbnail handler, this handler also records the frame's size in Width
			// and Height.
			this.Width = width = (int)args.Xres;
			this.Height = height = (int)args.Yres;
			CurrentFrameSource = BitmapSource.Create(width, height, wd, wd, PixelFormats.Bgra32, BitmapPalettes.WebPaletteTransparent, buf, buf_size, stride);
			CurrentFrameSource.Freeze();
			_CurrentImageResetEvent.Set();
		}

		bool IsRenderingComplete
		{
			get
			{
				bool boolValue = false;
				lock (SyncObject)
				{
					boolValue = _IsRenderingComplete;
				}
				return boolValue;
			}
			set
			{
				lock (SyncObject)
				{
					_IsRenderingComplete = value;
				}
			}
		}
	}
}
