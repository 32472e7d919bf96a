/*
 * Runs the transcoder executable that sits beside the application as a hidden child process and
 * reports percentage progress parsed from its standard output. Start passes caller-built
 * arguments, while CreatePreview builds its own arguments from a source file. Both methods block
 * the calling thread until the process exits and return true only for exit code 0. Both also share
 * the single _Process field, so an instance runs one process at a time, and a call made while one
 * is running returns false. Stop kills the running process, which lets the waiting loop in the
 * pending call finish.
 */
using System; using System.Diagnostics; using System.IO; using System.Threading; using System.Threading.Tasks; using Components.UI.Config; 


namespace Modules.UI.Importing
{
	public sealed class Transcoder
	{
		private Object				SyncObject					= new();
		/// <summary>
		/// The one child process shared by Start, CreatePreview, Stop and IsRunning. It is null
		/// until the first run and replaced by each new run.
		/// </summary>
		private Process				? _Process					= null;
		public bool					IsRunning					=> (_Process != null && !_Process.HasExited);
		/// <summary>
		/// In Start this only decides whether a missing executable raises a notification. In
		/// CreatePreview it selects how progress lines are parsed.
		/// </summary>
		public bool					IsProRes					{ get; set; }
		public Transcoder			( bool isProRes = false )
		{
			IsProRes				= isProRes;
		}
		/// <summary>
		/// Blocks until the transcoder exits. Returns false if a process is still running, if the
		/// executable is missing, or if any exception is thrown, because the catch below turns
		/// every failure into false.
		/// </summary>
		public bool 				Start						( string args, Action<double>? progressCallback, ProcessPriorityClass priority = ProcessPriorityClass.BelowNormal )
		{
			Boolean					result						= false;
			if					( _Process == null || _Process.HasExited )
			{
				try
				{

					string			transcoderLocation			= GetTranscoderLocation( );
					var				currentDirectory			= new DirectoryInfo( Path.GetFullPath( AppDomain.CurrentDomain.BaseDirectory ) );
					if				( File.Exists( transcoderLocation ) )
					{
						// UseShellExecute must be false for standard output to be redirected, and
						// the progress events depend on that redirected output.
						var			processStartInfo			= new ProcessStartInfo ( transcoderLocation, args )
																	{
																		CreateNoWindow					= true,
																		RedirectStandardOutput			= true,
																		UseShellExecute					= false,
																		WindowStyle						= ProcessWindowStyle.Hidden
																	};
						// Captured by the output handler so that repeated identical values reach
						// the callback only once.
						var			lastProgress				= 0d;
						_Process							= new ( )
						{
							StartInfo				= processStartInfo
						};
						if			( progressCallback != null )
						{
							_Process.EnableRaisingEvents		= true;
							// Strips the brackets and percent sign and parses the rest. For
							// example, "[42.5%]" becomes "42.5" and reports 42.5. Lines that do
							// not parse are ignored.
							_Process.OutputDataReceived += ( sender, dataArgs ) =>
							{
								ExceptionLogger.PerformActionAndLogExceptions
								(
									newOutputData =>
									{
										// Data is null once the output stream closes.
										if			( !string.IsNullOrEmpty( newOutputData ) )
										{
											var		progress						= 0.0;
											if		(
														double.TryParse( newOutputData.Replace( "[", "" ).Replace( "%]", "" ), out progress ) &&
														lastProgress != progress
													)
											{
												progressCallback ( progress );
												lastProgress		= progress;
											}
										}
									},
									dataArgs.Data
								);
							};
						}
						_Process.Start( );
						// PriorityClass can only be set after Start, because it needs a live
						// process handle.
						_Process.PriorityClass					= priority;
						// Without this call no OutputDataReceived events are raised.
						_Process.BeginOutputReadLine( );
						// Polls every 100 ms on the caller's thread. A Stop call from another
						// thread ends the wait.
						while						( _Process != null && !_Process.HasExited ) { Thread.Sleep( 100 ); }
						result								= ( _Process.ExitCode == 0 );
					}
					else
					{
						if			( IsProRes )
						{
							// The notification is shown only for ProRes runs started from a base
							// directory named Release or Debug.
							if		( ( currentDirectory.Name == "Release" || currentDirectory.Name == "Debug" ) )
							{
								NotificationSystem.Instance.AddMessage( "Unable to Find QTConverter.x86.exe, Did you build Win32 version?", PriorityLevel.High, isModal: false, displayInNLE: false );
							}
						}

						result							= false;
					}
				}
				catch ( Exception ex )
				{
					var			error					= ex.Message;
				}
			}

			return result;
		}
		/// <summary>
		/// Writes a preview next to the source. For example, "C:\a\clip.mov" produces
		/// "C:\a\clip.mov.preview", and both paths are quoted so spaces survive. Returns false for
		/// an empty or missing file, or while a process is running.
		/// </summary>
		public bool					CreatePreview				( string fileLocation, Action<double>? progressCallback, ProcessPriorityClass priority = ProcessPriorityClass.BelowNormal )
		{
			var						result					= false;
			if						( ( _Process != null && !_Process.HasExited ) || string.IsNullOrEmpty( fileLocation ) || !File.Exists( fileLocation ) )
			{
				return result;
			}

			try
			{
				var					transcoderLocation		= GetTranscoderLocation( );
				if					( File.Exists( transcoderLocation ) )
				{
					var				processStartInfo		= new ProcessStartInfo ( transcoderLocation, $"\"{fileLocation}\" \"{fileLocation}.preview\"" )
															{
																CreateNoWindow					= true,
																RedirectStandardOutput			= true,
																UseShellExecute					= false,
																WindowStyle						= ProcessWindowStyle.Hidden
															};
					var				lastProgress			= 0.0;
					_Process									= new ( )
					{
						StartInfo				= processStartInfo
					};
					if				( progressCallback != null )
					{
						_Process.EnableRaisingEvents		= true;
						_Process.OutputDataReceived += ( sender, dataArgs ) =>
						{
							ExceptionLogger.PerformActionAndLogExceptions
							(
								newOutputData =>
								{
									if	( !string.IsNullOrEmpty( newOutputData ) )
									{
										Double		progress		= 0.0;
										// Non-ProRes output is parsed as a whole line.
										if			( !IsProRes )
										{
											if		(
														double.TryParse( newOutputData.Replace( "[", "" ).Replace( "%]", "" ), out progress ) &&
														lastProgress != progress
													)
											{
												// The callback runs on a task so that a slow
												// callback does not hold up output reading.
												// lastProgress is updated straight away.
												Task.Run ( ( ) => { progressCallback( progress ); } ).ContinueWith ( progressCallback.EndInvoke );
												lastProgress	= progress;
											}
										}
										else
										{
											// ProRes lines carry extra text, so only the first
											// space-separated token is parsed. For example, "[37%]
											// frame 120" gives "[37%]", which gives 37.
											if		(
														double.TryParse( newOutputData.Split ( ' ' )[ 0 ].Replace( "[", "" ).Replace( "%]", "" ), out progress ) &&
														lastProgress != progress
													)
											{
												Task.Run ( ( ) => { progressCallback( progress ); } ).ContinueWith ( progressCallback.EndInvoke );
												lastProgress	= progress;
											}
										}
									}
								},
								dataArgs.Data
							);
						};
					}

					_Process.Start( );
					_Process.PriorityClass						= priority;
					_Process.BeginOutputReadLine( );
					while							( _Process != null && !_Process.HasExited ) { Thread.Sleep( 100 ); }
					result									= ( _Process.ExitCode == 0 );
				}
				else
				{
					result									= false;
				}
			}
			catch ( Exception ex )
			{
				var				error					= ex.Message;
			}

			return result;
		}
		/// <summary>
		/// Kills the running process and waits for it to exit. Any exception, such as the process
		/// exiting between the check and Kill, is ignored.
		/// </summary>
		public void					Stop						( )
		{
			if						( _Process != null && !_Process.HasExited )
			{
				try
				{
					_Process.Kill( );
					_Process.WaitForExit( );
				}
				catch { }
			}
		}
		/// <summary>
		/// A pointer size of 8 bytes selects "Application.Transcoder.x64.exe", and any other size
		/// selects the x86 file. The name is appended to the base directory, and GetFullPath
		/// resolves the "./" segment.
		/// </summary>
		private string				GetTranscoderLocation		( )
		{
			var							result					= string.Empty;
			var							currentDirectory		= new DirectoryInfo( Path.GetFullPath( AppDomain.CurrentDomain.BaseDirectory ) );
			result												= $"./Application.Transcoder.{( IntPtr.Size == 8 ? "x64" : "x86" )}.exe";

			return Path.GetFullPath( AppDomain.CurrentDomain.BaseDirectory + result );
		}
	}
}
