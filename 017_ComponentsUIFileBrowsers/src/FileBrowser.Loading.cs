/*
 * Builds and refreshes the per-category file lists that the browser shows under expanders, both
 * for the "Recent" session entries and for scanned folder trees. AddSessionRecordings and
 * AddSessionGrabs create a CatTVINameFilesPerExpander entry when none exists, hand it to
 * BakGrndProgressChanged on the dispatcher, and fill its list boxes when that view is selected.
 * The two collection-changed handlers take the first added FileIconSource and, on the dispatcher,
 * either merge it into the matching expander list or, on Reset, clear every list.
 * ProcessFoldersThread drains the _processFolders queue, and GetFilesPerFolder starts one
 * ProcessPathAsync task per source folder, which walks the top folder and up to three levels of
 * subfolders, calling ProcessFilesAsync for each. Each entry's processing counter is incremented
 * before work starts and decremented as each part finishes, and AreWeClosingDownShop is checked
 * throughout so a shutdown stops the walk early.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using IWshRuntimeLibrary;
using Components.UI.WebBrowser;
using IOPath = System.IO.Path;
using StreamWriter = System.IO.StreamWriter;
using File = System.IO.File;
using System.Xaml;

namespace Components.UI.FileBrowsers
{
	/// <summary>
	/// Interaction logic for FileBrowser.xaml
	/// </summary>
	public partial class FileBrowser : ModalWindow, IDisposable
	{
		#region FileBrowser_Loaded Portion Methods

		/// <summary>
		/// Looks up the Clip entry for "Recent". If none is found, it builds one with two expander
		/// paths, _inProgress and _complete, marks it as processed, and posts it to
		/// BakGrndProgressChanged with progress -1 at Send priority, the highest dispatcher
		/// priority.
		/// </summary>
		private void AddSessionRecordings()
		{
			CatTVINameFilesPerExpander CTNFPE = null;
			if (!GetPreviousCTFPEifExist(DirectoryProperties.ShortcutType.Clip, "Recent", out CTNFPE, true))
			{
				CTNFPE = new CatTVINameFilesPerExpander();
				CTNFPE.TheCat = DirectoryProperties.ShortcutType.Clip;
				CTNFPE.InitDir = "Recent";
				CTNFPE.ProcessedAlready = true;
				CTNFPE.SideBarItemPath = "Recent";
				CTNFPE.AddFilePath(_inProgress);
				CTNFPE.AddFilePath(_complete);
				Dispatcher.BeginInvoke(
					() => BakGrndProgressChanged(null, new ProgressChangedEventArgs(-1, CTNFPE)),
					System.Windows.Threading.DispatcherPriority.Send
					);
			}
			// The list boxes are filled only while the Clip category's Recent folder is on screen:
			// index 0 shows in-progress files and index 1 shows completed ones. Invoke waits for
			// the UI thread to run each call, and a TaskCanceledException from the dispatcher is
			// ignored.
			if (CurrentCategory == DirectoryProperties.ShortcutType.Clip && ControlsHelper.FastEquals(UserHandlerFolder, "Recent"))
			{
				try
				{
					Dispatcher.Invoke(() => ShowExpanderListBox(0, _inProgress, CTNFPE), System.Windows.Threading.DispatcherPriority.Normal, _cancellationWBToken.Token);
					Dispatcher.Invoke(() => ShowExpanderListBox(1, _complete, CTNFPE), System.Windows.Threading.DispatcherPriority.Normal, _cancellationWBToken.Token);

				}
				catch (TaskCanceledException)
				{
				}
			}
		}
		/// <summary>
		/// Follows the same pattern as AddSessionRecordings for the Still category, but with a
		/// single list box at index 0 keyed "Recent".
		/// </summary>
		private void AddSessionGrabs()
		{

			CatTVINameFilesPerExpander CTNFPE = null;
			if (!GetPreviousCTFPEifExist(DirectoryProperties.ShortcutType.Still, "Recent", out CTNFPE, true))
			{
				CTNFPE = new CatTVINameFilesPerExpander();
				CTNFPE.TheCat = DirectoryProperties.ShortcutType.Still;
				CTNFPE.InitDir = "Recent";
				CTNFPE.ProcessedAlready = true;
				CTNFPE.SideBarItemPath = "Recent";
				CTNFPE.AddFilePath("Recent");
				CTNFPE.AddFilePath("Recent");
				Dispatcher.BeginInvoke(
					() => BakGrndProgressChanged(null, new ProgressChangedEventArgs(-1, CTNFPE)),
					System.Windows.Threading.DispatcherPriority.Send
					);
			}
			if (CurrentCategory == DirectoryProperties.ShortcutType.Still && ControlsHelper.FastEquals(UserHandlerFolder, "Recent"))
			{
				try
				{
					Dispatcher.Invoke(() => ShowExpanderListBox(0, "Recent", CTNFPE), System.Windows.Threading.DispatcherPriority.Normal, _cancellationWBToken.Token);

				}
				catch (TaskCanceledException) { }
			}
		}

		/// <summary>
		/// Handling changes to the recent grabs
		/// Goals:
		/// 1. WBUS should be caching thumbnails
		/// 2. WBUS should be added sorted updated list
		/// 3. CTPE should be updated in regards to list of FileIconSource(thumb paths, filenames, filepaths)
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GrabsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			FileIconSource WBUS = null;
			string strWBusUriLocalPath = string.Empty;

			NotifyCollectionChangedAction NCCA = e.Action;
			// Only the first FileIconSource among the new items is handled. Its Filename becomes
			// the key path, which stays empty when NewItems is null (as on Reset) or holds no
			// FileIconSource.
			if (e.NewItems != null)
			{
				WBUS = e.NewItems.OfType<FileIconSource>().FirstOrDefault();
				strWBusUriLocalPath = (WBUS == null) ? string.Empty : WBUS.Filename;
			}

			CatTVINameFilesPerExpander CTNFPE = null;
			// Nothing happens unless the Still "Recent" entry already exists; AddSessionGrabs
			// creates that entry when it is missing.
			if (GetPreviousCTFPEifExist(DirectoryProperties.ShortcutType.Still, "Recent", out CTNFPE, true))
			{
				// While Recent stills are on screen, the list box is re-shown synchronously before
				// the new item is merged. The handler stops if shutdown began in the meantime.
				if (CurrentCategory == DirectoryProperties.ShortcutType.Still && ControlsHelper.FastEquals(UserHandlerFolder, "Recent"))
				{
					try
					{
						Dispatcher.Invoke(() => ShowExpanderListBox(0, "Recent", CTNFPE));
					}
					catch (TaskCanceledException) { }
					if (AreWeClosingDownShop())
						return;
				}
				// Does the merge: it records the path under "Recent" in TheFilesPerExpander, then
				// adds the item to the sorted observable list. The add is skipped if the list is
				// disposed or already holds a file with the same name by FastEquals, so repeated
				// notifications don't duplicate rows.
				Action<CatTVINameFilesPerExpander, string, FileIconSource> ActionMe = new((ctnfpe, strWBUSUriLocalPath, wBus) =>
				{
					if (AreWeClosingDownShop())
						return;
					var thisThreadid = Thread.CurrentThread;
					var startUpThread = StartupThread;

					CheckIfRecording(strWBUSUriLocalPath, wBus);

					ctnfpe.TheFilesPerExpander.AddOrUpdateList("Recent", strWBUSUriLocalPath);
					ThreadSafeObservableCollection<FileIconSource> WBUSList = ctnfpe.TheWBUSListPerExpander["Recent"];
					if (!WBUSList.IsDisposed && !WBUSList.Any(Wbus => ControlsHelper.FastEquals(Wbus.Filename, wBus.Filename)))
					{
						WBUSList.AddSorted(wBus, _uiContext);
					}

				});

				// The rest runs later on the application dispatcher, with the entry, path, action
				// and item passed in as arguments. For an Add with a non-empty path, the merge
				// runs on a thread-pool task when the file's directory is a network path, so the
				// UI thread does not wait on the network. Local paths are merged directly on the
				// dispatcher thread. A Reset clears every path set and every undisposed item list
				// of the entry.
				Application.Current.Dispatcher.BeginInvoke((Action<CatTVINameFilesPerExpander, string, NotifyCollectionChangedAction, FileIconSource>)((ctfpE, strWBusUriLocalPath, NCCA, wBUs) =>
				{
					if (AreWeClosingDownShop())
						return;
					if (NCCA == NotifyCollectionChangedAction.Add && !string.IsNullOrEmpty(strWBusUriLocalPath))
					{
						if (PathIsNetworkPath(IOPath.GetDirectoryName(strWBusUriLocalPath)))
						{
							_ = Task.Run(() => ActionMe(ctfpE, strWBusUriLocalPath, wBUs)).ConfigureAwait(false);
						}
						else
						{
							ActionMe(ctfpE, strWBusUriLocalPath, wBUs);
						}
					}
					else if (NCCA == NotifyCollectionChangedAction.Reset)
					{
						CTNFPE.TheFilesPerExpander.Values.ForEach(hs => hs.Clear());
						CTNFPE.TheWBUSListPerExpander.Values.ForEach(wBUSL => { if (!wBUSL.IsDisposed) wBUSL.Clear(); });
					}

				}), new object[] { CTNFPE, strWBusUriLocalPath, NCCA, WBUS });
			}
		}
		/// <summary>
		/// Clip counterpart of GrabsCollectionChanged. Both list boxes are re-shown in one Invoke,
		/// and CheckIfRecording decides which expander receives the new file.
		/// </summary>
		private void RecordingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			FileIconSource WBUS = null;
			string strWBusUriLocalPath = string.Empty;

			NotifyCollectionChangedAction NCCA = e.Action;
			if (e.NewItems != null)
			{
				WBUS = e.NewItems.OfType<FileIconSource>().FirstOrDefault();
				strWBusUriLocalPath = (WBUS == null) ? string.Empty : WBUS.Filename;
			}

			
			CatTVINameFilesPerExpander CTNFPE = null;
			// Requires the Clip "Recent" entry to exist; AddSessionRecordings creates it when
			// missing.
			if (GetPreviousCTFPEifExist(DirectoryProperties.ShortcutType.Clip, "Recent", out CTNFPE, true))
			{
				if (CurrentCategory == DirectoryProperties.ShortcutType.Clip && ControlsHelper.FastEquals(UserHandlerFolder, "Recent"))
				{
					try
					{
						Dispatcher.Invoke(() =>
						{
							ShowExpanderListBox(0, _inProgress, CTNFPE);
							ShowExpanderListBox(1, _complete, CTNFPE);
						});
					}
					catch (TaskCanceledException) { }
					if (AreWeClosingDownShop())
						return;
				}
				Action<CatTVINameFilesPerExpander, string, FileIconSource> ActionMe = new((ctnfpe, strWBUSUriLocalPath, wBus) =>
				{
					
					if (AreWeClosingDownShop())
						return;
					var thisThreadid = Thread.CurrentThread;
					var startUpThread = StartupThread;

					// A file CheckIfRecording reports as recording goes under the _inProgress key
					// and list; any other file goes under _complete. Both branches apply the same
					// disposed and duplicate-name checks.
					if (CheckIfRecording(strWBUSUriLocalPath, wBus))
					{
						ctnfpe.TheFilesPerExpander.AddOrUpdateList(_inProgress, strWBUSUriLocalPath);
						ThreadSafeObservableCollection<FileIconSource> WBUSList = ctnfpe.TheWBUSListPerExpander[_inProgress];
						if (!WBUSList.IsDisposed && !WBUSList.Any(Wbus => ControlsHelper.FastEquals(Wbus.Filename, wBus.Filename)))
						{
							WBUSList.AddSorted(wBus, _uiContext);
						}
					}
					else
					{
						ctnfpe.TheFilesPerExpander.AddOrUpdateList(_complete, strWBUSUriLocalPath);
						ThreadSafeObservableCollection<FileIconSource> WBUSList = ctnfpe.TheWBUSListPerExpander[_complete];
						if (!WBUSList.IsDisposed && !WBUSList.Any(Wbus => ControlsHelper.FastEquals(Wbus.Filename, wBus.Filename)))
						{
							WBUSList.AddSorted(wBus, _uiContext);
						}
					}
				});

				Application.Current.Dispatcher.BeginInvoke((Action<CatTVINameFilesPerExpander, string, NotifyCollectionChangedAction, FileIconSource>)((ctfpE, strWBusUriLocalPath, NCCA, wBUs) =>
				{
					if (AreWeClosingDownShop())
						return;
					if (NCCA == NotifyCollectionChangedAction.Add && !string.IsNullOrEmpty(strWBusUriLocalPath))
					{
						if (PathIsNetworkPath(IOPath.GetDirectoryName(strWBusUriLocalPath)))
						{
							_ = Task.Run(() => ActionMe(ctfpE, strWBusUriLocalPath, wBUs)).ConfigureAwait(false);
						}
						else
						{
							ActionMe(ctfpE, strWBusUriLocalPath, wBUs);
						}
					}	
					else if (NCCA == NotifyCollectionChangedAction.Reset)
					{
						CTNFPE.TheFilesPerExpander.Values.ForEach(hs => hs.Clear());
						CTNFPE.TheWBUSListPerExpander.Values.ForEach(wBUSL => { if (!wBUSL.IsDisposed) wBUSL.Clear(); });
					}

				}), new object[] { CTNFPE, strWBusUriLocalPath, NCCA, WBUS });
			}
		}

		/// <summary>
		/// Long-lived consumer loop. GetConsumingEnumerable blocks until a ProcessFolder is queued.
		/// Cancelling the token or disposing the collection ends the loop silently, and any other
		/// exception is logged. Each folder is scanned with _tviExpCanTokenSrc's token rather than
		/// this loop's token, so scans can be cancelled without stopping the consumer.
		/// </summary>
		private void ProcessFoldersThread(CancellationToken token)
		{
			try
			{
				foreach (var pf in _processFolders.GetConsumingEnumerable(token))
				{
					if (AreWeClosingDownShop())
						break;
					GetFilesPerFolder(pf, _tviExpCanTokenSrc.Token);
				}
			}
			catch (OperationCanceledException) { }
			catch (ObjectDisposedException) { }
			catch (Exception ex)
			{
				ExceptionLogger.LogException(ex);
			}
		}
		private void GetFilesPerFolder(ProcessFolder PF, CancellationToken token)
		{

			// KV2Process's key is the category, Value.First is the tree view item name (with any
			// trailing backslash trimmed) and Value.Second is the list of source folders.
			var TVINL = PF.treeViewItemNameLevel;
			var KV2Process = PF.KV2Process;

			var TheCat = KV2Process.Key;
			var TreeViewItemName = KV2Process.Value.First.TrimIfEndsWith("\\");
			var SourceFolders = KV2Process.Value.Second;

			var allowedSubFoldernames = PF.AllowedSubFolderNames;

			var initialDirectories = SourceFolders.Count;
			// IsRecGrab needs the selected folder, the item name and SessionName all to match,
			// plus more than one source folder; IsMultiRecGrab needs only the folder count.
			// Example: with SessionName, UserHandlerFolder and the item all "S1" and 2 folders,
			// both are true; with 1 folder, both are false.
			bool IsRecGrab = ControlsHelper.FastEquals(UserHandlerFolder, TreeViewItemName) && ControlsHelper.FastEquals(TreeViewItemName, SessionName) && initialDirectories > 1 ? true : false;
			bool IsMultiRecGrab = initialDirectories > 1 ? true : false;
			// The EveryCamera or EveryScreen flag widens the extension list to the union of all
			// CategoryExtensions values; any other category uses only its own list.
			List<string> Categories = TheCat.HasFlag(DirectoryProperties.ShortcutType.EveryCamera) || TheCat.HasFlag(DirectoryProperties.ShortcutType.EveryScreen) ? CategoryExtensions.Values.SelectMany(t => t).ToList() : CategoryExtensions[TheCat];
			// True when TheCat is CurrentCategory and the selected folder matches the item name,
			// or the first source folder when the name is empty. It is also true when the name is
			// non-empty, a Still or Clip Recent folder is selected, and the item name equals
			// SessionName.
			bool YeahProcessFiles =
							(CurrentCategory != TheCat
							? false
							: (string.IsNullOrEmpty(TreeViewItemName)
								? ControlsHelper.FastEquals(UserHandlerFolder, SourceFolders.FirstOrDefault().TrimIfEndsWith("\\"))
								: ControlsHelper.FastEquals(UserHandlerFolder, TreeViewItemName))) ||
								((!string.IsNullOrEmpty(TreeViewItemName)
										? ((TheCat == DirectoryProperties.ShortcutType.Still && ControlsHelper.FastEquals(UserHandlerFolder, "Recent")) || (TheCat == DirectoryProperties.ShortcutType.Clip && ControlsHelper.FastEquals(UserHandlerFolder, "Recent")))
												? ControlsHelper.FastEquals(TreeViewItemName, SessionName)
												: false
										: false)
									);

			CatTVINameFilesPerExpander CTNFPE = new CatTVINameFilesPerExpander(), existingCTNFPE = null;
			CTNFPE.TheCat = TheCat;

			// For session scans, an existing entry listed under SessionName for the current
			// category is reused, so results collect in one place. Otherwise the new entry gets
			// SessionName as its sidebar path. InitDir becomes CaptureClips for Clip and
			// CaptureStills for any other category.
			if (IsRecGrab)
			{
				if (SyncMotherListItemAndCategory() && LookUpMotherListBySideBarItemPath != null)
				{
					if (LookUpMotherListBySideBarItemPath.Contains(SessionName))
					{
						existingCTNFPE = LookUpMotherListBySideBarItemPath[SessionName].FirstOrDefault(CCC => CCC.TheCat == CurrentCategory);
					}
				}
				if (existingCTNFPE == null)
				{
					CTNFPE.SideBarItemPath = SessionName;
				}
				else
				{
					CTNFPE = existingCTNFPE;
				}
				CTNFPE.InitDir = TheCat == DirectoryProperties.ShortcutType.Clip ? CaptureClips : CaptureStills;
			}
			else
			{
				// InitDir comes from the item name via OrDefault, with the first source folder as
				// the fallback argument.
				CTNFPE.InitDir = TreeViewItemName.OrDefault(SourceFolders.FirstOrDefault());
			}

			// Counter protocol: this method increments once up front and undoes it after all tasks
			// start, and each source folder adds one that ProcessPathAsync releases at its end.
			// Example: with 3 folders the counter goes +1, +3, -1 here, then -1 as each task
			// finishes.
			CTNFPE.IncrementProcessingCounter();

			foreach (string dirTOPLevel in SourceFolders)
			{
				if (AreWeClosingDownShop())
					break;

				if (AreWeClosingDownShop())
					break;

				CTNFPE.IncrementProcessingCounter();

				// Each task captures its own copies of these values.
				var tvinl = TVINL;
				var theCat = TheCat;
				var tvin = TreeViewItemName;
				var AllowedNames = allowedSubFoldernames;
				var isRecGrab = IsRecGrab;
				var ismultirecgrab = IsMultiRecGrab;
				var categories = Categories;
				var yeahProcessFiles = YeahProcessFiles;
				var ctnfpe = CTNFPE;
				var dirtopLevel = dirTOPLevel;
				try
				{
					// The tasks are fire-and-forget: this method returns once all are started, and
					// exceptions inside them are not observed here.
					_ = Task.Run(async () =>
					{
						await ProcessPathAsync(tvinl, theCat, tvin, AllowedNames, isRecGrab, ismultirecgrab, categories, yeahProcessFiles, ctnfpe, dirtopLevel, token);
					}, token).ConfigureAwait(false);
				}
				catch (OperationCanceledException) { }

			}

			if (AreWeClosingDownShop())
				return;
			CTNFPE.DecrementProcessingCounter();
			// Requests a sidebar selection deferred by SideBarSelectItemDefer milliseconds.
			_deferSideBarSelectItem.Defer(TimeSpan.FromMilliseconds(SideBarSelectItemDefer));
		}

		private async Task ProcessPathAsync(TreeViewItemNameLevel tvinl, DirectoryProperties.ShortcutType TheCat, string TreeViewItemName, List<string> allowedSubFoldernames, bool IsRecGrab, bool IsMultiRecGrab, List<string> Categories, bool YeahProcessFiles, CatTVINameFilesPerExpander CTNFPE, string dirTOPLevel, CancellationToken token)
		{
			if (AreWeClosingDownShop())
				return;
			if (Directory.Exists(dirTOPLevel))
			{
				if (AreWeClosingDownShop())
					return;
				var isRecGrabTopLevelFolderOnly = tvinl == TreeViewItemNameLevel.TopLevelFolderOnly && IsRecGrab;
				var topLevelFolderNameRequiresProcessingFiles = true;
				// Files directly in the top folder are collected when there is no allowed-name
				// list, when the folder ends with an allowed name, or when any path in
				// CustomRecordings, NewlyReceivedClips or NewlyReceivedStills starts with the
				// folder.
				if (allowedSubFoldernames != null && !allowedSubFoldernames.Any(allowed => dirTOPLevel.EndsWith(allowed)))
				{
					if (CustomRecordings == null || !CustomRecordings.Any(cust => cust.StartsWith(dirTOPLevel)))
					{
						if (NewlyReceivedClips == null || !NewlyReceivedClips.Any(newly => newly.StartsWith(dirTOPLevel)))
						{
							if (NewlyReceivedStills == null || !NewlyReceivedStills.Any(newly => newly.StartsWith(dirTOPLevel)))
							{
								topLevelFolderNameRequiresProcessingFiles = false;
							}
						}
					}
				}
				if (topLevelFolderNameRequiresProcessingFiles)
				{
					if (AreWeClosingDownShop())
						return;
					// ProcessFilesAsync returns the entry to keep using, which may be new or null.
					// Outside session scans, InitDir is pinned to this source folder.
					CTNFPE = await ProcessFilesAsync(TheCat, TreeViewItemName, Categories, YeahProcessFiles, CTNFPE, dirTOPLevel, dirTOPLevel, token);
					if (CTNFPE != null && !IsRecGrab)
						CTNFPE.InitDir = dirTOPLevel;
				}
				IEnumerable<DirectoryInfo> dirSUBLevel = null;
				var Success = false;

				// Subfolders are listed only for folders that are not ignorable, and the walk
				// continues only if ProcessDirectoriesAsync reports success.
				if (!IsIgnorable(dirTOPLevel))
				{
					var (success, directories) = await ProcessDirectoriesAsync(dirTOPLevel, token);
					if (success)
					{
						dirSUBLevel = directories;
						Success = true;
					}
				}

				if (Success && dirSUBLevel != null)
					foreach (var dir2ndLevel in dirSUBLevel.Select(di => di.FullName)) // 2nd level dir
					{
						// An ignorable entry is skipped, and its remaining siblings are still
						// walked.
						if (AreWeClosingDownShop())
							break;
						if (IsIgnorable(dir2ndLevel))
							continue;

						// In a single-folder scan, a subfolder ending in
						// SessionName\Clips\<allowed> for Clip, or SessionName\Stills\<allowed>
						// for Still, is neither scanned nor descended. For example, with
						// SessionName "S1" and allowed name "A", that is "...\S1\Clips\A".
						bool doWeProcessAndRecording = !IsMultiRecGrab && TheCat == DirectoryProperties.ShortcutType.Clip
									&& AllowedSessionSubFolderNames.Any(capinpstrm => dir2ndLevel.EndsWith(SessionName + @"\Clips\" + capinpstrm));
						bool doWeProcessAndGrabbing = !IsMultiRecGrab && TheCat == DirectoryProperties.ShortcutType.Still
									&& AllowedSessionSubFolderNames.Any(capinpstrm => dir2ndLevel.EndsWith(SessionName + @"\Stills\" + capinpstrm));

						if (AreWeClosingDownShop())
							break;
						if (!(doWeProcessAndRecording || doWeProcessAndGrabbing))
						{
							if (allowedSubFoldernames != null && !allowedSubFoldernames.Any(allowed => dir2ndLevel.EndsWith(allowed)))
								continue;
							// In TopAndSubLevelFolders mode each second-level folder gets its own
							// entry. The current entry is released, set to null so
							// ProcessFilesAsync starts a fresh one, and YeahProcessFiles is
							// recomputed against this subfolder when there is no item name.
							if (tvinl == TreeViewItemNameLevel.TopAndSubLevelFolders)
							{
								if (CTNFPE != null)
								{
									if (AreWeClosingDownShop())
										break;
									CTNFPE.DecrementProcessingCounter();
								}
								CTNFPE = null;
								YeahProcessFiles =
										CurrentCategory == TheCat
										&& (string.IsNullOrEmpty(TreeViewItemName)
											? ControlsHelper.FastEquals(UserHandlerFolder, dir2ndLevel)
											: ControlsHelper.FastEquals(UserHandlerFolder, TreeViewItemName));
							}

							if (AreWeClosingDownShop())
								break;
							CTNFPE = await ProcessFilesAsync(TheCat, TreeViewItemName, Categories, YeahProcessFiles, CTNFPE, dirTOPLevel, dir2ndLevel, token);

							if (CTNFPE != null)
							{
								// The fresh entry gets its own increment, which is balanced when
								// the next sibling releases it or at the end of this method.
								if (tvinl == TreeViewItemNameLevel.TopAndSubLevelFolders)
								{
									CTNFPE.IncrementProcessingCounter();
								}
								if (!IsRecGrab)
									CTNFPE.InitDir = dirTOPLevel;
							}

							// Deeper levels use the item name, falling back via OrDefault to this
							// second-level path, as the name passed to ProcessFilesAsync.
							var TheTreeViewItemName = TreeViewItemName.OrDefault(dir2ndLevel);
							// TopLevelFolderOnly stops here. Other modes descend two more levels,
							// with the same ignorable check and directory listing at each level.
							if (tvinl != TreeViewItemNameLevel.TopLevelFolderOnly)
							{
								if (AreWeClosingDownShop())
									break;
								IEnumerable<DirectoryInfo> dir3rdLevel = null;

								if (IsIgnorable(dir2ndLevel))
								{
									Success = false;
								}
								else
								{
									var (success, directories) = await ProcessDirectoriesAsync(dir2ndLevel, token);
									if (success)
									{
										dir3rdLevel = directories;
										Success = true;
									}
								}

								if (Success && dir3rdLevel != null)
									foreach (var dir3rdLevel1 in dir3rdLevel.Select(dir => dir.FullName)) // 3rd Level Dirs
									{
										if (AreWeClosingDownShop())
											break;
										if (IsIgnorable(dir3rdLevel1))
											continue;

										// The increment applies only when this call created the
										// entry, so each entry in sub-level mode is counted once.
										var was3rdLevelNull = CTNFPE == null;
										CTNFPE = await ProcessFilesAsync(TheCat, TheTreeViewItemName, Categories, YeahProcessFiles, CTNFPE, dirTOPLevel, dir3rdLevel1, token);

										if (CTNFPE != null)
										{
											if (was3rdLevelNull && tvinl == TreeViewItemNameLevel.TopAndSubLevelFolders)
											{
												CTNFPE.IncrementProcessingCounter();
											}
											if (!IsRecGrab)
												CTNFPE.InitDir = dirTOPLevel;
										}
										IEnumerable<DirectoryInfo> dir4thLevel = null;

										if (IsIgnorable(dir3rdLevel1))
										{
											Success = false;
										}
										else
										{
											var (success, directories) = await ProcessDirectoriesAsync(dir3rdLevel1, token);
											if (success)
											{
												dir4thLevel = directories;
												Success = true;
											}
										}

										if (Success && dir4thLevel != null)
											foreach (var dir in dir4thLevel.Select(dir => dir.FullName)) // 4th Level Dirs
											{
												if (AreWeClosingDownShop())
													break;
												if (IsIgnorable(dir))
													continue;

												var was4thLevelNull = CTNFPE == null;
												// Fourth-level folders are scanned for files but not
												// listed further, so the walk never goes deeper than
												// this.
												CTNFPE = await ProcessFilesAsync(TheCat, TheTreeViewItemName, Categories, YeahProcessFiles, CTNFPE, dirTOPLevel, dir, token);

												if (CTNFPE != null)
												{
													if (was4thLevelNull && tvinl == TreeViewItemNameLevel.TopAndSubLevelFolders)
													{
														CTNFPE.IncrementProcessingCounter();
													}
													if (!IsRecGrab)
														CTNFPE.InitDir = dirTOPLevel;
												}
											}
									}
							}
						}

					}
			}

			// Releases whichever entry is current at the end, matching the per-folder increment or
			// a sub-level increment. The release is skipped during shutdown.
			if (CTNFPE != null && !AreWeClosingDownShop())
				CTNFPE.DecrementProcessingCounter();
		}

		/// <summary>
		/// Yields one lazy EnumerateFiles sequence per directory, using "*.*" when the pattern is
		/// null or empty. No file is read until the caller enumerates a sequence.
		/// </summary>
		public static async IAsyncEnumerable<IEnumerable<FileInfo>>
			DirectoryEnumerateFilesAsync(IEnumerable<DirectoryInfo> directories, string searchPattern, SearchOption searchOption)
		{
			foreach (var directory in directories)
				yield return directory.EnumerateFiles(string.IsNullOrEmpty(searchPattern) ? "*.*" : searchPattern, searchOption);
		}
		/// <summary>
		/// Yields at most one pair, and only when the directory exists and the enumeration was
		/// created without an exception. If cancellation was already requested or the directory is
		/// missing, the sequence is empty. The Exists check runs on the thread pool under the
		/// token, so the caller's thread does not wait on it.
		/// </summary>
		public static async IAsyncEnumerable<(bool, IEnumerable<FileInfo>)>
			DirectoryEnumerateFilesAsync(DirectoryInfo directory, string searchPattern, SearchOption searchOption, [EnumeratorCancellation] CancellationToken token)
		{
			var success = false;
			if (!token.IsCancellationRequested)
			{
				IEnumerable<FileInfo> files = null;
				try
				{
					await Task.Run(() =>
					{
						success = directory.Exists;
					}, token);
					if (success)
						files = directory.EnumerateFiles(string.IsNullOrEmpty(searchPattern) ? "*.*" : searchPattern, searchOption);
				}
				catch (Exception e)
				{
					// On error, a visible FileExporterImporter window with its open button enabled
					// gets a message box and a logged exception (when file logging is on), and the
					// button is then disabled. Because of that check, the message appears only
					// once until the button is re-enabled. Otherwise the exception is swallowed
					// and nothing is yielded.
					var visWindow = Application.Current.Windows.OfType<FileExporterImporter>().FirstOrDefault(win => win.Visibility == Visibility.Visible);

					if (visWindow != null && visWindow.TheOpenButton != null && visWindow.TheOpenButton.IsEnabled)
					{
						MessageBox.Show("The reimportation process has encountered a difficulty. Please contact your administrator:" + System.Environment.NewLine + e.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
						if (ExceptionLogger.EnableExceptionFileLogger && !string.IsNullOrEmpty(e.Message))
						{
							ExceptionLogger.LogException(e);
						}
						visWindow.TheOpenButton.IsEnabled = false;
					}
				}
				if (success && files != null)
					yield return (success, files);
			}
		}
		#endregion
	}
}
