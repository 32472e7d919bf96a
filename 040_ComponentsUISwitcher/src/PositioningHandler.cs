extern alias LiveSetCompiler;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Entities;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.VideoControls;
using Framework.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using Access = FrameWork.Versions.CLR.Access;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Grid = System.Windows.Controls.Grid;
using LiveSetCompiler::Utilities.LiveSet.Compiler.CLR.Borders;

#nullable disable
namespace Components.UI.Switcher;

public abstract partial class PositioningHandler : Interfaces.Models.IPositioning, INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// Lowest z-index the ZIndex setter accepts; anything smaller is rejected there.
	/// </summary>
	public static int MIN_ZINDEX = -10;

	public static int MAX_ZINDEX = 10;

	/// <summary>
	/// Z-index reported while positioning is disabled and written back by ResetPositionAndCropData.
	/// </summary>
	public static int DEFAULT_ZINDEX = 0;

	private bool _keepAspectRatio = true;

	/// <summary>
	/// Stored transform values; their getters hide them behind neutral defaults while
	/// _isPositioningEnabled is false, so switching positioning off and on again brings them back
	/// unchanged.
	/// </summary>
	private PointF _position;

	private Rotation _rotation;

	private Scale _scale;

	/// <summary>
	/// Stored crop; the Crop getter hides it behind an all-zero crop while _isCropEnabled is false.
	/// </summary>
	private Crop _crop;

	private bool _isPositioningEnabled;

	private bool _isBorderEnabled;

	private bool _isCropEnabled;

	private bool _isApplyToCompsEnabled = true;

	private bool _isTrackingEnabled;

	private bool _isLockedToVirtualSet;

	private double _parallex;

	private int _zindex;

	private int _TrackingSource;

	private int _borderIndex;

	/// <summary>
	/// Backing field of IsPositioningStarted, true from the first KeepPreview until its timer
	/// lapses.
	/// </summary>
	private bool _PositioningStarted;

	/// <summary>
	/// True between BindToTrackingSource and UnbindFromTrackingSource, so a second bind adds no
	/// extra DDR subscription.
	/// </summary>
	private bool _sourceBound;

	/// <summary>
	/// Union of the change flags OnChange collects while _isSuppressingChanges is set; ApplyChanges
	/// raises them as one Changed event.
	/// </summary>
	private PositioningChangeType _suppressedChanges;

	private bool _isSuppressingChanges;

	/// <summary>
	/// While true, SendToMacro sends nothing, so compound operations can set many properties and
	/// send only their own single macro.
	/// </summary>
	private bool _suppressShortcuts;

	/// <summary>
	/// One-shot timer created by KeepPreview that ends the positioning session two seconds after
	/// the last edit.
	/// </summary>
	private Timer _waitForPositionEndTimer;

	private IShortcutProvider _view;

	private Components.UI.Shortcuts.Shortcuts _shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

	/// <summary>
	/// Static, so every instance shares one copy buffer: data copied from one row can be pasted
	/// into another.
	/// </summary>
	private static ArrayList PossitioningData = new ArrayList();

	//basic Events
	public event PropertyChangedEventHandler PropertyChanged;

	static PositioningHandler()
	{
		// Runs once, before the first instance is built, so every BorderPreset falls back to the
		// project's default border file.
		BorderPreset.DefaultBorderFilename = BorderProject.DefaultBorderFilename;
	}

	protected PositioningHandler(IShortcutProvider view)
	{
		// Unit scale is the neutral value; ScaleH, ScaleV and UncheckPositionEnabledIfAllAtDefault
		// all treat 1.0 as not scaled.
		_scale = new Scale
		{
			Horizontoal = 1.0,
			Vertical = 1.0
		};
		View = view;
		// A "Default" subfolder is appended to each shortcut directory; these subfolders are
		// searched for the built-in border files.
		string[] directories = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.ShortCuts).ToArray();
		for (int i = 0; i < directories.Length; i++)
		{
			directories[i] = Path.Combine(directories[i], "Default");
		}

		string[] defaultBorders = new string[3] { "Drop Shadow Soft.psdz", "Drop Shadow Hard.psdz", "Medium Black Rounded.psdz" };
		// For each default border, the first directory that holds the file wins and its full path
		// replaces the bare name; if no directory has it, the bare name stays. Example: if only
		// the second directory holds "Drop Shadow Hard.psdz", entry 1 becomes that full path while
		// the other two stay plain names.
		for (int j = 0; j < defaultBorders.Length; j++)
		{
			foreach (string path in directories)
			{
				string candidate = Path.Combine(path, defaultBorders[j]);
				if (File.Exists(candidate))
				{
					defaultBorders[j] = candidate;
					break;
				}
			}
		}

		// Builds three presets numbered 1 to 3 from the resolved names, with preset 1 selected to
		// match BorderIndex's initial value of 0; CopyPositionAndCropData indexes these three
		// directly.
		BorderPresets = Enumerable.Range(0, 3).Select(delegate(int i)
		{
			BorderPreset borderPreset = new BorderPreset
			{
				Number = i + 1
			};
			borderPreset.Filename = ((i < defaultBorders.Length) ? defaultBorders[i] : "");
			borderPreset.IsSelected = i == 0;
			borderPreset.Set += OpenBorderPreset;
            return borderPreset;
        }).ToArray();
	}

	~PositioningHandler()
	{
		// Passes false, so the timer branch in Dispose(bool) is skipped during finalization.
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		// The timer has already been released here, so the finalizer no longer needs to run.
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		// Releases the KeepPreview timer; nulling the field makes a later KeepPreview build a new
		// timer rather than reuse a disposed one.
		if (disposing && _waitForPositionEndTimer != null)
		{
			_waitForPositionEndTimer.Dispose();
			_waitForPositionEndTimer = null;
		}
	}

	public IShortcutProvider View
	{
		get
		{
			return _view;
		}
		// A null view is ignored and the previous one kept. When the view is a RowOptionsModel, a
		// replacement shortcuts service triggers RowOptModel_ShortcutsServiceChanged so the new
		// service receives the current state.
		private set
		{
			if (value != null)
			{
				_view = value;
				RowOptionsModel rowOptionsModel = _view as RowOptionsModel;
				if (rowOptionsModel != null)
				{
					rowOptionsModel.ShortcutsServiceChanged += RowOptModel_ShortcutsServiceChanged;
				}
			}
		}
	}

	public bool IsPositionAndCropEnabled
	{
		get
		{
			return IsPositioningEnabled || IsCropEnabled;
		}
		// Sends one "positioning_enable" macro for the combined switch, then holds
		// _suppressShortcuts across both setters so any SendToMacro reached while they run is
		// skipped. The comparison uses the OR of both flags: with positioning on and crop off,
		// setting true does nothing, while setting false turns both off.
		set
		{
			if (value != (IsPositioningEnabled || IsCropEnabled))
			{
				SendToMacro("positioning_enable", value);
				_suppressShortcuts = true;
				IsPositioningEnabled = value;
				IsCropEnabled = value;
				_suppressShortcuts = false;
				NotifyPropertyChange("IsPositionAndCropEnabled");
			}
		}
	}

	public bool IsPositioningEnabled
	{
		get
		{
			return _isPositioningEnabled;
		}
		set
		{
			// Switching positioning changes what the Position, Rotation, Scale and ZIndex getters
			// return, so Changed reports all of those flags at once.
			if (_isPositioningEnabled != value)
			{
				_isPositioningEnabled = value;
				NotifyPropertyChange("IsPositioningEnabled");
				OnChange(PositioningChangeType.Position | PositioningChangeType.Rotation | PositioningChangeType.Scale | PositioningChangeType.IsPositioningEnabled | PositioningChangeType.ZIndex);
				UpdateIndicator();
			}
		}
	}

	public PointF Position
	{
		get
		{
			// The stored position survives while positioning is disabled; callers see (0,0) until
			// it is enabled again.
			if (!_isPositioningEnabled)
			{
				return new PointF(0f, 0f);
			}
			return _position;
		}
		set
		{
			if (_position != value)
			{
				PointF position = _position;
				_position = value;
				// The shortcuts service gets the new state before PropertyChanged fires, and the
				// per-axis notifications are raised only for the axes that actually moved.
				if ((object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "position_x", (double)value.X);
					View.ShortcutsService.UpdateState(View, "position_y", (double)value.Y);
				}
				NotifyPropertyChange("Position");
				if (position.X != value.X)
				{
					NotifyPropertyChange("PositionX");
				}
				if (position.Y != value.Y)
				{
					NotifyPropertyChange("PositionY");
				}
				// Changed is raised only while positioning is enabled, because while it is
				// disabled consumers see (0,0) whatever the stored value.
				if (IsPositioningEnabled)
				{
					OnChange(PositioningChangeType.Position);
				}
				UpdateIndicator();
			}
		}
	}

	public float PositionX
	{
		get
		{
			// Reads the stored value even while positioning is disabled, unlike the Position
			// getter.
			return _position.X;
		}
		set
		{
			// Positioning is enabled before the assignment so that Position.Y then reads the
			// stored Y instead of 0. Example: disabled with stored (3,4), setting 2 enables
			// positioning and stores (2,4); setting 0 while disabled equals the reported 0 and
			// does nothing.
			if (Position.X != value)
			{
				if (value != 0f)
				{
					IsPositioningEnabled = true;
				}
				SendToMacro("position_x", value);
				Position = new PointF(value, Position.Y);
			}
		}
	}

	public float PositionY
	{
		get
		{
			return _position.Y;
		}
		set
		{
			if (Position.Y != value)
			{
				if (value != 0f)
				{
					IsPositioningEnabled = true;
				}
				SendToMacro("position_y", value);
				Position = new PointF(Position.X, value);
			}
		}
	}

	public Rotation Rotation
	{
		get
		{
			// While disabled the zero rotation is reported; the stored angles are kept.
			if (!_isPositioningEnabled)
			{
				return new Rotation
				{
					X = 0.0,
					Y = 0.0,
					Z = 0.0
				};
			}
			return _rotation;
		}
		set
		{
			if (!(_rotation == value))
			{
				Rotation rotation = _rotation;
				// Here the shortcut state is pushed before _rotation is replaced; the old value is
				// held in rotation so only axes that changed get their own notification.
				if ((object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "rotation_x", value.X);
					View.ShortcutsService.UpdateState(View, "rotation_y", value.Y);
					View.ShortcutsService.UpdateState(View, "rotation_z", value.Z);
				}
				_rotation = value;
				if (IsPositioningEnabled)
				{
					OnChange(PositioningChangeType.Rotation);
				}
				NotifyPropertyChange("Rotation");
				if (rotation.X != value.X)
				{
					NotifyPropertyChange("RotationX");
				}
				if (rotation.Y != value.Y)
				{
					NotifyPropertyChange("RotationY");
				}
				if (rotation.Z != value.Z)
				{
					NotifyPropertyChange("RotationZ");
				}
				UpdateIndicator();
			}
		}
	}

	public double RotationX
	{
		get
		{
			return _rotation.X;
		}
		set
		{
			// Compared against the reported rotation, which is zero while disabled; a nonzero
			// angle turns positioning on, so the other two axes are then read from storage.
			Rotation rotation = Rotation;
			if (rotation.X != value)
			{
				if (value != 0.0)
				{
					IsPositioningEnabled = true;
				}
				SendToMacro("rotation_x", value);
				Rotation = new Rotation
				{
					X = value,
					Y = Rotation.Y,
					Z = Rotation.Z
				};
			}
		}
	}

	public double RotationY
	{
		get
		{
			return _rotation.Y;
		}
		set
		{
			Rotation rotation = Rotation;
			if (rotation.Y != value)
			{
				if (value != 0.0)
				{
					IsPositioningEnabled = true;
				}
				SendToMacro("rotation_y", value);
				Rotation = new Rotation
				{
					X = Rotation.X,
					Y = value,
					Z = Rotation.Z
				};
			}
		}
	}

	public double RotationZ
	{
		get
		{
			return _rotation.Z;
		}
		set
		{
			Rotation rotation = Rotation;
			if (rotation.Z != value)
			{
				if (value != 0.0)
				{
					IsPositioningEnabled = true;
				}
				SendToMacro("rotation_z", value);
				Rotation = new Rotation
				{
					X = Rotation.X,
					Y = Rotation.Y,
					Z = value
				};
			}
		}
	}

	public Scale Scale
	{
		get
		{
			// Unit scale is reported while positioning is disabled; the stored scale is kept.
			if (!_isPositioningEnabled)
			{
				return new Scale
				{
					Horizontoal = 1.0,
					Vertical = 1.0
				};
			}
			return _scale;
		}
		set
		{
			if (!(_scale == value))
			{
				Scale scale = _scale;
				_scale = value;
				if ((object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "scale_x", value.Horizontoal);
					View.ShortcutsService.UpdateState(View, "scale_y", value.Vertical);
				}
				if (IsPositioningEnabled)
				{
					OnChange(PositioningChangeType.Scale);
				}
				NotifyPropertyChange("Scale");
				if (scale.Horizontoal != value.Horizontoal)
				{
					NotifyPropertyChange("ScaleH");
				}
				if (scale.Vertical != value.Vertical)
				{
					NotifyPropertyChange("ScaleV");
				}
				// Every scale change, including those made through ScaleH and ScaleV, sends one
				// "scale_all" macro carrying both axes as "x" and "y", the shape ScaleAllHandler
				// reads back.
				ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs
				{
					ShortcutName = "scale_all"
				};
				shortcutEventArgs.SetValue("x", value.Horizontoal);
				shortcutEventArgs.SetValue("y", value.Vertical);
				SendToMacro("scale_all", shortcutEventArgs);
				UpdateIndicator();
			}
		}
	}

	public double ScaleH
	{
		get
		{
			return _scale.Horizontoal;
		}
		set
		{
			Scale scale = Scale;
			if (scale.Horizontoal != value)
			{
				// Only a value other than the neutral 1.0 turns positioning on. No macro is sent
				// here because the Scale setter sends "scale_all".
				if (value != 1.0)
				{
					IsPositioningEnabled = true;
				}
				Scale = new Scale
				{
					Horizontoal = value,
					Vertical = Scale.Vertical
				};
			}
		}
	}

	public double ScaleV
	{
		get
		{
			return _scale.Vertical;
		}
		set
		{
			Scale scale = Scale;
			if (scale.Vertical != value)
			{
				if (value != 1.0)
				{
					IsPositioningEnabled = true;
				}
				Scale = new Scale
				{
					Horizontoal = Scale.Horizontoal,
					Vertical = value
				};
			}
		}
	}

	public virtual bool SupportsAugmentedReality => false;

	public bool IsLockedToVirtualSet
	{
		get
		{
			return _isLockedToVirtualSet;
		}
		set
		{
			// Changed is raised whatever the positioning flag, since the virtual-set lock is a
			// separate setting.
			if (_isLockedToVirtualSet != value)
			{
				_isLockedToVirtualSet = value;
				NotifyPropertyChange("IsLockedToVirtualSet");
				OnChange(PositioningChangeType.LockedToVirtualSet);
				UpdateIndicator();
			}
		}
	}

	public double Parallex
	{
		get
		{
			return _parallex;
		}
		set
		{
			// Changed is raised regardless of IsPositioningEnabled; parallax lights the indicator
			// only while the row is locked to the virtual set.
			if (_parallex != value)
			{
				_parallex = value;
				if ((object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "parallex_delta_value", value);
				}
				NotifyPropertyChange("Parallex");
				OnChange(PositioningChangeType.Parallex);
				UpdateIndicator();
			}
		}
	}

	public int ZIndex
	{
		get
		{
			// The default z-index is reported while positioning is disabled; the stored index is
			// kept.
			if (!_isPositioningEnabled)
			{
				return DEFAULT_ZINDEX;
			}
			return _zindex;
		}
		set
		{
			if (_zindex != value)
			{
				// Values below MIN_ZINDEX are rejected, but PropertyChanged still fires so a bound
				// control re-reads and shows the unchanged value. Example: with MIN_ZINDEX at -10,
				// setting -11 leaves the stored index as it was.
				if (value < MIN_ZINDEX)
				{
					NotifyPropertyChange("ZIndex");
					return;
				}
				_zindex = value;
				if ((object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "zindex_set_value", value);
				}
				// Zero is the default z-index, so only a nonzero index turns positioning on.
				if (value != 0)
				{
					IsPositioningEnabled = true;
				}
				NotifyPropertyChange("ZIndex");
				OnChange(PositioningChangeType.ZIndex);
				SendToMacro("zindex_set_value", value);
				UpdateIndicator();
			}
		}
	}

	public bool KeepAspectRatio
	{
		get
		{
			return _keepAspectRatio;
		}
		// Plain assignment with no notification, Changed event or macro; SetKeepAspectRatio is the
		// variant that raises Changed.
		set
		{
			_keepAspectRatio = value;
		}
	}

	public Column[] TrackingSources { get; private set; }

	public bool IsTrackingEnabled
	{
		get
		{
			// The input-tracker feature switch overrides the stored flag: when it is off the
			// getter reports false and the setter ignores every value.
			if (!Versioning.InputTracker_Enabled)
			{
				return false;
			}
			return _isTrackingEnabled;
		}
		set
		{
			if (!Versioning.InputTracker_Enabled || _isTrackingEnabled == value)
			{
				return;
			}
			_isTrackingEnabled = value;
			// Attaches to or detaches from the current source column; Changed reports both the
			// enable flag and the source so listeners re-read which input to follow.
			if (value)
			{
				BindToTrackingSource(_TrackingSource);
			}
			else
			{
				UnbindFromTrackingSource(_TrackingSource);
			}
			NotifyPropertyChange("IsTrackingEnabled");
			OnChange(PositioningChangeType.IsTrackingEnabled | PositioningChangeType.TrackingSource);
			UpdateIndicator();
		}
	}

	public int TrackingSource
	{
		get
		{
			return _TrackingSource;
		}
		set
		{
			// Negative indexes and repeated values are ignored. The old column is unbound before
			// the field changes, so UnbindFromTrackingSource looks up the column that was actually
			// bound.
			if (_TrackingSource != value && value >= 0)
			{
				UnbindFromTrackingSource(_TrackingSource);
				_TrackingSource = value;
				BindToTrackingSource(_TrackingSource);
				DDRSpecialCase();
				NotifyPropertyChange("TrackingSource");
				OnChange(PositioningChangeType.TrackingSource);
			}
		}
	}

	private void DDRSpecialCase()
	{
		// Detaching first means repeated calls leave at most one col_DdrActiveSourceChanged
		// subscription on the column; the handler is re-attached only for DDR columns.
		Column column = Switcher.TheColumnList.GetColumn(_TrackingSource);
		if (column != null)
		{
			column.DdrActiveSourceChanged -= col_DdrActiveSourceChanged;
			if (column.Type == ColumnType.DDR)
			{
				column.DdrActiveSourceChanged += col_DdrActiveSourceChanged;
			}
		}
	}

	private void col_DdrActiveSourceChanged(object sender, EventArgs e)
	{
		// A DDR column switching its active source changes what is tracked, so it is reported as a
		// tracking-source change.
		OnChange(PositioningChangeType.TrackingSource);
	}

	public bool IsApplyToCompsEnabled
	{
		get
		{
			return _isApplyToCompsEnabled;
		}
		set
		{
			if (_isApplyToCompsEnabled != value)
			{
				_isApplyToCompsEnabled = value;
				NotifyPropertyChange("IsApplyToCompsEnabled");
				OnChange(PositioningChangeType.ApplyToComps);
				SendToMacro("apply_to_comp", value);
				UpdateIndicator();
			}
		}
	}

	public bool IsBorderEnabled
	{
		get
		{
			return _isBorderEnabled;
		}
		set
		{
			if (_isBorderEnabled != value)
			{
				_isBorderEnabled = value;
				// Changed and the preset stream check are skipped while BorderPresets is null, and
				// CheckStream runs only when the current index names a preset.
				if ((object)View != null && (object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "border_enable", value);
				}
				NotifyPropertyChange("IsBorderEnabled");
				if (BorderPresets != null)
				{
					OnChange(PositioningChangeType.Border);
					if (_borderIndex >= 0 && _borderIndex < BorderPresets.Length)
					{
						BorderPresets[_borderIndex].CheckStream();
					}
				}
				SendToMacro("border_enable", value);
				UpdateIndicator();
			}
		}
	}

	public int BorderIndex
	{
		get
		{
			return _borderIndex;
		}
		set
		{
			if (_borderIndex == value)
			{
				return;
			}
			// The index and its shortcut state are stored before the range check, so an
			// out-of-range index is kept but selects no preset, raises no notification, Changed
			// event or macro, and makes BorderPath return empty. Example: with three presets, 5 is
			// stored and BorderPath yields "".
			_borderIndex = value;
			if ((object)View.ShortcutsService != null)
			{
				View.ShortcutsService.UpdateState(View, "border_select_index", value);
			}
			if (BorderPresets == null || value < 0 || value >= BorderPresets.Length)
			{
				return;
			}
			// Leaves exactly one preset selected, the one at the new index.
			for (int i = 0; i < BorderPresets.Length; i++)
			{
				BorderPresets[i].IsSelected = i == value;
			}
			NotifyPropertyChange("BorderIndex");
			OnChange(PositioningChangeType.Border);
			SendToMacro("border_select_index", value);
			UpdateIndicator();
		}
	}

	public string BorderPath
	{
		get
		{
			// Empty whenever the border is off or the index does not name a preset.
			if (!IsBorderEnabled || BorderPresets == null || BorderIndex < 0 || BorderIndex >= BorderPresets.Length)
			{
				return string.Empty;
			}
			return BorderPresets[BorderIndex].Filename;
		}
	}

	public bool IsCropEnabled
	{
		get
		{
			return _isCropEnabled;
		}
		set
		{
			if (_isCropEnabled != value)
			{
				_isCropEnabled = value;
				if ((object)View.ShortcutsService != null)
				{
					View.ShortcutsService.UpdateState(View, "crop_enable", value);
				}
				NotifyPropertyChange("IsCropEnabled");
				OnChange(PositioningChangeType.Crop | PositioningChangeType.IsCropEnabled);
				UpdateIndicator();
			}
		}
	}

	public Crop Crop
	{
		get
		{
			if (!_isCropEnabled)
			{
				return new Crop
				{
					Left = 0.0,
					Top = 0.0,
					Right = 0.0,
					Bottom = 0.0,
					Feather = 0.0
				};
			}
			return _crop;
		}
		set
		{
			if (_crop == value)
			{
				return;
			}
			Crop crop = _crop;
			_crop = value;
			if (value.Left < -50.0)
			{
				value.Left = -50.0;
			}
			if (value.Top < -50.0)
			{
				value.Top = -50.0;
			}
			if (value.Right < -50.0)
			{
				value.Right = -50.0;
			}
			if (value.Bottom < -50.0)
			{
				value.Bottom = -50.0;
			}
			if (value.Feather < 0.0)
			{
				value.Feather = 0.0;
			}
			if ((object)View.ShortcutsService != null)
			{
				View.ShortcutsService.UpdateState(View, "crop_left_value", value.Left);
				View.ShortcutsService.UpdateState(View, "crop_right_value", value.Right);
				View.ShortcutsService.UpdateState(View, "crop_up_value", value.Top);
				View.ShortcutsService.UpdateState(View, "crop_down_value", value.Bottom);
				View.ShortcutsService.UpdateState(View, "feather_value", value.Feather);
				View.ShortcutsService.UpdateState(View, "left_delta_value", value.Left - Crop.Left);
				View.ShortcutsService.UpdateState(View, "right_delta_value", value.Right - Crop.Right);
				View.ShortcutsService.UpdateState(View, "down_delta_value", value.Bottom - Crop.Bottom);
				View.ShortcutsService.UpdateState(View, "up_delta_value", value.Top - Crop.Top);
				View.ShortcutsService.UpdateState(View, "feather_delta_value", value.Feather - Crop.Feather);
			}
			// Each per-edge notification fires only when the reported edge differs from the
			// previous stored one.
			NotifyPropertyChange("Crop");
			if (Crop.Left != crop.Left)
			{
				NotifyPropertyChange("CropLeft");
			}
			if (Crop.Right != crop.Right)
			{
				NotifyPropertyChange("CropRight");
			}
			if (Crop.Top != crop.Top)
			{
				NotifyPropertyChange("CropTop");
			}
			if (Crop.Bottom != crop.Bottom)
			{
				NotifyPropertyChange("CropBottom");
			}
			if (Crop.Feather != crop.Feather)
			{
				NotifyPropertyChange("CropFeather");
			}
			// Changed is raised only while crop is enabled; the enable switch reports Crop itself
			// when it turns on.
			if (IsCropEnabled)
			{
				OnChange(PositioningChangeType.Crop);
			}
			UpdateIndicator();
		}
	}

	public double CropLeft
	{
		get
		{
			return _crop.Left;
		}
		set
		{
			Crop crop = Crop;
			// Compared against the reported crop, which is all zero while disabled; any nonzero
			// edge or feather turns crop on first, so the other edges are then read from storage.
			if (crop.Left != value)
			{
				if (value != 0.0)
				{
					IsCropEnabled = true;
				}
				SendToMacro("crop_left_value", value);
				Crop = new Crop
				{
					Left = value,
					Right = Crop.Right,
					Top = Crop.Top,
					Bottom = Crop.Bottom,
					Feather = Crop.Feather
				};
			}
		}
	}

	public double CropRight
	{
		get
		{
			return _crop.Right;
		}
		set
		{
			Crop crop = Crop;
			if (crop.Right != value)
			{
				if (value != 0.0)
				{
					IsCropEnabled = true;
				}
				SendToMacro("crop_right_value", value);
				Crop = new Crop
				{
					Left = Crop.Left,
					Right = value,
					Top = Crop.Top,
					Bottom = Crop.Bottom,
					Feather = Crop.Feather
				};
			}
		}
	}

	public double CropTop
	{
		get
		{
			return _crop.Top;
		}
		set
		{
			Crop crop = Crop;
			if (crop.Top != value)
			{
				if (value != 0.0)
				{
					IsCropEnabled = true;
				}
				// The top edge uses the "up" shortcut name, matching the command table and
				// RowOptModel_ShortcutsServiceChanged.
				SendToMacro("crop_up_value", value);
				Crop = new Crop
				{
					Left = Crop.Left,
					Right = Crop.Right,
					Top = value,
					Bottom = Crop.Bottom,
					Feather = Crop.Feather
				};
			}
		}
	}

	public double CropBottom
	{
		get
		{
			return _crop.Bottom;
		}
		set
		{
			Crop crop = Crop;
			if (crop.Bottom != value)
			{
				if (value != 0.0)
				{
					IsCropEnabled = true;
				}
				// The bottom edge uses the "down" shortcut name for the same reason.
				SendToMacro("crop_down_value", value);
				Crop = new Crop
				{
					Left = Crop.Left,
					Right = Crop.Right,
					Top = Crop.Top,
					Bottom = value,
					Feather = Crop.Feather
				};
			}
		}
	}

	public double CropFeather
	{
		get
		{
			return _crop.Feather;
		}
		set
		{
			Crop crop = Crop;
			if (crop.Feather != value)
			{
				if (value != 0.0)
				{
					IsCropEnabled = true;
				}
				SendToMacro("feather_value", value);
				Crop = new Crop
				{
					Left = Crop.Left,
					Right = Crop.Right,
					Top = Crop.Top,
					Bottom = Crop.Bottom,
					Feather = value
				};
			}
		}
	}

	protected void NotifyPropertyChange(string prop)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}
	}

	protected virtual void UpdateIndicator()
	{
		// The indicator is lit when any feature alters the output: positioning, crop, tracking,
		// border, or a virtual-set lock with nonzero parallax. Example: locked with parallax 0 and
		// everything else off leaves it dark.
		UpdateIndicator(IsPositioningEnabled || IsCropEnabled || IsTrackingEnabled || IsBorderEnabled || (IsLockedToVirtualSet && Parallex != 0.0));
	}

	public virtual bool SupportsZIndex => false;

	/// <summary>
	/// Implemented by each subclass to show or hide its own indicator.
	/// </summary>
	protected abstract void UpdateIndicator(bool on);

	private void BindToTrackingSource(int source)
	{
		// A second bind is a no-op until the next unbind. _sourceBound is set even when the column
		// is missing or not DDR, so the following unbind still clears it.
		if (_sourceBound)
		{
			return;
		}
		Column column = Switcher.TheColumnList.GetColumn(source);
		if (column != null && column.Type == ColumnType.DDR)
		{
			// Removing before adding keeps a single subscription on the column.
			column.DdrActiveSourceChanged -= OnDdrActiveSourceChanged;
			column.DdrActiveSourceChanged += OnDdrActiveSourceChanged;
		}
		_sourceBound = true;
	}

	private void UnbindFromTrackingSource(int source)
	{
		if (_sourceBound)
		{
			Column column = Switcher.TheColumnList.GetColumn(source);
			if (column != null && column.Type == ColumnType.DDR)
			{
				column.DdrActiveSourceChanged -= OnDdrActiveSourceChanged;
			}
			_sourceBound = false;
		}
	}

	private void OnDdrActiveSourceChanged(object sender, EventArgs e)
	{
		OnChange(PositioningChangeType.TrackingSource);
	}

	internal void OnChange(PositioningChangeType changeType)
	{
		// While changes are suppressed, flags are merged and both the indicator update and the
		// Changed event wait for ApplyChanges. Example: a Position change and then a Crop change
		// leave Position | Crop for one later event.
		if (_isSuppressingChanges)
		{
			_suppressedChanges |= changeType;
			return;
		}
		UpdateIndicator();
		if (Changed != null)
		{
			// View travels with the event so listeners know which row changed.
			Changed(this, new PositioningChangedEventArgs(changeType, this, View));
		}
	}

	public event EventHandler PositioningStarted;

	public event EventHandler PositioningEnded;

	public event EventHandler<PositioningChangedEventArgs> Changed;

	protected internal void SetKeepAspectRatio(bool value)
	{
		// Unlike the KeepAspectRatio setter, this raises Changed when the flag actually changes.
		if (_keepAspectRatio != value)
		{
			_keepAspectRatio = value;
			OnChange(PositioningChangeType.KeepAspectRatio);
		}
	}

	public void ResetPositionAndCropData()
	{
		// One reset macro goes out first, and _suppressShortcuts then keeps each setter below from
		// sending its own. The transform values are reset while positioning may still be on, so
		// Changed reports them, before positioning is switched off; the crop is cleared before
		// crop is disabled for the same reason.
		SendToMacro("positioning_and_crop_reset", null);
		_suppressShortcuts = true;
		ZIndex = DEFAULT_ZINDEX;
		Position = new PointF(0f, 0f);
		Rotation = default(Rotation);
		Scale = new Scale
		{
			Horizontoal = 1.0,
			Vertical = 1.0
		};
		KeepAspectRatio = true;
		IsPositioningEnabled = false;
		Crop = default(Crop);
		IsCropEnabled = false;
		_suppressShortcuts = false;
	}

	public ArrayList CopyPositionAndCropData(ArrayList DataList = null)
	{
		// The copy branch is taken when ControlsHelper.NotNullAndEmpty rejects DataList, as with
		// the default null argument. Values are read through the getters, so disabled groups are
		// copied as their defaults, and the fixed slot order 0 to 13 is what the paste branch
		// reads back by index.
		if (!ControlsHelper.NotNullAndEmpty(DataList))
		{
			SendToMacro("positioning_and_crop_copy", null);
			View.ShortcutsService.UpdateState("positioning_and_crop_is_copied", true);
			_suppressShortcuts = true;
			ArrayList arrayList = new ArrayList();
			arrayList.Add(ZIndex);
			arrayList.Add(Position);
			arrayList.Add(Rotation);
			arrayList.Add(Scale);
			arrayList.Add(KeepAspectRatio);
			arrayList.Add(IsPositioningEnabled);
			arrayList.Add(Crop);
			arrayList.Add(IsCropEnabled);
			arrayList.Add(TrackingSource);
			arrayList.Add(IsTrackingEnabled);
			arrayList.Add(BorderIndex);
			arrayList.Add(IsBorderEnabled);
			arrayList.Add(IsApplyToCompsEnabled);
			// Slot 13 holds the three presets; the paste branch uses only their file names.
			BorderPreset[] value = new BorderPreset[3]
			{
				BorderPresets[0],
				BorderPresets[1],
				BorderPresets[2]
			};
			arrayList.Add(value);
			_suppressShortcuts = false;
			return arrayList;
		}
		// Paste branch. IsPositioningEnabled is applied after the transform values and
		// IsCropEnabled before Crop, so Crop's own Changed is raised. Border file names are set
		// before IsBorderEnabled so its CheckStream sees the pasted file, and BorderIndex comes
		// last. The final Border change is raised because the setters stay silent when the pasted
		// flags and index already match.
		if (ControlsHelper.NotNullAndEmpty(DataList))
		{
			SendToMacro("positioning_and_crop_paste", null);
			View.ShortcutsService.UpdateState("positioning_and_crop_is_copied", false);
			_suppressShortcuts = true;
			ZIndex = (int)DataList[0];
			Position = (PointF)DataList[1];
			Rotation = (Rotation)DataList[2];
			Scale = (Scale)DataList[3];
			KeepAspectRatio = (bool)DataList[4];
			IsPositioningEnabled = (bool)DataList[5];
			IsCropEnabled = (bool)DataList[7];
			Crop = (Crop)DataList[6];
			TrackingSource = (int)DataList[8];
			IsTrackingEnabled = (bool)DataList[9];
			IsApplyToCompsEnabled = (bool)DataList[12];
			BorderPresets[0].Filename = ((BorderPreset[])DataList[13])[0].Filename;
			BorderPresets[1].Filename = ((BorderPreset[])DataList[13])[1].Filename;
			BorderPresets[2].Filename = ((BorderPreset[])DataList[13])[2].Filename;
			IsBorderEnabled = (bool)DataList[11];
			BorderIndex = (int)DataList[10];
			_suppressShortcuts = false;
			OnChange(PositioningChangeType.Border);
		}
		// The paste branch returns null; only a copy returns data.
		return null;
	}

	public bool SkipKeepPreview { get; set; }

	private void KeepPreview()
	{
		// Setting SkipKeepPreview turns session tracking off entirely.
		if (!SkipKeepPreview)
		{
			IsPositioningStarted = true;
			if (_waitForPositionEndTimer == null)
			{
				// Due time 2000 ms with period -1, so the timer fires once. The callback runs off
				// the UI thread and is marshalled through InvokeIfNecessary, and it is skipped
				// once the dispatcher has begun shutting down.
				_waitForPositionEndTimer = new Timer(delegate
				{
					if (Application.Current != null && !Application.Current.Dispatcher.HasShutdownStarted)
					{
						Framework.UI.NetUtilities.InvokeIfNecessary(() => IsPositioningStarted = false);
					}
                }, null, 2000, -1);
			}
			else
			{
				// Each further edit pushes the deadline back. Example: edits at 0 ms and 1500 ms
				// end the session at 3500 ms.
				_waitForPositionEndTimer.Change(2000, -1);
			}
		}
	}

	public BorderPreset[] BorderPresets { get; set; }

    public Command[] GetCommands()
    {
        // Each entry binds a shortcut name on View to its handler. The names match the keys passed
        // to UpdateState and SendToMacro, so outgoing state and incoming commands share keys.
        // "crop_enable" and "positioning_and_crop_enable" both go to PositionAndCropEnableHandler.
        return new Command[]
        {
            new(View, "zindex_set_value", ZIndexSetHandler),
            new(View, "position_x", PosXHandler),
            new(View, "position_y", PosYHandler),
            new(View, "position_x_delta_value", PosDeltaXHandler),
            new(View, "position_y_delta_value", PosDeltaYHandler),
            new(View, "position_reset", PosResetHandler),
            new(View, "rotation_x", RotationXHandler),
            new(View, "rotation_y", RotationYHandler),
            new(View, "rotation_z", RotationZHandler),
            new(View, "rotation_x_delta_value", RotationDeltaXHandler),
            new(View, "rotation_y_delta_value", RotationDeltaYHandler),
            new(View, "rotation_z_delta_value", RotationDeltaZHandler),
            new(View, "rotation_reset", RotationResetHandler),
            new(View, "scale_all", ScaleAllHandler),
            new(View, "scale_x", ScaleXHandler),
            new(View, "scale_y", ScaleYHandler),
            new(View, "scale_x_delta_value", ScaleDeltaXHandler),
            new(View, "scale_y_delta_value", ScaleDeltaYHandler),
            new(View, "scale_delta_value", ScaleDeltaHandler),
            new(View, "scale_reset", ScaleResetHandler),
            new(View, "left_delta_value", CropDeltaLeftHandler),
            new(View, "up_delta_value", CropDeltaTopHandler),
            new(View, "right_delta_value", CropDeltaRightHandler),
            new(View, "down_delta_value", CropDeltaBottomHandler),
            new(View, "feather_delta_value", CropDeltaFeatherHandler),
            new(View, "all_delta_value", CropDeltaAllHandler),
            new(View, "crop_reset", CropResetHandler),
            new(View, "crop_left_value", CropLeftValueHandler),
            new(View, "crop_right_value", CropRightValueHandler),
            new(View, "crop_up_value", CropTopValueHandler),
            new(View, "crop_down_value", CropBottomValueHandler),
            new(View, "feather_value", CropFeatherValueHandler),
            new(View, "border_select_index", BorderSelectIndexHandler),
            new(View, "border_set", BorderSetHandler),
            new(View, "parallex_delta_value", DeltaParallexHandler),
            new(View, "lock_to_virtualset", LockToVirtualSetEnableHandler),
            new(View, "border_enable", BorderEnableHandler),
            new(View, "positioning_enable", PositioningEnableHandler),
            new(View, "crop_enable", PositionAndCropEnableHandler),
            new(View, "keep_aspectratio", KeepAspectRatioHandler),
            new(View, "apply_to_comp", ApplyToCompsEnableHandler),
            new(View, "positioning_and_crop_enable", PositionAndCropEnableHandler),
            new(View, "positioning_and_crop_reset", PositionAndCropResetHandler),
            new(View, "positioning_and_crop_copy", PositionAndCropCopyHandler),
            new(View, "positioning_and_crop_paste", PositionAndCropPastHandler),
        };
    }

    public void PosXHandler(ICommandState state)
	{
		// Conversion failures fall into the empty catch, so a value that cannot convert leaves the
		// position unchanged. The other axis is read through the getter, which reports 0 while
		// positioning is disabled.
		try
		{
			UpdatePos(new PointF((float)Convert.ToDouble(state.Value), Position.Y));
		}
		catch
		{
		}
	}

	public void PosYHandler(ICommandState state)
	{
		try
		{
			UpdatePos(new PointF(Position.X, (float)Convert.ToDouble(state.Value)));
		}
		catch
		{
		}
	}

	public void PosDeltaXHandler(ICommandState state)
	{
		try
		{
			// Delta values are in hundredths: 50 moves X by +0.5.
			UpdatePos(new PointF(Position.X + (float)(Convert.ToDouble(state.Value) / 100.0), Position.Y));
		}
		catch
		{
		}
	}

	public void PosDeltaYHandler(ICommandState state)
	{
		try
		{
			// The Y delta is subtracted, so a positive value lowers Y: 50 takes Y from 1.0 to 0.5.
			UpdatePos(new PointF(Position.X, Position.Y - (float)(Convert.ToDouble(state.Value) / 100.0)));
		}
		catch
		{
		}
	}

	private bool DoubleApproxEquals(double a, double b)
	{
		// Absolute tolerance of one millionth, which absorbs small rounding left by repeated
		// hundredth steps.
		double difference = Math.Abs(a - b);
		return difference < 1E-06;
	}

	private void UncheckPositionEnabledIfAllAtDefault()
	{
		// Turns positioning off only when position, rotation X and Y, and both scale axes sit at
		// their neutral values within that tolerance. The getters already report neutral values
		// while positioning is off, so the check passes then as well.
		if (DoubleApproxEquals(Position.X, 0.0) && DoubleApproxEquals(Position.Y, 0.0) && DoubleApproxEquals(Rotation.X, 0.0) && DoubleApproxEquals(Rotation.Y, 0.0) && DoubleApproxEquals(Scale.Horizontoal, 1.0) && DoubleApproxEquals(Scale.Vertical, 1.0))
		{
			IsPositioningEnabled = false;
		}
	}

	public void PosResetHandler(ICommandState state)
	{
		// Only position is reset; the shared default check then decides whether positioning can
		// switch off.
		Position = new PointF(0f, 0f);
		KeepPreview();
		UncheckPositionEnabledIfAllAtDefault();
	}

	private void UpdatePos(PointF value)
	{
		// Clamps X to [-20, 20] and Y to [-5, 5] before storing. Example: (25, -7) becomes (20,
		// -5). The value is stored before positioning is enabled, so when positioning was off,
		// Changed comes from the enable step, whose flags include Position.
		Position = new PointF(Math.Min(20f, Math.Max(-20f, value.X)), Math.Min(5f, Math.Max(-5f, value.Y)));
		IsPositioningEnabled = true;
		KeepPreview();
	}

	public void RotationXHandler(ICommandState state)
	{
		try
		{
			// Absolute angle; no range limit is applied to rotation.
			UpdateRotation(new Rotation
			{
				X = Convert.ToDouble(state.Value),
				Y = Rotation.Y,
				Z = Rotation.Z
			});
		}
		catch
		{
		}
	}

	public void RotationYHandler(ICommandState state)
	{
		try
		{
			UpdateRotation(new Rotation
			{
				X = Rotation.X,
				Y = Convert.ToDouble(state.Value),
				Z = Rotation.Z
			});
		}
		catch
		{
		}
	}

	public void RotationZHandler(ICommandState state)
	{
		try
		{
			UpdateRotation(new Rotation
			{
				X = Rotation.X,
				Y = Rotation.Y,
				Z = Convert.ToDouble(state.Value)
			});
		}
		catch
		{
		}
	}

	public void RotationDeltaXHandler(ICommandState state)
	{
		try
		{
			// The delta is added in the same unit as the absolute angle, unlike the position and
			// scale deltas, which are divided by 100.
			UpdateRotation(new Rotation
			{
				X = Rotation.X + Convert.ToDouble(state.Value),
				Y = Rotation.Y,
				Z = Rotation.Z
			});
		}
		catch
		{
		}
	}

	public void RotationDeltaYHandler(ICommandState state)
	{
		try
		{
			UpdateRotation(new Rotation
			{
				X = Rotation.X,
				Y = Rotation.Y + Convert.ToDouble(state.Value),
				Z = Rotation.Z
			});
		}
		catch
		{
		}
	}

	public void RotationDeltaZHandler(ICommandState state)
	{
		try
		{
			UpdateRotation(new Rotation
			{
				X = Rotation.X,
				Y = Rotation.Y,
				Z = Rotation.Z + Convert.ToDouble(state.Value)
			});
		}
		catch
		{
		}
	}

	public void RotationResetHandler(ICommandState state)
	{
		// The default rotation has all three angles at zero.
		Rotation = default(Rotation);
		KeepPreview();
		UncheckPositionEnabledIfAllAtDefault();
	}

	private void UpdateRotation(Rotation value)
	{
		// As in UpdatePos, the value is stored before positioning is enabled.
		Rotation = value;
		IsPositioningEnabled = true;
		KeepPreview();
	}

	private void UpdateScale(Scale value)
	{
		Scale = value;
		IsPositioningEnabled = true;
		KeepPreview();
	}

	public void ScaleAllHandler(ICommandState state)
	{
		try
		{
			// Expects a dictionary with "x" and "y" entries, the shape the Scale setter sends in
			// its "scale_all" macro. Any other value is ignored, and a missing key throws into the
			// empty catch.
			if (!(state?.Value is Dictionary<string, object> dictionary))
			{
				return;
			}
			UpdateScale(new Scale
			{
				Horizontoal = FixedConvert.ToDouble(dictionary["x"]),
				Vertical = FixedConvert.ToDouble(dictionary["y"])
			});
		}
		catch
		{
		}
	}

	public void ScaleXHandler(ICommandState state)
	{
		try
		{
			UpdateScale(new Scale
			{
				Horizontoal = Convert.ToDouble(state.Value),
				Vertical = Scale.Vertical
			});
		}
		catch
		{
		}
	}

	public void ScaleYHandler(ICommandState state)
	{
		try
		{
			UpdateScale(new Scale
			{
				Horizontoal = Scale.Horizontoal,
				Vertical = Convert.ToDouble(state.Value)
			});
		}
		catch
		{
		}
	}

	public void ScaleDeltaXHandler(ICommandState state)
	{
		try
		{
			// Hundredths again: 10 adds 0.1 to the horizontal scale.
			UpdateScale(new Scale
			{
				Horizontoal = Scale.Horizontoal + Convert.ToDouble(state.Value) / 100.0,
				Vertical = Scale.Vertical
			});
		}
		catch
		{
		}
	}

	public void ScaleDeltaYHandler(ICommandState state)
	{
		try
		{
			// UpdateScale enables positioning as well, so this earlier call just switches it on
			// before the vertical axis is read.
			IsPositioningEnabled = true;
			UpdateScale(new Scale
			{
				Horizontoal = Scale.Horizontoal,
				Vertical = Scale.Vertical + Convert.ToDouble(state.Value) / 100.0
			});
		}
		catch
		{
		}
	}

	public void ScaleDeltaHandler(ICommandState state)
	{
		try
		{
			// With KeepAspectRatio, the step is applied to the vertical axis and the horizontal
			// axis follows at the old ratio; otherwise both axes get the same additive step.
			// Example: scale (2.0, 1.0) and value 10 gives (2.2, 1.1) with the ratio kept, or
			// (2.1, 1.1) without it.
			double ratio = Scale.Horizontoal / Scale.Vertical;
			Scale scale = default(Scale);
			scale.Vertical = Scale.Vertical + Convert.ToDouble(state.Value) / 100.0;
			scale.Horizontoal = (KeepAspectRatio ? (scale.Vertical * ratio) : (Scale.Horizontoal + Convert.ToDouble(state.Value) / 100.0));
			UpdateScale(scale);
		}
		catch
		{
		}
	}

	public void ScaleResetHandler(ICommandState state)
	{
		Scale = new Scale
		{
			Horizontoal = 1.0,
			Vertical = 1.0
		};
		KeepPreview();
		UncheckPositionEnabledIfAllAtDefault();
	}

	public void CropDeltaLeftHandler(ICommandState state)
	{
		try
		{
			// The edge is floored at 0 here and capped at 100 by UpdateCrop. Example: left 95 plus
			// 10 gives 105, stored as 100. Edges are read through the getter, so a disabled crop
			// starts from zero.
			UpdateCrop(new Crop
			{
				Left = Math.Max(0.0, Crop.Left + Convert.ToDouble(state.Value)),
				Top = Crop.Top,
				Right = Crop.Right,
				Bottom = Crop.Bottom,
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropDeltaTopHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Math.Max(0.0, Crop.Top + Convert.ToDouble(state.Value)),
				Right = Crop.Right,
				Bottom = Crop.Bottom,
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropDeltaRightHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Crop.Top,
				Right = Math.Max(0.0, Crop.Right + Convert.ToDouble(state.Value)),
				Bottom = Crop.Bottom,
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropDeltaBottomHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Crop.Top,
				Right = Crop.Right,
				Bottom = Math.Max(0.0, Crop.Bottom + Convert.ToDouble(state.Value)),
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropDeltaFeatherHandler(ICommandState state)
	{
		try
		{
			// Feather is kept within [0, 100] at this step as well.
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Crop.Top,
				Right = Crop.Right,
				Bottom = Crop.Bottom,
				Feather = Math.Min(100.0, Math.Max(0.0, Crop.Feather + Convert.ToDouble(state.Value)))
			});
		}
		catch
		{
		}
	}

	public void CropDeltaAllHandler(ICommandState state)
	{
		try
		{
			// The same step is added to all four edges; feather is left unchanged.
			UpdateCrop(new Crop
			{
				Left = Math.Max(0.0, Crop.Left + Convert.ToDouble(state.Value)),
				Top = Math.Max(0.0, Crop.Top + Convert.ToDouble(state.Value)),
				Right = Math.Max(0.0, Crop.Right + Convert.ToDouble(state.Value)),
				Bottom = Math.Max(0.0, Crop.Bottom + Convert.ToDouble(state.Value)),
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

    public void PositionAndCropResetHandler(ICommandState state)
    {
        // ResetPositionAndCropData clears the flag itself on return; the handler then sets it
        // false again.
        _suppressShortcuts = true;
        ResetPositionAndCropData();
        _suppressShortcuts = false;
    }

    public void PositionAndCropCopyHandler(ICommandState state)
    {
        // Copy and paste run only when the access setting "/features/supports_copy_paste_keydata"
        // reads "true" in any letter case.
        if (!Access.Setting("/features/supports_copy_paste_keydata").Equals("true", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        _suppressShortcuts = true;
        // The copy goes into the static buffer, so a paste on any instance can use it.
        PossitioningData = CopyPositionAndCropData();
        _suppressShortcuts = false;
    }

    public void PositionAndCropPastHandler(ICommandState state)
    {
        if (!Access.Setting("/features/supports_copy_paste_keydata").Equals("true", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        _suppressShortcuts = true;
        // Pastes from the shared static buffer, whichever instance filled it.
        CopyPositionAndCropData(PossitioningData);
        _suppressShortcuts = false;
    }

    public void CropResetHandler(ICommandState state)
	{
		// Unlike the position resets, crop is switched off directly instead of through a default
		// check.
		Crop = default(Crop);
		IsCropEnabled = false;
		KeepPreview();
	}

	public void CropLeftValueHandler(ICommandState state)
	{
		try
		{
			// Absolute edge value, floored at 0 here and capped at 100 by UpdateCrop.
			UpdateCrop(new Crop
			{
				Left = Math.Max(0.0, Convert.ToDouble(state.Value)),
				Top = Crop.Top,
				Right = Crop.Right,
				Bottom = Crop.Bottom,
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropRightValueHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Crop.Top,
				Right = Math.Max(0.0, Convert.ToDouble(state.Value)),
				Bottom = Crop.Bottom,
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropTopValueHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Math.Max(0.0, Convert.ToDouble(state.Value)),
				Right = Crop.Right,
				Bottom = Crop.Bottom,
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropBottomValueHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Crop.Top,
				Right = Crop.Right,
				Bottom = Math.Max(0.0, Convert.ToDouble(state.Value)),
				Feather = Crop.Feather
			});
		}
		catch
		{
		}
	}

	public void CropFeatherValueHandler(ICommandState state)
	{
		try
		{
			UpdateCrop(new Crop
			{
				Left = Crop.Left,
				Top = Crop.Top,
				Right = Crop.Right,
				Bottom = Crop.Bottom,
				Feather = Math.Max(0.0, Convert.ToDouble(state.Value))
			});
		}
		catch
		{
		}
	}

	private void UpdateCrop(Crop value)
	{
		// All five crop values are clamped to [0, 100] before storing, then crop is enabled; when
		// crop was off, Changed comes from that enable step, which reports Crop.
		Crop = new Crop
		{
			Left = Math.Min(100.0, Math.Max(0.0, value.Left)),
			Right = Math.Min(100.0, Math.Max(0.0, value.Right)),
			Top = Math.Min(100.0, Math.Max(0.0, value.Top)),
			Bottom = Math.Min(100.0, Math.Max(0.0, value.Bottom)),
			Feather = Math.Min(100.0, Math.Max(0.0, value.Feather))
		};
		IsCropEnabled = true;
		KeepPreview();
	}

	public void KeepAspectRatioHandler(ICommandState state)
	{
		try
		{
			// Unboxing cast: a state value that is not a boxed bool throws into the empty catch.
			KeepAspectRatio = (bool)state.Value;
		}
		catch
		{
		}
	}

	public void PositioningEnableHandler(ICommandState state)
	{
		try
		{
			// Sets positioning from the state and, if crop now differs, calls
			// PositionAndCropEnableHandler to bring crop in line; that handler calls back here
			// only while the flags still differ, so the pair ends up equal. Example: both off,
			// value true: positioning turns on, crop differs and turns on, the flags match and the
			// calls stop.
			IsPositioningEnabled = (bool)state.Value;
			if (IsPositioningEnabled != IsCropEnabled)
			{
				PositionAndCropEnableHandler(state);
			}
		}
		catch
		{
		}
	}

	public void BorderSelectIndexHandler(ICommandState state)
	{
		try
		{
			int index = (int)state.Value;
			// The range is checked before anything changes, so an invalid index leaves the border
			// untouched.
			if (BorderPresets != null && index >= 0 && index < BorderPresets.Length)
			{
				IsBorderEnabled = true;
				BorderIndex = (int)state.Value;
				KeepPreview();
			}
		}
		catch
		{
		}
	}

	public void BorderSetHandler(ICommandState state)
	{
		try
		{
			if (!(state?.Value is Dictionary<string, object> dictionary))
			{
				return;
			}
			// Expects a boxed int under "index" and a string under "path". The explicit OnChange
			// is needed because the setters return early when nothing changed, so a new file on
			// the already selected, enabled preset would otherwise raise no Changed event.
			int index = (int)dictionary["index"];
			if (BorderPresets != null && index >= 0 && index < BorderPresets.Length)
			{
				string path = (string)dictionary["path"];
				BorderPresets[index].Filename = path;
				BorderIndex = index;
				IsBorderEnabled = true;
				if (IsBorderEnabled)
				{
					OnChange(PositioningChangeType.Border);
				}
				KeepPreview();
			}
		}
		catch
		{
		}
	}

	public void BorderEnableHandler(ICommandState state)
	{
		try
		{
			IsBorderEnabled = (bool)state.Value;
			KeepPreview();
		}
		catch
		{
		}
	}

	public void PositionAndCropEnableHandler(ICommandState state)
	{
		try
		{
			// Suppresses macros only if no caller already did, and clears only the suppression it
			// set itself, so a caller that suppressed first keeps its flag.
			bool restoreShortcuts = !_suppressShortcuts;
			if (restoreShortcuts)
			{
				_suppressShortcuts = true;
			}
			IsCropEnabled = (bool)state.Value;
			if (IsPositioningEnabled != IsCropEnabled)
			{
				PositioningEnableHandler(state);
			}
			if (restoreShortcuts)
			{
				_suppressShortcuts = false;
			}
		}
		catch
		{
		}
	}

	public void DeltaParallexHandler(ICommandState state)
	{
		try
		{
			// The state value becomes the new parallax; it is not added to the old one. It must be
			// a boxed double or the cast throws into the catch.
			Parallex = (double)state.Value;
			KeepPreview();
		}
		catch
		{
		}
	}

	public void ZIndexSetHandler(ICommandState state)
	{
		try
		{
			// Goes through the ZIndex setter, so values below MIN_ZINDEX are rejected there.
			ZIndex = (int)state.Value;
			KeepPreview();
		}
		catch
		{
		}
	}

	public void LockToVirtualSetEnableHandler(ICommandState state)
	{
		try
		{
			// No KeepPreview call, so this toggle does not start a positioning session.
			IsLockedToVirtualSet = (bool)state.Value;
		}
		catch
		{
		}
	}

	public void ApplyToCompsEnableHandler(ICommandState state)
	{
		try
		{
			// Like the lock toggle, this does not start a positioning session.
			IsApplyToCompsEnabled = (bool)state.Value;
		}
		catch
		{
		}
	}

	public bool IsPositioningStarted
	{
		get
		{
			return _PositioningStarted;
		}
		set
		{
			// The rising edge raises PositioningStarted; the falling edge disposes the timer and
			// raises PositioningEnded, both with View as sender. Because the timer is disposed and
			// nulled here, the next KeepPreview creates a fresh one.
			if (_PositioningStarted != value)
			{
				_PositioningStarted = value;
				if (value && this.PositioningStarted != null)
				{
					this.PositioningStarted(View, new EventArgs());
				}
				if (!value)
				{
					if (_waitForPositionEndTimer != null)
					{
						_waitForPositionEndTimer.Dispose();
						_waitForPositionEndTimer = null;
					}
					if (this.PositioningEnded != null)
					{
						this.PositioningEnded(View, new EventArgs());
					}
				}
			}
		}
	}

	private void SendToMacro(string shortcut, object value)
	{
		// Macros are sent only when neither suppression flag is set and a view with a shortcuts
		// service exists.
		if (!_suppressShortcuts && !_isSuppressingChanges && View != null && View.ShortcutsService != null)
		{
			View.ShortcutsService.SentToMacros(View, shortcut, value);
		}
	}

	public void InitializePositioningPopup(ColumnList columnList, int defaultSource, FrameworkElement Positioner_Button, Action<Binding> SetBinding, ObjectDataProvider theColumnListSource, bool me = false)
	{
	}

	public void ShowEmbeddedEditor(ColumnList columnList, int defaultSource, Grid parentGrid, Action<Binding> SetBinding, ObjectDataProvider theColumnListSource, bool me = false)
	{
	}

	public void ShowEditor(ColumnList columnList, int defaultSource, FrameworkElement Positioner_Button, Action<Binding> SetBinding, ObjectDataProvider theColumnListSource, bool me = false)
	{
	}

	public void SuppressChanges()
	{
		// Starts a batch and clears the flags left from an earlier one.
		_isSuppressingChanges = true;
		_suppressedChanges = PositioningChangeType.None;
	}

	public void ResumeChanges()
	{
		// Leaves the batch without raising anything for the collected flags.
		_isSuppressingChanges = false;
	}

	public void ApplyChanges()
	{
		// The flag is cleared first; otherwise OnChange would merge the flags back and return. One
		// event is raised even when no change was collected.
		_isSuppressingChanges = false;
		OnChange(_suppressedChanges);
	}

	private void RowOptModel_ShortcutsServiceChanged(object sender, EventArgs e)
	{
		// Pushes the stored fields rather than the getter values, so a new service sees the
		// retained transform and crop even while those features are disabled.
		if ((object)View != null && (object)View.ShortcutsService != null)
		{
			View.ShortcutsService.UpdateState(View, "position_x", _position.X);
			View.ShortcutsService.UpdateState(View, "position_y", _position.Y);
			View.ShortcutsService.UpdateState(View, "rotation_x", _rotation.X);
			View.ShortcutsService.UpdateState(View, "rotation_y", _rotation.Y);
			View.ShortcutsService.UpdateState(View, "rotation_z", _rotation.Z);
			View.ShortcutsService.UpdateState(View, "scale_x", _scale.Horizontoal);
			View.ShortcutsService.UpdateState(View, "scale_y", _scale.Vertical);
			View.ShortcutsService.UpdateState(View, "parallex_delta_value", _parallex);
			View.ShortcutsService.UpdateState(View, "zindex_set_value", _zindex);
			View.ShortcutsService.UpdateState(View, "border_enable", _isBorderEnabled);
			View.ShortcutsService.UpdateState(View, "border_select_index", _borderIndex);
			View.ShortcutsService.UpdateState(View, "crop_enable", _isCropEnabled);
			View.ShortcutsService.UpdateState(View, "crop_left_value", _crop.Left);
			View.ShortcutsService.UpdateState(View, "crop_right_value", _crop.Right);
			View.ShortcutsService.UpdateState(View, "crop_up_value", _crop.Top);
			View.ShortcutsService.UpdateState(View, "crop_down_value", _crop.Bottom);
			View.ShortcutsService.UpdateState(View, "feather_value", _crop.Feather);
			View.ShortcutsService.UpdateState(View, "left_delta_value", _crop.Left - Crop.Left);
			View.ShortcutsService.UpdateState(View, "right_delta_value", _crop.Right - Crop.Right);
			View.ShortcutsService.UpdateState(View, "down_delta_value", _crop.Bottom - Crop.Bottom);
			View.ShortcutsService.UpdateState(View, "up_delta_value", _crop.Top - Crop.Top);
			View.ShortcutsService.UpdateState(View, "feather_delta_value", _crop.Feather - Crop.Feather);
		}
	}
}
