/*
 * Lets a user browse the USB drives attached to a FlexDual surface and download one file from them
 * into the session's media folders. Incoming drive XML set through AttachedUSBsXML goes through
 * SetupXElement and FillCurrentNodes into CurrentNodeList. UpdateMediaDisplay draws that list as a
 * title line plus a three-row scrolling window on a 40-character, four-line LCD, and the move,
 * paste and follow-preview buttons navigate it while DDRMediaMode is Plus. Choosing a file sends
 * getfile; BuildFileBlockSequence then pulls blocks one at a time through GetBlocksAsync, which
 * requests each block and waits for it in XmlBlocks. It writes the blocks to disk, and after the
 * last block it hands the file to a DDR and calls CloseFileTransfer. IsTransferring, Cts and the
 * one-slot FixedQueue semaphore are shared by these paths: the flag blocks navigation and the
 * normal display while a download runs, and CloseFileTransfer restores all three.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using FrameWork.Win32Utilities;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    public class MediaHandler : IDisposable
    {
	   /// <summary>
	   /// Files listed by FillCurrentNodes must report a size above zero and at most this many
	   /// bytes (25 × 1024 × 1024); a file whose size attribute is missing or unparsable is listed
	   /// anyway.
	   /// </summary>
	   public const long FILE_SIZE_LIMIT = 26_214_400;
	   public const int FixedQueueSize = 1;

	   /// <summary>
	   /// Row offsets from CurrentIndex for LCD rows two to four, so three list entries are visible
	   /// at once.
	   /// </summary>
	   public const int SecondLine = 0;
	   public const int ThirdLine = 1;
	   public const int FourthLine = 2;
	   public event EventHandler DisplayDDRMediaUSBMode;

	   private FlexDual _flexDual;
	   private XElement _attachedUSBsXML;
	   /// <summary>
	   /// Holds (block number, hex text) pairs for GetBlocksAsync to take; this class only drains
	   /// it and never adds to it.
	   /// </summary>
	   private BlockingCollection<(int, string)> _xmlBlocks;
	   public string CurrentPath { get; set; }
	   bool _setupCalledAlready;
	   public bool IsTransferring { get; set; }
	   /// <summary>
	   /// Null when the XML holds no flex_drive element, false for exactly one drive, and true for
	   /// two or more; UpdateMediaDisplay uses null to show the not-detected message.
	   /// </summary>
	   bool? _moreThanOneUSBdumbDrive;
	   private int _currentIndex;
	   private int _selectionIndex;
	   private int _sectorSize;
	   public List<int> SectorSizeList { get; set; } = new List<int>
			 { 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576, 2097152, 4194304 };


	   public FileStream MediaHanderFileStream
	   {
		  get => _fileStream;
		  set => _fileStream = value;
	   }

	   public BufferedStream MediaHandlerBufferedStream
	   {
		  get => _bufferedStream;
		  set => _bufferedStream = value;
	   }

	   static int? _previousPct;
	   FileStream _fileStream;
	   BufferedStream _bufferedStream;
	   bool isDisposed;
	   CancellationTokenSource _cts;
	   SemaphoreSlim _semaphore;

	   public CancellationTokenSource Cts
	   {
		  get => _cts;
		  set => _cts = value;
	   }

	   public SemaphoreSlim FixedQueue
	   {
		  get => _semaphore;
		  set => _semaphore = value;
	   }

	   ArrayList goodStillExtensions;
	   ArrayList goodVideoExtensions;
	   ArrayList goodAudioExtensions;

	   public ArrayList GoodStillExtensions => goodStillExtensions;
	   public ArrayList GoodVideoExtensions => goodVideoExtensions;
	   public ArrayList GoodAudioExtensions => goodAudioExtensions;
	   public List<(string, XElement)> CurrentNodeList { get; set; } = new();

	   public int SectorSize
	   {
		  get => _sectorSize;
		  set
		  {
			 if (_sectorSize != value)
			 {
				_sectorSize = value;
				// Only a real change is stored in the session, under a key built from the surface
				// ID.
				SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexDual.SurfaceID}_sector_size", value.ToString());
			 }
		  }
	   }

	   public int SelectionIndex
	   {
		  get => _selectionIndex;
		  set
		  {
			 if (_selectionIndex != value)
			 {
				// Out-of-range values are ignored, so MOVE < at entry 0 does nothing. The window
				// scrolls by one row: with CurrentIndex 0, moving the selection from 2 to 3 gives
				// 3 > 2 + 0, so CurrentIndex becomes 1 and rows show entries 1–3. Going back from
				// 1 to 0 gives 0 < 1, so CurrentIndex returns to 0.
				if (value >= 0 && value < CurrentNodeList.Count)
				{
				    _selectionIndex = value;

				    if (_selectionIndex < CurrentIndex)
					   CurrentIndex -= 1;
				    else if (_selectionIndex > FourthLine + CurrentIndex)
					   CurrentIndex += 1;

				    UpdateMediaDisplay();
				}
			 }
		  }
	   }

	   public int CurrentIndex
	   {
		  get => _currentIndex;
		  set
		  {
			 // Rejects out-of-range values, so on an empty list the window stays at 0.
			 if (_currentIndex != value && value >= 0 && value < CurrentNodeList.Count)
				_currentIndex = value;
		  }
	   }

	   public XElement AttachedUSBsXML
	   {
		  get => _attachedUSBsXML;
		  set
		  {
			 // During a transfer, a report with no flex_drive children is not stored, so the tree
			 // being browsed survives it. Otherwise any value that differs from the stored one
			 // replaces it.
			 var chkTransfer = (IsTransferring ? value.Elements("flex_drive").Count() > 0 : true);
			 if (chkTransfer)
			    if (!ControlsHelper.IsXElementDeepEqual(_attachedUSBsXML, value))
				    _attachedUSBsXML = value;

			 // Runs on every assignment, even when the value was rejected. The display refresh it
			 // schedules fires 3333 ms later, after ResetCounters has already moved the selection
			 // to the top.
			 SetupXElement(_attachedUSBsXML);
			 ResetCounters();
		  }
	   }

	   public BlockingCollection<(int, string)> XmlBlocks
	   {
		  get => _xmlBlocks;
	   }

	   public XElement CurrentNodeXML { get; set; }

	   public MediaHandler(FlexDual Flexdual)
	   {
		  _flexDual = Flexdual;
		  _flexDual.DDRMediaModeChanged += _flexDual_DDRMediaModeChanged;
		  DisplayDDRMediaUSBMode += MediaHandler_DisplayDDRMediaUSBMode;

		  // A ConcurrentQueue backing keeps blocks in arrival order for TakeAsync.
		  _xmlBlocks = new BlockingCollection<(int, string)>(new ConcurrentQueue<(int, string)>());

		  _cts = new CancellationTokenSource();
		  // One slot, so GetBlocksAsync never has more than one getblock request outstanding.
		  _semaphore = new SemaphoreSlim(FixedQueueSize, FixedQueueSize);

		  SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
	   }

	   private void OnTCHDExit(object sender, EventArgs args)
	   {
		  // Tells the surface to close its open file before the token is cancelled. Cancelling
		  // ends any pending semaphore wait, block take or write in a running download.
		  if (IsTransferring)
		  {
			 ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.closefile, 0, null);
		  }

		  _cts.Cancel();
	   }

	   #region IDisposable implemntation

	   public void Dispose()
	   {
		  Dispose(true);
		  GC.SuppressFinalize(this);
	   }

	   protected virtual void Dispose(bool disposing)
	   {
		  if (isDisposed)
			 return;

		  // Only the explicit Dispose path touches the managed streams, queue, token source and
		  // semaphore; the finalizer passes false and releases nothing.
		  if (disposing)
		  {
			 _xmlBlocks?.Dispose();
			 _bufferedStream?.Dispose();
			 _fileStream?.Dispose();
			 _cts?.Dispose();
			 _semaphore?.Dispose();
		  }

		  isDisposed = true;
	   }

	   ~MediaHandler()
	   {
		  Dispose(false);
	   }

	   #endregion IDisposable implementation

	   #region Setup Routines

	   public void Setup()
	   {
		  // The body runs once per instance. BuildFileBlockSequence reads the three extension
		  // lists loaded here to choose a folder, so Setup must run before a download.
		  if (!_setupCalledAlready)
		  {
			 goodStillExtensions = ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.GStill);
			 goodVideoExtensions = ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.GVideo);
			 goodAudioExtensions = ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.GAudio);


			 string sectorSize = "";

			 // With the empty value this branch takes SectorSizeList entry 3, 32768, and writes
			 // the field directly, so the session attribute in SectorSize's setter is not written.
			 if (string.IsNullOrEmpty(sectorSize))
				_sectorSize = SectorSizeList.ElementAt(3);
			 else
				_sectorSize = int.Parse(sectorSize);

			 var mover = _flexDual.SurfaceCntrlLoader.GetBtnCS("mover");
			 if (mover != null)
			 {
				// Removing before adding keeps exactly one subscription per button.
				mover.ButtonPressedChanged -= BtnMoveR_ButtonPressedChanged;
				mover.ButtonPressedChanged += BtnMoveR_ButtonPressedChanged;
			 }

			 var movel = _flexDual.SurfaceCntrlLoader.GetBtnCS("movel");
			 if (movel != null)
			 {
				movel.ButtonPressedChanged -= BtnMoveL_ButtonPressedChanged;
				movel.ButtonPressedChanged += BtnMoveL_ButtonPressedChanged;
			 }

			 var paste = _flexDual.SurfaceCntrlLoader.GetBtnCS("paste");
			 if (paste != null)
			 {
				paste.ButtonPressedChanged -= BtnPaste_ButtonPressedChanged;
				paste.ButtonPressedChanged += BtnPaste_ButtonPressedChanged;
			 }

			 var followPreviewBtn = _flexDual.SurfaceCntrlLoader.GetBtnCS("ddr_follow_preview");
			 if (followPreviewBtn != null)
			 {
				followPreviewBtn.ButtonPressedChanged -= BtnDdrFollowPreview_ButtonPressedChanged;
				followPreviewBtn.ButtonPressedChanged += BtnDdrFollowPreview_ButtonPressedChanged;
			 }
		  }

		  _setupCalledAlready = true;
	   }

	   #endregion

	   #region Events

	   void BtnDdrFollowPreview_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
	   {
		  if (_flexDual.DDRMediaMode == SurfaceModes.Plus && !IsTransferring)
		  {
			 // The Count check also stops an empty list, where 0 < 0 is false.
			 if (e.ItemChanged.IsBtnPressed && SelectionIndex < CurrentNodeList.Count)
			 {
				// A non-null XElement marks a drive or folder, and the code descends into it.
				// Files were stored with null by FillCurrentNodes and take the download branch.
				if (CurrentNodeList[SelectionIndex].Item2 != null)
				{
				    ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.lcdclear, _flexDual.LcdMediaDisplayBlock.ID, string.Empty);

				    CurrentNodeXML = CurrentNodeList[SelectionIndex].Item2;
				    FillCurrentNodes();
				    ResetCounters();
				    UpdateMediaDisplay();
				}
				else
				{
				    // Drops blocks left over from any earlier transfer before a new file is
				    // requested.
				    while (XmlBlocks.TryTake(out _)) { }
				    // CurrentPath comes from the title built in UpdateMediaDisplay. For
				    // "USB1/Clips/" and "a.mp4" this yields "/USB1/Clips/a.mp4". For "USB1" a
				    // separator is added, giving "/USB1/a.mp4".
				    var file = $"{Path.AltDirectorySeparatorChar}{CurrentPath}{(CurrentPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()) ? "" : Path.AltDirectorySeparatorChar.ToString())}{CurrentNodeList[SelectionIndex].Item1}";
				    Trace.WriteLine(file);
				    ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.getfile, 0, (object)file);
				}
			 }

			 _flexDual.BtnColourScheme.UpdateMediaPlayerPlus();
		  }
	   }

	   void BtnPaste_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
	   {
		  if (_flexDual.DDRMediaMode == SurfaceModes.Plus && !IsTransferring)
		  {
			 if (e.ItemChanged.IsBtnPressed)
			 {
				// At the top node Parent is null and the same node is refilled. With a single
				// drive, climbing to flex_drives goes through SetupXElement, which puts
				// CurrentNodeXML back on that drive.
				if (CurrentNodeXML.Parent != null)
				{
				    CurrentNodeXML = CurrentNodeXML.Parent;
				}

				FillCurrentNodes();
				ResetCounters();
				UpdateMediaDisplay();
			 }
			 _flexDual.BtnColourScheme.UpdateMediaPlayerPlus();
		  }
	   }

	   void BtnMoveL_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
	   {
		  if (_flexDual.DDRMediaMode == SurfaceModes.Plus && !IsTransferring)
		  {
			 // The step is bounded and scrolled by the SelectionIndex setter.
			 if (e.ItemChanged.IsBtnPressed)
				SelectionIndex -= 1;
			 _flexDual.BtnColourScheme.UpdateMediaPlayerPlus();
		  }
	   }

	   void BtnMoveR_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
	   {
		  if (_flexDual.DDRMediaMode == SurfaceModes.Plus && !IsTransferring)
		  {
			 if (e.ItemChanged.IsBtnPressed)
				SelectionIndex += 1;
			 _flexDual.BtnColourScheme.UpdateMediaPlayerPlus();
		  }
	   }
	   #endregion

	   #region Event Invokers

	   public void OnDisplayDDRMediaUSBModeChanged() => DisplayDDRMediaUSBMode?.Invoke(null, EventArgs.Empty);

	   #endregion

	   #region Event Handlers

	   void _flexDual_DDRMediaModeChanged(object sender, FlexDual.DdrMediaModeArgs e)
	   {
		  // A double click during a download aborts it, and in Plus mode it rebuilds the tree at
		  // once instead of after the usual delay.
		  if (e.double_clicked && IsTransferring)
		  {
			 CloseFileTransfer(_flexDual);
			 if (_flexDual.DDRMediaMode == SurfaceModes.Plus)
				SetupXElement(_attachedUSBsXML, false);
			 ResetCounters();
			 return;
		  }

		  if (_flexDual.DDRMediaMode == SurfaceModes.Plus)
		  {
			 ButtonCS btn = _flexDual.SurfaceCntrlLoader.GetBtnCS("plus");
			 if (btn != null)
				btn.ShouldPulse = false;

			 // Asks the surface for its directory listing; the reply is expected to arrive through
			 // AttachedUSBsXML, which redraws the list about 3.3 s later.
			 ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.getdir, 0, null);
			 lock (ProcessOutgoingMsgs.objLock)
			 {
				const int Line0 = 1, Line1 = 2, Line2 = 3, Line3 = 4;
				// These line numbers are 1-based. Line one is set in the block but is not sent as
				// its own message; the lcdclear sent next blanks the screen instead.
				_flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line0, string.Empty.PadCenter(40));
				ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.lcdclear, _flexDual.LcdMediaDisplayBlock.ID, string.Empty);
				_flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line1, "MOVE < and MOVE > to NAVIGATE".PadCenter(40));
				ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.lcdline2, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line1));
				_flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line2, "PASTE TO GO BACK, FOLLW PREV TO ENTER".PadCenter(40));
				ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.lcdline3, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line2));
				_flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line3, string.Empty.PadCenter(40));
				ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.lcdline4, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line3));
				ProcessOutgoingMsgs.FinishProcessOutgoingMessage(_flexDual, false);
				_flexDual.BtnColourScheme.UpdateMediaPlayerPlus();
			 }
		  }
		  else
		  {
			 ButtonCS btn = _flexDual.SurfaceCntrlLoader.GetBtnCS("plus");
			 if (btn != null)
			 {
				// Leaving Plus mode does not stop a download; the plus button pulses to show one
				// is still running.
				if (IsTransferring)
				    btn.ShouldPulse = true;
			 }

			 ButtonCS followPreviewBtn = _flexDual.SurfaceCntrlLoader.GetBtnCS("ddr_follow_preview");
			 if (followPreviewBtn != null)
			 {
				// Outside Plus mode the button goes back to a toggle that shows the follow-preview
				// state.
				followPreviewBtn.TreatAsButton = false;
				followPreviewBtn.IsToggled = _flexDual.IsDdrFollowPreview;
				_flexDual.BtnColourScheme.UpdateMediaPlayer();
			 }
		  }
	   }

	   void MediaHandler_DisplayDDRMediaUSBMode(object sender, EventArgs e) => UpdateMediaDisplay();

	   #endregion

	   void UpdateMediaDisplay()
	   {
		  // While a download runs, the LCD belongs to the progress screen drawn by Transefering.
		  if (IsTransferring)
			 return;

		  if (_flexDual.DDRMediaMode == SurfaceModes.Plus)
		  {
			 ProcessOutgoingMsgs.ProcessOutgoingMessage(_flexDual, ProcessOutgoingMsgs.MsgType.lcdclear, _flexDual.LcdMediaDisplayBlock.ID, string.Empty);
			 lock (ProcessOutgoingMsgs.objLock)
			 {
				const int Line1 = 1, Line2 = 2, Line3 = 3, Line4 = 4;
				const ProcessOutgoingMsgs.MsgType Line1Msg = ProcessOutgoingMsgs.MsgType.lcdline1;
				const ProcessOutgoingMsgs.MsgType Line2Msg = ProcessOutgoingMsgs.MsgType.lcdline2;
				const ProcessOutgoingMsgs.MsgType Line3Msg = ProcessOutgoingMsgs.MsgType.lcdline3;
				const ProcessOutgoingMsgs.MsgType Line4Msg = ProcessOutgoingMsgs.MsgType.lcdline4;

				var title = string.Empty;
				if (_moreThanOneUSBdumbDrive.HasValue)
				{
				    // Only the multi-drive root has the title "root"; with one drive,
				    // SetupXElement has already stepped into that drive.
				    if (CurrentNodeXML.Name.LocalName.FastEquals("flex_drives") && _moreThanOneUSBdumbDrive.Value)
				    {
					   title = "root";
				    }
				    else
				    {
					   var sb = new StringBuilder();
					   var tempParent = CurrentNodeXML;
					   var stringList = new List<string>();

					   // Climbs from the current node, collecting name attributes up to
					   // flex_drives or to a node without a name. The drive node's own name is
					   // included, and folder names are raw, without the brackets shown in the
					   // list.
					   do
					   {
						  if (tempParent.Attribute("name") == null)
							 break;

						  stringList.Add(tempParent.Attribute("name").Value);
						  tempParent = tempParent.Parent;
					   } while (tempParent != null && tempParent.Name.LocalName.FastNotEquals("flex_drives"));

					   stringList.Reverse();

					   // A separator follows every part when there are two or more. Names Media,
					   // Clips, USB1 reverse to "USB1/Clips/Media/", while a lone "USB1" stays as
					   // it is.
					   foreach (var text in stringList)
						  sb.Append(text).Append(stringList.Count > 1 ? Path.AltDirectorySeparatorChar.ToString() : "");

					   title = CurrentPath = sb.ToString();
				    }
				}
				else
				{
				    title = "Thumbdrive not detected.";
				    // With no drive detected, after 3333 ms the plus button is untoggled and the
				    // surface returns to Default mode, which raises the mode-change handler again.
				    Task.Delay(3333).ContinueWith(_ =>
				    {
					   var btn = _flexDual.SurfaceCntrlLoader.GetBtnCS("plus");
					   if (btn != null)
					   {
						  if (btn.IsToggled)
							 btn.IsToggled = false;
						  _flexDual.DDRMediaMode = SurfaceModes.Default;
						  _flexDual.OnDDRMediaModeChanged(false);
					   }
				    }).ConfigureAwait(false);
				}
				_flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line1, string.Concat(title.PadRight(40)));
				ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, Line1Msg, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line1));
				{
				    var sb = new StringBuilder();
				    {
					   // The three rows show entries CurrentIndex, +1 and +2, with ">" on the
					   // selected one and blanks past the end of the list; all four lines go out
					   // in one batch at FinishProcessOutgoingMessage.
					   var tempIndex = CurrentIndex;
					   if (_moreThanOneUSBdumbDrive.HasValue && tempIndex < CurrentNodeList.Count)
					   {
						  sb.Append((tempIndex == SelectionIndex) ? ">" : " ");
						  sb.Append(CurrentNodeList[tempIndex].Item1);
					   }
					   _flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line2, sb.ToString().PadRight(40));
					   ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, Line2Msg, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line2));

					   var sb1 = new StringBuilder();
					   {
						  var tempIndex1 = ThirdLine + CurrentIndex;
						  if (_moreThanOneUSBdumbDrive.HasValue && tempIndex1 < CurrentNodeList.Count)
						  {
							 sb1.Append((tempIndex1 == SelectionIndex) ? ">" : " ");
							 sb1.Append(CurrentNodeList[tempIndex1].Item1);
						  }
						  _flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line3, sb1.ToString().PadRight(40));
						  ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, Line3Msg, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line3));

						  var sb2 = new StringBuilder();
						  {
							 var tempIndex2 = FourthLine + CurrentIndex;
							 if (_moreThanOneUSBdumbDrive.HasValue && tempIndex2 < CurrentNodeList.Count)
							 {
								sb2.Append((tempIndex2 == SelectionIndex) ? ">" : " ");
								sb2.Append(CurrentNodeList[tempIndex2].Item1);
							 }
							 _flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line4, sb2.ToString().PadRight(40));
							 ProcessOutgoingMsgs.BuildProcessOutgoingMessage(_flexDual, Line4Msg, _flexDual.LcdMediaDisplayBlock.ID, _flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line4));

							 ProcessOutgoingMsgs.FinishProcessOutgoingMessage(_flexDual, false);
						  }
					   }
				    }
				}
			 }
		  }
		  else
		  {
			 // Outside Plus mode the LCD is handed back by triggering a reset shortcut instead of
			 // being drawn here.
			 var eventArgs = new ShortcutEventArgs
			 {
				ShortcutName = $"flexdual_media_lcd_info_reset",
				IsLogged = false
			 };
			 Shortcuts.GetShortcuts().TriggerShortcut(eventArgs.ShortcutName, eventArgs);
			 ButtonCS btn = _flexDual.SurfaceCntrlLoader.GetBtnCS("plus");
			 if (btn != null)
				btn.ShouldPulse = IsTransferring ? true : false;
		  }
	   }

	   void SetupXElement(XElement xe, bool delay = true)
	   {
		  // Counts flex_drive children to set the tri-state flag. When there are none,
		  // CurrentNodeXML and CurrentNodeList keep their old contents.
		  _moreThanOneUSBdumbDrive = (xe.Elements("flex_drive").Count() != 0) ? xe.Elements("flex_drive").Count() > 1 : null;

		  if (_moreThanOneUSBdumbDrive.HasValue)
		  {
			 if (_moreThanOneUSBdumbDrive.Value)
			 {
				CurrentNodeXML = xe;
				CurrentNodeList.Clear();
				// Every child element is listed by its name attribute, not only flex_drive ones.
				foreach (XElement order in xe.Elements())
				    CurrentNodeList.Add(new(order.Attribute("name").Value, order));
			 }
			 else
			 {
				// With a single drive the root level is skipped and its contents are listed
				// directly.
				CurrentNodeXML = xe.Element("flex_drive");
				FillCurrentNodes();
			 }
		  }

		  // The default delay of 3333 ms defers the redraw to a background continuation; passing
		  // false redraws on the calling thread.
		  if (delay)
		  {
			 Task.Delay(3333).ContinueWith(_ => { OnDisplayDDRMediaUSBModeChanged(); }).ConfigureAwait(false);
		  }
		  else
			 OnDisplayDDRMediaUSBModeChanged();
	   }

	   void FillCurrentNodes()
	   {
		  CurrentNodeList.Clear();
		  // At the drives root the list is rebuilt by SetupXElement, which also schedules a
		  // delayed redraw.
		  if (CurrentNodeXML.Name.LocalName.FastEquals("flex_drives"))
		  {
			 SetupXElement(CurrentNodeXML);
		  }
		  else
		  {
			 var subDirList = new List<(string, XElement)>();
			 var fileList = new List<string>();
			 foreach (XElement element in CurrentNodeXML.Elements())
			 {
				if (element.Name.LocalName.FastEquals("file"))
				{
				    // Files without an extension, such as "README", are never listed.
				    var extension = Path.GetExtension(element.Attribute("name").Value);
				    if (extension != null && !string.IsNullOrEmpty(extension))
				    {
					   // A size of "0" or 30000000 excludes the file, while a missing size
					   // attribute makes TryParse fail and the file is kept.
					   if (long.TryParse(element.Attribute("size")?.Value, out var size))
					   {
						  if (size > 0 && size <= FILE_SIZE_LIMIT)
							 fileList.Add(element.Attribute("name").Value);
					   }
					   else
					   {
						  fileList.Add(element.Attribute("name").Value);
					   }
				    }
				}
				else if (element.Name.LocalName.FastEquals("subdirectory") && element.Attribute("name").Value.FastNotEquals("System Volume Information"))
				{
				    // Folders are shown in brackets and always listed before files; "System Volume
				    // Information" is hidden.
				    subDirList.Add(new($"[{element.Attribute("name").Value}]", element));
				}
			 }
			 // The null XElement stored for files is what the follow-preview handler uses to tell
			 // a file from a folder.
			 foreach (var t in subDirList)
				CurrentNodeList.Add(t);
			 foreach (var t in fileList)
				CurrentNodeList.Add(new(t, null));
		  }
	   }

	   void ResetCounters()
	   {
		  // Writes the fields directly, bypassing the setters' range checks and redraw.
		  _selectionIndex = 0;
		  _currentIndex = 0;
	   }

	   public static async Task BuildFileBlockSequence(FlexDual flexdual, string file, long size, int blocks, int block_size)
	   {
		  // Set first, so the navigation buttons and UpdateMediaDisplay stay inactive for the
		  // whole download.
		  flexdual.TheMediaHandler.IsTransferring = true;

		  await foreach ((int block, string text) data in GetBlocksAsync(flexdual, blocks).ConfigureAwait(false))
		  {
			 MediaHandler.Transefering(flexdual, file, data.block, blocks);

			 // Block 0 opens the target: <media folder><session>/Stills, Clips or
			 // Sounds/Received/<name>, picked by matching the extension against the lists loaded
			 // in Setup.
			 if (data.block == 0)
			 {
				var path = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Media);
				var sessionName = SessionHandler.GetSessionHandler().GetSessionName();
				var fileName = file.Split('/').Last();
				var FileExt = Path.GetExtension(fileName);
				StringBuilder fullpath = new StringBuilder();

				if (flexdual.TheMediaHandler.GoodStillExtensions.OfType<string>().Any(ext => ext.FastEquals(FileExt, true)))
				{
				    fullpath.Append(path);
				    fullpath.Append($"{sessionName}").Append(Path.DirectorySeparatorChar);
				    fullpath.Append("Stills").Append(Path.DirectorySeparatorChar);
				    fullpath.Append("Received").Append(Path.DirectorySeparatorChar);
				    fullpath.Append($"{fileName}");
				}
				else if (flexdual.TheMediaHandler.GoodVideoExtensions.OfType<string>().Any(ext => ext.FastEquals(FileExt, true)))
				{
				    fullpath.Append(path);
				    fullpath.Append($"{sessionName}").Append(Path.DirectorySeparatorChar);
				    fullpath.Append("Clips").Append(Path.DirectorySeparatorChar);
				    fullpath.Append("Received").Append(Path.DirectorySeparatorChar);
				    fullpath.Append($"{fileName}");
				}
				else if (flexdual.TheMediaHandler.GoodAudioExtensions.OfType<string>().Any(ext => ext.FastEquals(FileExt, true)))
				{
				    fullpath.Append(path);
				    fullpath.Append($"{sessionName}").Append(Path.DirectorySeparatorChar);
				    fullpath.Append("Sounds").Append(Path.DirectorySeparatorChar);
				    fullpath.Append("Received").Append(Path.DirectorySeparatorChar);
				    fullpath.Append($"{fileName}");
				}

				// An extension in none of the three lists leaves the path empty, so no stream is
				// opened and the blocks are fetched but not written.
				if (!string.IsNullOrEmpty(fullpath.ToString()))
				{
				    try
				    {
					   var fInfo = new FileInfo(fullpath.ToString());
					   fInfo.Directory.Create();

					   // FileMode.Create overwrites an existing file of that name; both the
					   // FileStream buffer and the BufferedStream use block_size.
					   flexdual.TheMediaHandler.MediaHanderFileStream = new FileStream(fullpath.ToString(), FileMode.Create, FileAccess.Write, FileShare.None, block_size, true);
					   flexdual.TheMediaHandler.MediaHandlerBufferedStream = new BufferedStream(flexdual.TheMediaHandler.MediaHanderFileStream, block_size);
				    }
				    catch (Exception e)
				    {
					   FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{flexdual.SurfaceID}:{"CREATE.FILE.Excetion"}:{e.Message}", "FlexCS");
					   Trace.WriteLine($"{flexdual.SurfaceID}:{"CREATE.FILE.Excetion"}:{e.Message}");
					   CloseFileTransfer(flexdual);
				    }
				}
			 }

			 // Writes run only while both streams exist, so a failed open or an earlier close
			 // skips them.
			 if (flexdual.TheMediaHandler.MediaHanderFileStream != null && flexdual.TheMediaHandler.MediaHandlerBufferedStream != null)
				try
				{
				    // Each block is converted from hex, written and flushed before the next block
				    // is requested; a bad hex string throws into the general catch, which closes
				    // the transfer.
				    byte[] data1 = ConvertHexToByteArray(data.text);
				    await flexdual.TheMediaHandler.MediaHandlerBufferedStream.WriteAsync(data1, flexdual.TheMediaHandler.Cts.Token).ConfigureAwait(false);
				    await flexdual.TheMediaHandler.MediaHandlerBufferedStream.FlushAsync(flexdual.TheMediaHandler.Cts.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException e) when (e.CancellationToken == flexdual.TheMediaHandler.Cts.Token)
				{
				    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{flexdual.SurfaceID}:{"CREATE.FILE.CANCELED.Excetion"}:{e.Message}", "FlexCS");
				    Trace.WriteLine($"{flexdual.SurfaceID}:{"CREATE.FILE.CANCELED.Excetion"}:{e.Message}");
				    CloseFileTransfer(flexdual);
				}
				catch (Exception e)
				{
				    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{flexdual.SurfaceID}:{"CREATE.FILE.Excetion"}:{e.Message}", "FlexCS");
				    Trace.WriteLine($"{flexdual.SurfaceID}:{"CREATE.FILE.Excetion"}:{e.Message}");
				    CloseFileTransfer(flexdual);
				}


			 // Only the block numbered blocks − 1 finishes the download; the check uses the number
			 // carried in the data, not a loop count.
			 if (data.block + 1 == blocks)
			 {
				if (flexdual.TheMediaHandler.MediaHanderFileStream != null)
				{
				    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{flexdual.SurfaceID}:{"CREATED.FILE"}:{flexdual.TheMediaHandler.MediaHanderFileStream.Name}", "FlexCS");
				    Trace.WriteLineIf(flexdual.TheMediaHandler.MediaHanderFileStream != null, $"{flexdual.SurfaceID}:{"CREATED.FILE"}:{flexdual.TheMediaHandler.MediaHanderFileStream.Name}");
				}
				string ddr = string.Empty;
				// Picks the target DDR name from TheDDrDelegate's flags, using a column ID for
				// ddr3 or ddr4 when present. The three shortcuts run inside the loop on each pass
				// where ddr is non-empty and a file stream exists.
				foreach (var (ddrDelegate, index) in flexdual.TheDDrDelegate.DeconstructFlags().Select((x, i) => (x, i)))
				{
				    if (flexdual.TheDDrDelegate.HasFlag(ddrDelegate))
				    {
					   var enumString = ddrDelegate;
					   ddr = enumString.ToString();
				    }
				    else if (flexdual.TheDDrDelegate.HasFlag(DDRDelegates.ddr3))
				    {
					   var enumString = ColumnList.GetColumnList().GetColumnByName("ddr3")?.Id ?? ColumnList.GetColumnList().GetColumnByName("gfx1")?.Id;
					   ddr = enumString;
				    }
				    else if (flexdual.TheDDrDelegate.HasFlag(DDRDelegates.ddr4))
				    {
					   var enumString = ColumnList.GetColumnList().GetColumnByName("ddr4")?.Id ?? ColumnList.GetColumnList().GetColumnByName("gfx2")?.Id;
					   ddr = enumString;
				    }

				    if (!string.IsNullOrEmpty(ddr))
				    {
					   if (flexdual.TheMediaHandler.MediaHanderFileStream != null)
					   {
						  var ddrUpdateEventArgs = new ShortcutEventArgs
						  {
							 ShortcutName = $"request_filebrowser_update",
							 IsLogged = false
						  };
						  var ddrComboFileSelect = new ShortcutEventArgs
						  {
							 Value = "1",
							 IsLogged = false
						  };
						  var ddr1AddClipEventArgs = new ShortcutEventArgs
						  {
							 IsLogged = false
						  };

						  // Refreshes the file browser, then selects clips on the chosen DDR, then
						  // adds the received file by its full path.
						  Shortcuts.GetShortcuts().TriggerShortcut(ddrUpdateEventArgs.ShortcutName, ddrUpdateEventArgs);


						  ddrComboFileSelect.ShortcutName = $"{ddr}_select_clips";
						  Shortcuts.GetShortcuts().TriggerShortcut(ddrComboFileSelect.ShortcutName, ddrComboFileSelect);

						  ddr1AddClipEventArgs.ShortcutName = $"{ddr}_add_clips";
						  ddr1AddClipEventArgs.Value = flexdual.TheMediaHandler.MediaHanderFileStream.Name;
						  Shortcuts.GetShortcuts().TriggerShortcut(ddr1AddClipEventArgs.ShortcutName, ddr1AddClipEventArgs);
					   }
				    }
				}
				// Runs even when no file was written, so the transfer state is always cleared
				// after the last block.
				MediaHandler.CloseFileTransfer(flexdual);
			 }
		  }
	   }

	   public static void CloseFileTransfer(FlexDual flexdual)
	   {
		  // Cancelling first releases any pending semaphore wait or block take before the streams
		  // are closed.
		  flexdual.TheMediaHandler.Cts.Cancel();
		  ProcessOutgoingMsgs.ProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.closefile, 0, null);

		  if (flexdual.TheMediaHandler.MediaHandlerBufferedStream != null)
			 flexdual.TheMediaHandler.MediaHandlerBufferedStream.Close();
		  flexdual.TheMediaHandler.MediaHandlerBufferedStream = null;

		  if (flexdual.TheMediaHandler.MediaHanderFileStream != null)
			 flexdual.TheMediaHandler.MediaHanderFileStream.Close();
		  flexdual.TheMediaHandler.MediaHanderFileStream = null;

		  // Cancel was called above, so TryReset returns false here and a fresh source always
		  // replaces the cancelled one.
		  if (!flexdual.TheMediaHandler.Cts.TryReset())
		  {
			 flexdual.TheMediaHandler.Cts.Dispose();
			 flexdual.TheMediaHandler.Cts = new CancellationTokenSource();
		  }

		  // Stale blocks are drained and the semaphore slot is returned, so the next download
		  // starts with an empty queue and one free slot.
		  while (flexdual.TheMediaHandler.XmlBlocks.TryTake(out _)) { }
		  while (flexdual.TheMediaHandler.FixedQueue.CurrentCount == 0)
			 flexdual.TheMediaHandler.FixedQueue.Release();

		  // In Plus mode the list is refilled from the current node and the selection returns to
		  // the top.
		  if (flexdual.DDRMediaMode == SurfaceModes.Plus)
		  {
			 ProcessOutgoingMsgs.ProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.lcdclear, flexdual.LcdMediaDisplayBlock.ID, string.Empty);
			 flexdual.TheMediaHandler.FillCurrentNodes();
			 flexdual.TheMediaHandler.ResetCounters();
		  }

		  // Must be cleared before UpdateMediaDisplay, which returns early while a transfer is
		  // flagged.
		  flexdual.TheMediaHandler.IsTransferring = false;
		  if (flexdual.DDRMediaMode == SurfaceModes.Plus)
			 flexdual.TheMediaHandler.UpdateMediaDisplay();

		  var btn = flexdual.SurfaceCntrlLoader.GetBtnCS("plus");
		  if (btn != null)
			 btn.ShouldPulse = false;
		  // Cleared so the next download's first percentage is always drawn.
		  _previousPct = null;
	   }

	   static async IAsyncEnumerable<(int, string)> GetBlocksAsync(FlexDual flexdual, int blocks)
	   {
		  // Requests blocks in order 0 to blocks − 1; with blocks of 0 nothing is requested and
		  // the caller's loop ends at once.
		  var fixedQueue = Enumerable.Range(0, blocks)
							.GetEnumerator();

		  while (fixedQueue.MoveNext())
		  {
			 int index = fixedQueue.Current;

			 // Waiting for the single slot keeps one request in flight. Cancelling Cts ends this
			 // wait with an OperationCanceledException.
			 await flexdual.TheMediaHandler.FixedQueue.WaitAsync(flexdual.TheMediaHandler.Cts.Token).ConfigureAwait(false);

			 ProcessOutgoingMsgs.ProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.getblock, 0, index);

			 // The yielded tuple is whatever arrives next in XmlBlocks, so its block number comes
			 // from the reply rather than from index.
			 var b = await flexdual.TheMediaHandler.XmlBlocks.TakeAsync(flexdual.TheMediaHandler.Cts.Token, 10).ConfigureAwait(false);

			 flexdual.TheMediaHandler.FixedQueue.Release();

			 yield return b;
		  }
	   }

	   public static byte[] ConvertHexToByteArray(ReadOnlySpan<char> input)
	   {
		  // Two hex characters make one byte, so "0AFF" gives { 0x0A, 0xFF }; odd-length or
		  // non-hex input throws FormatException.
		  return Convert.FromHexString(input);
	   }

	   public static void Transefering(FlexDual flexdual, string file, int block, int blocks)
	   {
		  if (flexdual.DDRMediaMode == SurfaceModes.Plus)
		  {
			 lock (ProcessOutgoingMsgs.objLock)
			 {
				const int Line0 = 1, Line1 = 2, Line2 = 3, Line3 = 4;
				// Rounds up. With 3 blocks, blocks 0, 1 and 2 give 34, 67 and 100. With 1000
				// blocks, blocks 0 to 9 all give 1, so the screen is redrawn only about every
				// tenth block.
				var percentComplete = (int)Math.Ceiling((double)(block + 1) / blocks * 100);

				// _previousPct is static, so it is shared by every MediaHandler instance.
				if (_previousPct == null || _previousPct != percentComplete)
				{
				    flexdual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line0, string.Empty.PadCenter(40));

				    // The first block clears the LCD instead of sending line one, and it logs a
				    // start time.
				    if (block == 0)
				    {
					   ProcessOutgoingMsgs.ProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.lcdclear, flexdual.LcdMediaDisplayBlock.ID, string.Empty);

					   FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"startTime->{DateTime.Now.ToString()}:file->{file}:block->{block}:blockSize->{blocks}", "FlexCSXFer");
				    }
				    else
				    {
					   ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.lcdline1, flexdual.LcdMediaDisplayBlock.ID, flexdual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line0));
				    }

				    flexdual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line1, ("Uploading File: " + file.Split('/').Last()).PadCenter(40));

				    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.lcdline2, flexdual.LcdMediaDisplayBlock.ID, flexdual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line1));
				    flexdual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line2, ("Upload Percentage " + percentComplete.ToString() + "%").PadCenter(40));

				    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.lcdline3, flexdual.LcdMediaDisplayBlock.ID, flexdual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line2));

				    flexdual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(Line3, string.Empty.PadCenter(40));

				    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexdual, ProcessOutgoingMsgs.MsgType.lcdline4, flexdual.LcdMediaDisplayBlock.ID, flexdual.LcdMediaDisplayBlock.GetFullStringByLineNum(Line3));

				    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(flexdual, false);

				    _previousPct = percentComplete;
				}

				// The last block resets the stored percentage and logs the end time.
				if (block + 1 == blocks)
				{
				    _previousPct = null;
				    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"endTime->{DateTime.Now.ToString()}:file->{file}:block->{block}:blockSize->{blocks}", "FlexCSXFer");
				}
			 }
		  }
	   }
    }
}
