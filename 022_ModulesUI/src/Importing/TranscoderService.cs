/*
 * Provides the ITranscodingService singleton, which Initialize registers with ServiceResolver.
 * CreateTranscoder loads the file-reader assembly from the folder of the executing assembly into
 * that assembly's load context. It then creates its MediaInfoReader by reflection and returns an
 * ImportItemConfiguration that the reader's ProcessCompleted event fills with media details.
 * Callers learn that the details are ready through the supplied wait handle. CreateItem does the
 * same work inside a long-running task.
 */
using System; using System.Threading; using System.Threading.Tasks; using System.Runtime.Loader ; using System.Windows.Threading; using Components.UI.Services.Interfaces.Services; using Components.UI.Services.Interfaces.Entities; using System.IO; using System.Reflection;


namespace Modules.UI.Importing
{
	public sealed class TranscoderService : ITranscodingService
	{
		#region | Accessors |

		/// <summary>
		/// Resolved relative to the folder of the executing assembly, not the working directory.
		/// </summary>
		public const string FileReaderDllName = "Processing.FileReader.Main.CLR.x64.dll";
		private static object SyncContext									= false;
		/// <summary>
		/// Overwritten by every CreateItem call with the dispatcher of the calling thread.
		/// </summary>
		private static Dispatcher? gDispatcher								= null;
		/// <summary>
		/// Set once by Initialize. The constructor is private, so this is the only instance.
		/// </summary>
		private static TranscoderService? gInstance							= null;

		#endregion

		#region | Constructors |

		private TranscoderService( )
		{
		}

		#endregion

		#region | ITranscodingService Implementation |

		/// <summary>
		/// Always sets result to null and returns false.
		/// </summary>
		public bool					StartTranscoding			( string source, string destination, out IImportableItem? result )
		{
			result													= null;

			return false;
		}
		[Obsolete( "Not Implemented, Pleas use the 'CreateTranscoder' method instead" )]
		public void					CancelTranscoding			( ) { throw new NotSupportedException( ); }
		/// <summary>
		/// Returns null when the assembly cannot be loaded, the reader type is not found, or the
		/// created object is not a BaseMediaInfoReader. Otherwise the item is returned with only
		/// its two locations set. Its media fields are written when ProcessCompleted runs, so
		/// callers wait on wait_handle before reading them.
		/// </summary>
		public IImportableItem?		CreateTranscoder			( string source, string destination, bool force_copy, EventWaitHandle wait_handle )
		{
			// NOTE: Interface Implementation
			var		sourceLocation													= source;
			var		mediaInfoReader													= default( Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader );
			var		mediaInfoReaderType												= default( Type );
			try {
				var		asm = Assembly.GetExecutingAssembly();
				// Falls back to the default context when the executing assembly has no load
				// context of its own.
				var		loadContext = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext ( asm ) ?? System.Runtime.Loader.AssemblyLoadContext.Default;
				var		dllPath = Path.Combine ( Path.GetDirectoryName ( asm.Location ), FileReaderDllName );
				var		dll		= loadContext.LoadFromAssemblyPath ( dllPath );
				if ( dll != null ) {
					// With throwOnError false, a missing type gives null, and the method then
					// returns null.
					mediaInfoReaderType		= dll.GetType ( "Processing.FileReader.Main.CLR.MediaInfoReader", throwOnError: false, ignoreCase: true );
				}
			} catch {
				mediaInfoReaderType		= null ;
			}
			if ( mediaInfoReaderType != null ) {
				mediaInfoReader			= Activator.CreateInstance ( mediaInfoReaderType, new object[] { sourceLocation } ) as Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader;
			}
			if ( mediaInfoReader != null ) {
				var		item				= new ImportItemConfiguration
											{
												FileLocation			= source,
												TargetLocation			= destination
											};

				// Copies the reader's results into the item. ClipDuration is set to the full
				// duration here.
				mediaInfoReader.ProcessCompleted	+= ( s, e ) =>
				{
					if						( s is not Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader reader ) { return; }

					item.IsClip					= reader.IsClip;
					item.IsProRes				= reader.IsProRes;
					item.HasAlpha				= reader.HasAlpha;
					item.IsAudio				= reader.IsAudio;

					item.IsMov					= reader.IsMov;
					item.IsSHQ					= reader.IsSHQ;

					item.Framerate				= reader.Framerate;
					item.FullDuration			= reader.Duration;
					item.FrameWidth				= reader.Width;
					item.FrameHeight			= reader.Height;

					item.ClipDuration			= reader.Duration;

					// Unless force_copy is set, an SHQ MOV file gets its source path as its
					// target.
					if						( !force_copy )
					{
						if					( item.IsMov && item.IsSHQ )
						{
							item.TargetLocation		= sourceLocation;
						}
					}

					// Any failure from Set is ignored.
					try { wait_handle.Set ( ); } catch { }
				};
				mediaInfoReader.Process( );

				// Also signals right after Process returns when the reader already reports audio
				// or a positive height, so the waiter does not depend only on the event. Setting
				// an already-set handle has no further effect.
				if						( mediaInfoReader.IsAudio || mediaInfoReader.Height > 0 )
				{
					try { wait_handle.Set ( ); } catch { }
				}

				return item;
			}

			return null;
		}
		/// <summary>
		/// Returns a LongRunning task, which gets its own thread. The task builds the reader with
		/// the path and true, and returns the item once Process returns, whether or not
		/// ProcessCompleted has run.
		/// </summary>
		private Task<IImportableItem> CreateItem			( string source, string desitination )
		{
			gDispatcher												= Dispatcher.CurrentDispatcher;

			var		item											= new ImportItemConfiguration
																	{
																		FileLocation			= source,
																		TargetLocation			= desitination
																	};

			return Task.Factory.StartNew< IImportableItem > ( ( ImportableItem ) =>
			{
				var			item									= ImportableItem as ImportItemConfiguration;
				if			( item != null && !string.IsNullOrEmpty ( item.FileLocation ) )
				{
					var		fileReader								= default( Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader );
					var		fileReaderType							= default( Type );
					try {
						var		asm = Assembly.GetExecutingAssembly();
						var		loadContext = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext ( asm ) ?? System.Runtime.Loader.AssemblyLoadContext.Default;
						var		dllPath = Path.Combine ( Path.GetDirectoryName ( asm.Location ), FileReaderDllName );
						var		dll		= loadContext.LoadFromAssemblyPath ( dllPath );
						if ( dll != null ) {
							fileReaderType		= dll.GetType ( "Processing.FileReader.Main.CLR.MediaInfoReader", throwOnError: false, ignoreCase: true );
						}
					} catch {
						fileReaderType		= null ;
					}
					if ( fileReaderType != null ) {
						fileReader						= Activator.CreateInstance ( fileReaderType, item.FileLocation, true ) as Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader;
					}
					if			( fileReader != null )
					{
						fileReader.ProcessCompleted						+= ( s, e ) =>
						{
							if												( s is not Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader reader ) { return; }

							var		start								= item.Inpoint;
							var		end									= item.Outpoint;

							item.IsClip										= reader.IsClip;
							item.IsProRes									= reader.IsProRes;
							item.HasAlpha									= reader.HasAlpha;
							item.IsAudio									= reader.IsAudio;

							item.IsMov										= reader.IsMov;
							item.IsSHQ										= reader.IsSHQ;

							item.Framerate									= reader.Framerate;
							item.FullDuration								= reader.Duration;
							item.FrameWidth									= reader.Width;
							item.FrameHeight								= reader.Height;

							// Clips use Outpoint minus Inpoint when that range is valid. For
							// example, in 2.0 and out 5.5 give 3.5. An outpoint of 0 or one before
							// the inpoint falls back to the reader's duration.
							item.ClipDuration								= !item.IsClip ? reader.Duration : ( end >= start && end > 0.0 ? ( end - start ) : reader.Duration );

							// Unlike CreateTranscoder, there is no force_copy override here.
							if												( item.IsMov && item.IsSHQ )
							{
								item.TargetLocation							= source;
							}
						};
						fileReader.Process ( );
					}
				}

				return item;
			}, item, TaskCreationOptions.LongRunning );
		}

		#endregion

		#region | Methods |

		public static void			Initialize					( )
		{
			// Later calls return without doing anything.
			if						( gInstance != null ) { return; }

			gInstance				= new( );
			ServiceResolver.Register< ITranscodingService >( gInstance );
		}

		#endregion
	}
}
