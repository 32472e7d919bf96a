/*
 * Turns presses on a control surface's utility row of buttons into shortcut triggers, changes to
 * shared delegate state and button lighting, according to the mode currently selected in the
 * shared MappableUtil. The constructor stores the owning FlexDual, StripeRow and MappableUtil.
 * Init must then supply the row's buttons and subscribe the press handler, because every other
 * method works from that list. On each press the handler finds the button's zero-based position in
 * the list and branches on the mode: macro banks, single and "all" outputs and mixes, buffer layer
 * and data presets, ME and media presets, on/off toggles, recording, mute, delegate banks and a
 * teleprompter/playback set. Most branches end by passing 1-based button numbers to
 * StripeRow.UpdateOnUtilityRow and refreshing the LCD. SetMix and SetOut work the other way round,
 * lighting the button whose bank name matches a source value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

public class UtilityRow
{
	/// <summary>
	/// Owning surface; supplies the shortcut generator, the colour scheme, the ME count, whether
	/// previz exists, the surface control loader and access to the other stripe row.
	/// </summary>
	private FlexDual _flexdual;

	/// <summary>
	/// Stripe row this utility row belongs to; its BankMode keys every per-bank name lookup, and it
	/// receives the 1-based lit-button arrays through UpdateOnUtilityRow.
	/// </summary>
	private StripeRow _stripeRow;

	/// <summary>
	/// Holds the selected mode (MapUtilDelSelected) and the choices that persist between presses,
	/// such as the chosen stripe, DDR, output, mix, on/off target, delegate bank and the stored
	/// buffer (Id, button) pairs.
	/// </summary>
	private MappableUtil _mappableUtil;

	/// <summary>
	/// Buttons of the row in surface order; a button's position in this list is the btnIndex that
	/// every branch of the press handler works from.
	/// </summary>
	private List<ButtonCS> _UtilRowBtns;

	/// <summary>
	/// Created in the constructor with case-insensitive ordinal keys; the property setter replaces
	/// the instance, so a dictionary assigned from outside keeps whatever comparer it was built
	/// with.
	/// </summary>
	private Dictionary<string, string> _SourcesPerOuts;

	private Dictionary<string, string> _SourcesPerMixes;

	/// <summary>
	/// Last teleprompter speed sent. Before each step it is refreshed from the shortcut state, so
	/// it keeps its own previous value only when that state is not a double.
	/// </summary>
	private double _teleprompterSpd;

	/// <summary>
	/// Step per speed press: starting from 0.0, four presses on the faster button reach the 1.0
	/// limit (0.25, 0.5, 0.75, 1.0).
	/// </summary>
	private const double _teleprompterSpdInterval = 0.25;

	private const double _def_telemprompterSpd = 0.0;

	/// <summary>
	/// Clamp bounds for the speed: 0.9 + 0.25 = 1.15 is held at 1.0, and -0.9 - 0.25 = -1.15 is
	/// held at -1.0.
	/// </summary>
	private const double _max_telemprompterSpd = 1.0;

	private const double _min_telemprompterSpd = -1.0;

	/// <summary>
	/// 1-based button numbers to light in the MEPreset and ONOFF modes; cleared at the start of
	/// each such press and handed to UpdateOnUtilityRow.
	/// </summary>
	private List<int> _listMaMePrevizPreset= new List<int>();

	public Dictionary<string, string> SourcesPerOuts
	{
		get
		{
			return _SourcesPerOuts;
		}
		set
		{
			_SourcesPerOuts = value;
		}
	}

	public Dictionary<string, string> SourcesPerMixes
	{
		get
		{
			return _SourcesPerMixes;
		}
		set
		{
			_SourcesPerMixes = value;
		}
	}

	/// <summary>
	/// The row handles no presses until Init supplies its buttons.
	/// </summary>
	public UtilityRow(FlexDual flexdual, StripeRow stripeRow, MappableUtil mappableUtil)
	{
		_flexdual = flexdual;
		_stripeRow = stripeRow;
		_mappableUtil = mappableUtil;
		// Ordinal case-insensitive keys, so "Cam1" and "CAM1" address the same entry.
		_SourcesPerOuts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		_SourcesPerMixes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// May be called again with the same or a new list; removing the handler before adding it
	/// leaves each button with exactly one subscription, so a press is never handled twice.
	/// </summary>
	public void Init(List<ButtonCS> btns)
	{
		_UtilRowBtns = btns;
		foreach (ButtonCS item in _UtilRowBtns)
		{
			item.ButtonPressedChanged -= Btn_ButtonPressedChanged;
			item.ButtonPressedChanged += Btn_ButtonPressedChanged;
		}
	}

	/// <summary>
	/// Dispatches a utility-row press on the selected mode. btnIndex is zero-based throughout,
	/// while every number passed to UpdateOnUtilityRow is 1-based, so button index 4 is lit as 5.
	/// </summary>
	private void Btn_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
	{
		ButtonCS item = e.ItemChanged;
		// Releases also raise this event; only the press edge acts, so each press triggers its
		// shortcut once.
		if (item == null || !item.IsBtnPressed)
		{
			return;
		}
		// A button not in the list from Init, such as one from another row, is ignored.
		int btnIndex = _UtilRowBtns.IndexOf(item);
		if (btnIndex == -1)
		{
			return;
		}
		// Any of the eight macro banks takes the same path, with the bank name carried into the
		// command text.
		if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank1 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank2 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank3 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank4 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank5 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank6 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank7 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank8)
		{
			// The enum name and the 1-based button build the command: MacroBank3 with btnIndex 4
			// gives "FlexDual MacroBank3 Btn 5".
			string command = $"{"FlexDual"} {_mappableUtil.MapUtilDelSelected} Btn {_UtilRowBtns.IndexOf(item) + 1}";
			_flexdual.ShrtCutGenerator.TriggerMacroShortcut(command);
			// After the macro fires, the DSK row colours for this stripe are refreshed.
			_flexdual.BtnColourScheme.UpdateDskRowForStripe(_stripeRow.StripeRowNum);
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT1 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT2 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT3 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT4 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT5 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT6 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT7 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUT8)
		{
			// The mode name picks the output, e.g. OUT2 gives "OUT2_crosspoint_source"; the button
			// picks the source from this bank's names at the same index.
			string shortcutName = $"{_mappableUtil.MapUtilDelSelected}{"_crosspoint_source"}";
			// A press past the end of this bank's name list does nothing.
			if (btnIndex < AbstractFlex.OutListOfNamesPerBanks[_stripeRow.BankMode].Count)
			{
				string sourceName = AbstractFlex.OutListOfNamesPerBanks[_stripeRow.BankMode].ElementAt(btnIndex);
				if (sourceName != null)
				{
					// Button names are custom short names; when a column carries that short name
					// its Id is sent, otherwise the name itself is.
					Column column = ColumnList.GetColumnList().GetColumnByCustomShortName(sourceName);
					if (column != null)
					{
						sourceName = column.Id;
					}
					_flexdual.ShrtCutGenerator.TriggerShortcut(shortcutName, sourceName);
				}
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX1 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX2 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX3 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX4 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX5 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX6 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX7 || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIX8)
		{
			// MIX3 gives "MIX3_output_source"; the source comes from this bank's mix names at the
			// button's index.
			string shortcutName = $"{_mappableUtil.MapUtilDelSelected}{"_output_source"}";
			if (btnIndex < AbstractFlex.MixListOfNamesPerBanks[_stripeRow.BankMode].Count)
			{
				string sourceName = AbstractFlex.MixListOfNamesPerBanks[_stripeRow.BankMode].ElementAt(btnIndex);
				if (sourceName != null)
				{
					Column column = ColumnList.GetColumnList().GetColumnByCustomShortName(sourceName);
					if (column != null)
					{
						sourceName = column.Id;
					}
					else
					{
						// With no column of that short name, a surface mapping whose value equals
						// the name, ignoring case, supplies its key as the source.
						KeyValuePair<string, string> mapping = ProductSurfaceDelegate.dictUI2SurfaceMappings.FirstOrDefault((KeyValuePair<string, string> KV) => KV.Value.EqualsIgnoreCase(sourceName));
						// If no mapping value matches, the entry at the button's position in the
						// mapping dictionary supplies its key, or an empty string when btnIndex is
						// not below the dictionary's count; e.g. btnIndex 2 with five mappings
						// gives the third entry's key.
						sourceName = (mapping.IsKeyValuePairDefault() ? ((!(btnIndex < ProductSurfaceDelegate.dictUI2SurfaceMappings.Count)) ? string.Empty : ProductSurfaceDelegate.dictUI2SurfaceMappings.ElementAt(btnIndex).Key) : mapping.Key);
					}
					// An empty result sends nothing.
					if (!string.IsNullOrEmpty(sourceName))
					{
						_flexdual.ShrtCutGenerator.TriggerShortcut(shortcutName, sourceName);
					}
				}
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR1_BFR5_LAYER_PST || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR6_BFR10_LAYER_PST || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
		{
			// The three layer modes map to groups 0, 1 and 2; the group picks which block of five
			// columns of this type is addressed and which stored (Id, button) pair is read and
			// written.
			int bufferGroup = -1;
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR1_BFR5_LAYER_PST)
			{
				bufferGroup = 0;
			}
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR6_BFR10_LAYER_PST)
			{
				bufferGroup = 1;
			}
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
			{
				bufferGroup = 2;
			}
			Column column = null;
			// Buttons 1–5 pick the layer inside the group: group 1 with btnIndex 2 takes the third
			// column of the second chunk, the eighth column of this type overall.
			if (btnIndex >= 0 && btnIndex <= 4)
			{
				// Columns of this type are split into groups of five, and the group must exist.
				// For example, with 12 such columns there are 3 chunks and the last holds only 2.
				// A press on button 3 or 4 in that last group then finds no column.
				if (bufferGroup >= ColumnList.GetColumnList().GetColumnByType((ColumnType)16).Chunk(5).Count())
				{
					return;
				}
				column = ColumnList.GetColumnList().GetColumnByType((ColumnType)16).Chunk(5).ElementAt(bufferGroup)
					.ElementAtOrDefault(btnIndex);
				if (column != null)
				{
					if (bufferGroup == 0)
					{
						// The column Id and the 1-based button are stored so that later preset
						// presses know their target and the layer button can be relit.
						_mappableUtil.Bfr_1_5_Layer_Name = (column.Id, btnIndex + 1);
					}
					else if (bufferGroup == 1)
					{
						_mappableUtil.Bfr_6_10_Layer_Name = (column.Id, btnIndex + 1);
					}
					else if (bufferGroup == 2)
					{
						_mappableUtil.Bfr_11_15_Layer_Name = (column.Id, btnIndex + 1);
					}
				}
			}
			else if (btnIndex >= 8 && btnIndex <= 23)
			{
				ShortcutEventArgs args = new ShortcutEventArgs();
				// One of the three branches below always replaces this, because one of the three
				// layer modes matched to get here.
				args.ShortcutName = string.Empty;
				if (bufferGroup == 0)
				{
					// The stored Id is lowercased into the shortcut name: an Id "Abc" gives
					// "abc_title_select_anim_preset".
					args.ShortcutName = _mappableUtil.Bfr_1_5_Layer_Name.Item1.ToLower() + "_title_select_anim_preset";
				}
				else if (bufferGroup == 1)
				{
					args.ShortcutName = _mappableUtil.Bfr_6_10_Layer_Name.Item1.ToLower() + "_title_select_anim_preset";
				}
				else if (bufferGroup == 2)
				{
					args.ShortcutName = _mappableUtil.Bfr_11_15_Layer_Name.Item1.ToLower() + "_title_select_anim_preset";
				}
				args.SetValue("preset", btnIndex - 7);
				_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(args.ShortcutName, args);
			}
			// The stored layer button is relit after every press in this mode, whether it picked a
			// layer or a preset, so the chosen layer stays shown; Item2 is already 1-based.
			if (bufferGroup == 0)
			{
				_stripeRow.UpdateOnUtilityRow(_mappableUtil.Bfr_1_5_Layer_Name.Item2);
			}
			else if (bufferGroup == 1)
			{
				_stripeRow.UpdateOnUtilityRow(_mappableUtil.Bfr_6_10_Layer_Name.Item2);
			}
			else if (bufferGroup == 2)
			{
				_stripeRow.UpdateOnUtilityRow(_mappableUtil.Bfr_11_15_Layer_Name.Item2);
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR1_BFR5_DATA_PST || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR6_BFR10_DATA_PST || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR11_BFR15_DATA_PST)
		{
			// Same scheme as the layer presets, but using the three Data pairs and the
			// "_title_select_data_preset" shortcut.
			int bufferGroup = -1;
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR1_BFR5_DATA_PST)
			{
				bufferGroup = 0;
			}
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR6_BFR10_DATA_PST)
			{
				bufferGroup = 1;
			}
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.BFR11_BFR15_DATA_PST)
			{
				bufferGroup = 2;
			}
			Column column = null;
			if (btnIndex >= 0 && btnIndex <= 4)
			{
				// Same group bound as the layer path: with 12 columns of this type only groups 0–2
				// exist.
				if (bufferGroup >= ColumnList.GetColumnList().GetColumnByType((ColumnType)16).Chunk(5).Count())
				{
					return;
				}
				column = ColumnList.GetColumnList().GetColumnByType((ColumnType)16).Chunk(5).ElementAt(bufferGroup)
					.ElementAtOrDefault(btnIndex);
				if (column != null)
				{
					if (bufferGroup == 0)
					{
						_mappableUtil.Bfr_1_5_Data_Name = (column.Id, btnIndex + 1);
					}
					else if (bufferGroup == 1)
					{
						_mappableUtil.Bfr_6_10_Data_Name = (column.Id, btnIndex + 1);
					}
					else if (bufferGroup == 2)
					{
						_mappableUtil.Bfr_11_15_Data_Name = (column.Id, btnIndex + 1);
					}
				}
			}
			else if (btnIndex >= 8 && btnIndex <= 23)
			{
				// ShortcutName is set by one of the three branches below, since bufferGroup is
				// always 0, 1 or 2 here.
				ShortcutEventArgs args = new ShortcutEventArgs();
				if (bufferGroup == 0)
				{
					args.ShortcutName = _mappableUtil.Bfr_1_5_Data_Name.Item1.ToLower() + "_title_select_data_preset";
				}
				else if (bufferGroup == 1)
				{
					args.ShortcutName = _mappableUtil.Bfr_6_10_Data_Name.Item1.ToLower() + "_title_select_data_preset";
				}
				else if (bufferGroup == 2)
				{
					args.ShortcutName = _mappableUtil.Bfr_11_15_Data_Name.Item1.ToLower() + "_title_select_data_preset";
				}
				// Preset btnIndex - 7, so index 10 sends preset 3.
				args.SetValue("preset", btnIndex - 7);
				_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(args.ShortcutName, args);
			}
			if (bufferGroup == 0)
			{
				_stripeRow.UpdateOnUtilityRow(_mappableUtil.Bfr_1_5_Data_Name.Item2);
			}
			else if (bufferGroup == 1)
			{
				_stripeRow.UpdateOnUtilityRow(_mappableUtil.Bfr_6_10_Data_Name.Item2);
			}
			else if (bufferGroup == 2)
			{
				_stripeRow.UpdateOnUtilityRow(_mappableUtil.Bfr_11_15_Data_Name.Item2);
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp || _mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
		{
			// Both comp modes share the stripe, follow-preview and comp-bin logic, driven by the
			// press index.
			SetMaMePreVizComp(btnIndex);
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MediaPreset)
		{
			// Buttons 1–5 choose ddr1–ddr4 or sound. Any press past index 4 makes the branch for
			// the current choice match again, so that choice stays stored and its button is relit.
			UnToggleAllBtns();
			List<int> pressed = new List<int>();
			// Example: with ddr2 current and btnIndex 14, the first test fails and the second
			// matches through btnIndex > 4, so ddr2 is kept and button 2 is lit.
			if (btnIndex == 0 || (btnIndex > 4 && _mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr1))
			{
				_mappableUtil.TheDDrDelegate = NxGenCS.DDRDelegates.ddr1;
				item.IsToggled = true;
				pressed.Add(1);
			}
			else if (btnIndex == 1 || (btnIndex > 4 && _mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr2))
			{
				_mappableUtil.TheDDrDelegate = NxGenCS.DDRDelegates.ddr2;
				item.IsToggled = true;
				pressed.Add(2);
			}
			else if (btnIndex == 2 || (btnIndex > 4 && _mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr3))
			{
				_mappableUtil.TheDDrDelegate = NxGenCS.DDRDelegates.ddr3;
				item.IsToggled = true;
				pressed.Add(3);
			}
			else if (btnIndex == 3 || (btnIndex > 4 && _mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr4))
			{
				_mappableUtil.TheDDrDelegate = NxGenCS.DDRDelegates.ddr4;
				item.IsToggled = true;
				pressed.Add(4);
			}
			else if (btnIndex == 4 || (btnIndex > 4 && _mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.sound))
			{
				_mappableUtil.TheDDrDelegate = NxGenCS.DDRDelegates.sound;
				item.IsToggled = true;
				pressed.Add(5);
			}
			// Only a selection press (index 0–4) reads the chosen source's current preset and
			// lights it as button preset + 13; a stored preset 2 lights button 15, the same button
			// that loads preset 2 below.
			if (btnIndex <= 4 && pressed.Count == 1)
			{
				object state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState($"{_mappableUtil.TheDDrDelegate}_select_preset");
				if (state is int)
				{
					int preset = (int)state;
					pressed.Add(preset + 1 + 12);
				}
				else if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr3)
				{
					state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("gfx1_select_preset");
					if (state is int)
					{
						int preset = (int)state;
						pressed.Add(preset + 1 + 12);
					}
				}
				else if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr4)
				{
					state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("gfx2_select_preset");
					if (state is int)
					{
						int preset = (int)state;
						pressed.Add(preset + 1 + 12);
					}
				}
			}
			// Buttons from index 12 load preset btnIndex - 12 on the current source, e.g. index 15
			// loads preset 3 and lights button 16. Indices 5–11 only relight the source.
			if (btnIndex >= 12)
			{
				int presetIndex = btnIndex - 12;
				string ddrName = string.Empty;
				if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr1)
				{
					ddrName = _mappableUtil.TheDDrDelegate.ToString();
				}
				else if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr2)
				{
					ddrName = _mappableUtil.TheDDrDelegate.ToString();
				}
				else if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr3)
				{
					// ddr3 and ddr4 keep their own name only when a column named DDR3 or DDR4
					// exists; otherwise the preset goes to gfx1 or gfx2.
					if (Switcher.TheColumnList.GetColumnByName("DDR3") != null)
					{
						ddrName = _mappableUtil.TheDDrDelegate.ToString();
					}
					else
					{
						ddrName = "gfx1";
					}
				}
				else if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.ddr4)
				{
					if (Switcher.TheColumnList.GetColumnByName("DDR4") != null)
					{
						ddrName = _mappableUtil.TheDDrDelegate.ToString();
					}
					else
					{
						ddrName = "gfx2";
					}
				}
				else if (_mappableUtil.TheDDrDelegate == NxGenCS.DDRDelegates.sound)
				{
					ddrName = NxGenCS.DDRDelegates.sound.ToString();
				}
				ShortcutEventArgs args = new ShortcutEventArgs($"{ddrName}_select_preset", presetIndex);
				_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(args.ShortcutName, args, (ShortcutProcessing)1);
				pressed.Add(btnIndex + 1);
			}
			// The array may hold the source button, the preset button or both.
			_stripeRow.UpdateOnUtilityRow(pressed.ToArray());
			_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MEPreset)
		{
			// Buttons 1–10 pick the stripe stored in Ma_Me8_Previz. Any press past index 9 makes
			// the branch for the stored stripe match again, keeping it and relighting its button.
			UnToggleAllBtns();
			_listMaMePrevizPreset.Clear();
			if (btnIndex == 0 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)512))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)512;
				_listMaMePrevizPreset.Add(1);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 1 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)1))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)1;
				_listMaMePrevizPreset.Add(2);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 2 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)2))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)2;
				_listMaMePrevizPreset.Add(3);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 3 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)4))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)4;
				_listMaMePrevizPreset.Add(4);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 4 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)8))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)8;
				_listMaMePrevizPreset.Add(5);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 5 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)16))
			{
				// With exactly four columns of type 8 and previz present, button 6 stores
				// (Stripe)256 instead of 16; a later press past index 9 then matches the button-10
				// branch and lights the previz button.
				if (ColumnList.GetColumnList().GetColumnByType((ColumnType)8).Count == 4 && _flexdual.HasPreviz)
				{
					_mappableUtil.Ma_Me8_Previz = (Stripe)256;
				}
				else
				{
					_mappableUtil.Ma_Me8_Previz = (Stripe)16;
				}
				_listMaMePrevizPreset.Add(6);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 6 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)32))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)32;
				_listMaMePrevizPreset.Add(7);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 7 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)64))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)64;
				_listMaMePrevizPreset.Add(8);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 8 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)128))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)128;
				_listMaMePrevizPreset.Add(9);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			else if (btnIndex == 9 || (btnIndex > 9 && _mappableUtil.Ma_Me8_Previz == (Stripe)256))
			{
				_mappableUtil.Ma_Me8_Previz = (Stripe)256;
				// The previz button number is 1 + MECount + 1: with four MEs it is 6, matching the
				// remapping above, and with eight MEs it is 10.
				int bfr = 1;
				int meCount = _flexdual.MECount;
				int ddr = 1;
				int previzButton = bfr + meCount + ddr;
				_listMaMePrevizPreset.Add(previzButton);
				_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
			}
			// Indices 15 and up load E-MEM register btnIndex - 15 on the stored stripe, e.g. index
			// 17 loads register 2 and lights button 18.
			if (btnIndex >= 15)
			{
				item.TreatAsButton = true;
				int ememIndex = btnIndex - 15;
				// The stripe's enum name prefixes the shortcut, giving "<stripe>_load_from_emem".
				string shortcut = $"{_mappableUtil.Ma_Me8_Previz}{"_load_from_emem"}";
				_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortcut, ememIndex);
				_listMaMePrevizPreset.Add(btnIndex + 1);
			}
			_stripeRow.UpdateOnUtilityRow(_listMaMePrevizPreset.ToArray());
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUTALL)
		{
			// The crosspoint output count comes from the product setting; a missing, non-numeric
			// or non-positive value makes the press do nothing, not even clear the lighting.
			string setting = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");
			if (setting != null && int.TryParse(setting, out var outputCount) && outputCount > 0)
			{
				UnToggleAllBtns();
				List<int> pressed = new List<int>();
				// Buttons below outputCount choose the output, and the rest pick its source. With
				// outputCount 4, index 5 matches the branch for the stored output and relights it.
				// Index 4 equals the count, so no branch matches and only the source button is
				// lit.
				if (btnIndex == 0 || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out1))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out1;
					pressed.Add(1);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 1 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out2))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out2;
					pressed.Add(2);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 2 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out3))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out3;
					pressed.Add(3);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 3 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out4))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out4;
					pressed.Add(4);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 4 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out5))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out5;
					pressed.Add(5);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 5 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out6))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out6;
					pressed.Add(6);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 6 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out7))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out7;
					// Out7 lights button 7.
					pressed.Add(7);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 7 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.OutAllSetTo == MappableUtil.OutAll.Out8))
				{
					_mappableUtil.OutAllSetTo = MappableUtil.OutAll.Out8;
					pressed.Add(8);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				// Source buttons start at outputCount; the names list is indexed by the same
				// btnIndex, so its first outputCount entries sit at the selector positions.
				if (btnIndex >= outputCount)
				{
					item.TreatAsButton = true;
					// The output name is lowercased here: Out3 gives "out3_crosspoint_source".
					string shortcutName = $"{_mappableUtil.OutAllSetTo.ToString().ToLower()}{"_crosspoint_source"}";
					// TryGetValue keeps a bank with no name list from throwing; the press then
					// lights only the output selector.
					if (AbstractFlex.OutAllListOfNamesPerBanks.TryGetValue(_stripeRow.BankMode, out var names) && btnIndex < names.Count())
					{
						string sourceName = names.ElementAt(btnIndex);
						if (sourceName != null)
						{
							Column column = ColumnList.GetColumnList().GetColumnByCustomShortName(sourceName);
							if (column != null)
							{
								sourceName = column.Id;
							}
							_flexdual.ShrtCutGenerator.TriggerShortcut(shortcutName, sourceName);
							pressed.Add(btnIndex + 1);
						}
					}
				}
				_stripeRow.UpdateOnUtilityRow(pressed.ToArray());
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIXALL)
		{
			// Same layout as OUTALL, but the count comes from the standard outputs setting and the
			// shortcut is "<mix>_output_source".
			string setting = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");
			if (setting != null && int.TryParse(setting, out var outputCount) && outputCount > 0)
			{
				UnToggleAllBtns();
				List<int> pressed = new List<int>();
				// Button 1 needs index < outputCount, which always holds here because outputCount
				// is positive.
				if ((btnIndex == 0 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix1))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix1;
					pressed.Add(1);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 1 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix2))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix2;
					pressed.Add(2);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 2 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix3))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix3;
					pressed.Add(3);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 3 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix4))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix4;
					pressed.Add(4);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 4 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix5))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix5;
					pressed.Add(5);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 5 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix6))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix6;
					pressed.Add(6);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 6 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix7))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix7;
					// Mix7 lights button 7.
					pressed.Add(7);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				else if ((btnIndex == 7 && btnIndex < outputCount) || (btnIndex > outputCount && _mappableUtil.MixAllSetTo == MappableUtil.MixAll.Mix8))
				{
					_mappableUtil.MixAllSetTo = MappableUtil.MixAll.Mix8;
					pressed.Add(8);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
				}
				// Records whether a source shortcut was sent; only when none was sent is the row
				// relit at the end of this branch.
				bool triggered = false;
				if (btnIndex >= outputCount)
				{
					item.TreatAsButton = true;
					string shortcutName = $"{_mappableUtil.MixAllSetTo}{"_output_source"}";
					if (btnIndex < AbstractFlex.MixAllListOfNamesPerBanks[_stripeRow.BankMode].Count)
					{
						string sourceName = AbstractFlex.MixAllListOfNamesPerBanks[_stripeRow.BankMode].ElementAt(btnIndex);
						if (sourceName != null)
						{
							Column column = ColumnList.GetColumnList().GetColumnByCustomShortName(sourceName);
							if (column != null)
							{
								sourceName = column.Id;
							}
							else
							{
								// Resolution order: a column with that short name, then a surface
								// mapping whose value matches, then the fixed labels below.
								KeyValuePair<string, string> mapping = ProductSurfaceDelegate.dictUI2SurfaceMappings.FirstOrDefault((KeyValuePair<string, string> KV) => KV.Value.EqualsIgnoreCase(sourceName));
								if (mapping.IsKeyValuePairDefault())
								{
									// These fixed labels mirror SetMix's mapping in the other
									// direction: "PGM", "PGM CLN" and "PRV" become "Program",
									// "program_clean" and "Preview", and the four colour names
									// become "color:0" to "color:3".
									if (sourceName.FastEquals("PGM", true))
									{
										sourceName = "Program";
									}
									else if (sourceName.FastEquals("PGM CLN", true))
									{
										sourceName = "program_clean";
									}
									else if (sourceName.FastEquals("PRV", true))
									{
										sourceName = "Preview";
									}
									else if (sourceName.FastEquals("green", true) || sourceName.FastEquals("GREN", true))
									{
										sourceName = "color:0";
									}
									else if (sourceName.FastEquals("gold", true))
									{
										sourceName = "color:1";
									}
									else if (sourceName.FastEquals("blue", true))
									{
										sourceName = "color:2";
									}
									else if (sourceName.FastEquals("red", true))
									{
										sourceName = "color:3";
									}
									else
									{
										// An unknown label leaves an empty source, so nothing is
										// sent, but the button is still added to the lit list.
										sourceName = string.Empty;
									}
								}
								else
								{
									sourceName = mapping.Key;
								}
							}
							if (!string.IsNullOrEmpty(sourceName))
							{
								triggered = true;
								_flexdual.ShrtCutGenerator.TriggerShortcut(shortcutName, sourceName);
							}
							pressed.Add(btnIndex + 1);
						}
					}
				}
				if (!triggered)
				{
					_stripeRow.UpdateOnUtilityRow(pressed.ToArray());
				}
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ONOFF)
		{
			// Acts only when this bank has an on/off column list. Buttons 1–3 pick chroma key,
			// procamp or crop; a press from index 2 on also toggles that feature on the column at
			// the same index.
			if (_mappableUtil.DictOnOff.ContainsKey(_stripeRow.BankMode))
			{
				UnToggleAllBtns();
				_listMaMePrevizPreset.Clear();
				if (btnIndex == 0 || (btnIndex > 2 && _mappableUtil.OnOffDel == MappableUtil.OnOff.ChromeKey))
				{
					// Picking the target already selected changes nothing and relights nothing.
					if (_mappableUtil.OnOffDel != MappableUtil.OnOff.ChromeKey)
					{
						_mappableUtil.OnOffDel = MappableUtil.OnOff.ChromeKey;
						_listMaMePrevizPreset.Add(1);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
						_stripeRow.UpdateOnUtilityRow(_listMaMePrevizPreset.ToArray());
					}
				}
				else if (btnIndex == 1 || (btnIndex > 2 && _mappableUtil.OnOffDel == MappableUtil.OnOff.ProcAmp))
				{
					if (_mappableUtil.OnOffDel != MappableUtil.OnOff.ProcAmp)
					{
						_mappableUtil.OnOffDel = MappableUtil.OnOff.ProcAmp;
						_listMaMePrevizPreset.Add(2);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
						_stripeRow.UpdateOnUtilityRow(_listMaMePrevizPreset.ToArray());
					}
				}
				else if ((btnIndex == 2 || (btnIndex > 2 && _mappableUtil.OnOffDel == MappableUtil.OnOff.Crap)) && _mappableUtil.OnOffDel != MappableUtil.OnOff.Crap)
				{
					// The crop choice folds the same already-selected test into its condition.
					_mappableUtil.OnOffDel = MappableUtil.OnOff.Crap;
					_listMaMePrevizPreset.Add(3);
					_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					_stripeRow.UpdateOnUtilityRow(_listMaMePrevizPreset.ToArray());
				}
				// Index 2 is also the crop selector, so a press there selects crop and, if the
				// list has a column at index 2, toggles a feature on that column.
				if (btnIndex >= 2 && btnIndex < _mappableUtil.DictOnOff[_stripeRow.BankMode].Count())
				{
					// Columns without an Input are skipped.
					Column colSelected = _mappableUtil.DictOnOff[_stripeRow.BankMode].ElementAt(btnIndex);
					if (colSelected != null && colSelected.Input != null)
					{
						if (_mappableUtil.OnOffDel == MappableUtil.OnOff.ChromeKey)
						{
							// The new value is the inverse of the column's current UI-enabled
							// state, read inside the invoked delegate; only this chroma key name
							// lowercases the Id.
							string shortcut = $"{colSelected.Id.ToString().ToLower()}{"_matte_is_enabled"}";
							NetUtilities.InvokeIfNecessary(delegate
							{
								ShortcutEventArgs args = new ShortcutEventArgs();
								args.ShortcutName = shortcut;
								args.Value = !colSelected.Input.Matte.IsUiEnabled;
								_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortcut, args);
							});
						}
						else if (_mappableUtil.OnOffDel == MappableUtil.OnOff.ProcAmp)
						{
							string shortcut = $"{colSelected.Id}{"_procamp_is_enabled"}";
							NetUtilities.InvokeIfNecessary(delegate
							{
								_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortcut, !colSelected.Input.Procamp.IsUiEnabled);
							});
						}
						else if (_mappableUtil.OnOffDel == MappableUtil.OnOff.Crap)
						{
							string shortcut = $"{colSelected.Id}{"_crop_enabled"}";
							NetUtilities.InvokeIfNecessary(() => _flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortcut, !colSelected.Input.Crop.IsUiEnabled));
						}
					}
				}
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.REC)
		{
			// Names come from this bank's recordable list; the entry "All" toggles recording as a
			// whole instead of one source.
			if (AbstractFlex.AllMixesAndInputsListOfRecordables.ContainsKey(_stripeRow.BankMode) && btnIndex < AbstractFlex.AllMixesAndInputsListOfRecordables[_stripeRow.BankMode].Count)
			{
				string sourceName = AbstractFlex.AllMixesAndInputsListOfRecordables[_stripeRow.BankMode].ElementAt(btnIndex);
				if (sourceName != null)
				{
					if (sourceName.FastEquals("All", true))
					{
						Shortcuts.GetShortcuts().TriggerShortcut("record_toggle");
					}
					else
					{
						foreach (Components.UI.Record.RecordRow row in _flexdual.GetListOfRecordableSources())
						{
							// Recorder rows are matched to the button name by rewriting their
							// source names: "Output2" becomes "Mix 2" and "Input5" becomes "5",
							// compared ignoring case. Every matching row is toggled.
							if ((row.Source.Name.StartsWith("Output", StringComparison.OrdinalIgnoreCase) && row.Source.Name.Replace("Output", "Mix ", StringComparison.OrdinalIgnoreCase).FastEquals(sourceName, true)) || (row.Source.Name.StartsWith("Input", StringComparison.OrdinalIgnoreCase) && row.Source.Name.Replace("Input", "", StringComparison.OrdinalIgnoreCase).FastEquals(sourceName, true)))
							{
								ShortcutEventArgs args = new ShortcutEventArgs();
								args.ShortcutName = "record_setting";
								// The setting name uses the 1-based row, so Index 0 gives
								// "row_1_ischecked"; the value is the inverse of IsChecked as
								// "True" or "False".
								args.SetValue("setting", "row_" + (row.Index + 1) + "_ischecked");
								args.SetValue("value", (!row.IsChecked).ToString());
								Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
							}
						}
					}
				}
			}
		}
		else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MUTETOGL)
		{
			if (AbstractFlex.ListOfAudio.ContainsKey(_stripeRow.BankMode) && btnIndex < AbstractFlex.ListOfAudio[_stripeRow.BankMode].Count)
			{
				// The stream at the button's index in this bank's audio list has its mute flipped.
				IAudioStream audioStream = AbstractFlex.ListOfAudio[_stripeRow.BankMode].ElementAt(btnIndex);
				if (audioStream != null)
				{
					audioStream.Mute = !audioStream.Mute;
					// Re-raising the mode event refreshes this row's display, and the other stripe
					// row is refreshed too when it also shows the mute mode, so both agree on the
					// new state.
					_mappableUtil.ForceEventOnMapUtilDelOptionsChanged();
					if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Top && _flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MUTETOGL)
					{
						_flexdual.StripeRowBot.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
					}
					else if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom && _flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MUTETOGL)
					{
						_flexdual.StripeRowTop.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
					}
				}
			}
		}
		else
		{
			// Every other mode except TELE_PRMT ends here; among them only DLGT_BANKS acts.
			if (_mappableUtil.MapUtilDelSelected != MappableUtil.MapUtilDelOptions.TELE_PRMT)
			{
				if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.DLGT_BANKS)
				{
					UnToggleAllBtns();
					List<int> pressed = new List<int>();
					// Buttons 1–8 pick the delegate bank. A press past index 9 makes the branch
					// for the stored bank match again and relights it; indices 8 and 9 match
					// nothing but still save and reapply the stored bank.
					if (btnIndex == 0 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank1))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank1;
						pressed.Add(1);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 1 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank2))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank2;
						pressed.Add(2);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 2 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank3))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank3;
						pressed.Add(3);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 3 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank4))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank4;
						pressed.Add(4);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 4 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank5))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank5;
						pressed.Add(5);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 5 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank6))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank6;
						pressed.Add(6);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 6 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank7))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank7;
						pressed.Add(7);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					else if (btnIndex == 7 || (btnIndex > 9 && _mappableUtil.DelegateBank == MappableUtil.DlgtBanks.Bank8))
					{
						_mappableUtil.DelegateBank = MappableUtil.DlgtBanks.Bank8;
						pressed.Add(8);
						_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
					}
					// The bank is kept in the session under a key per surface and stripe row,
					// "flexdual_<SurfaceID>_stripeRow<row>_dlgt_mappables".
					SessionHandler.GetSessionHandler().SetAttribute($"flexdual_{_flexdual.SurfaceID}_stripeRow{_stripeRow.StripeRowNum}_dlgt_mappables", _mappableUtil.DelegateBank.ToString(), false);
					// The mappable delegate buttons are reloaded from the table for the chosen
					// bank.
					_stripeRow.TheMappableUtil.UpdateMappableUtilityDelegateBtns(MappableUtil.UtilityMappablesPerDlgtBanks[_mappableUtil.DelegateBank]);
					_stripeRow.UpdateOnUtilityRow(pressed.ToArray());
				}
				return;
			}
			// Teleprompter/playback layout: indices 0–3 are previous, stop, play and next, and 5
			// and 6 slow down and speed up. Button 3 (play) is lit along with the pressed button
			// while playback is running.
			if (btnIndex == 0)
			{
				item.TreatAsButton = true;
				Shortcuts.GetShortcuts().TriggerShortcut("livestory_prev_segment");
				object state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("livestory_is_playing");
				if (state is bool)
				{
					bool isPlaying = (bool)state;
					_stripeRow.UpdateOnUtilityRow(isPlaying ? new int[2] { btnIndex + 1, 3 } : new int[1] { btnIndex + 1 });
				}
			}
			else if (btnIndex == 1)
			{
				item.TreatAsButton = true;
				Shortcuts.GetShortcuts().TriggerShortcut("livestory_stop");
				_stripeRow.UpdateOnUtilityRow(btnIndex + 1);
			}
			else if (btnIndex == 2)
			{
				// Play is toggled on if already playing before the play shortcut fires; this press
				// does not call UpdateOnUtilityRow.
				object state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("livestory_is_playing");
				if (state is bool && (bool)state)
				{
					item.IsToggled = true;
				}
				Shortcuts.GetShortcuts().TriggerShortcut("livestory_play");
			}
			else if (btnIndex == 3)
			{
				item.TreatAsButton = true;
				Shortcuts.GetShortcuts().TriggerShortcut("livestory_next_segment");
				object state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("livestory_is_playing");
				if (state is bool)
				{
					bool isPlaying = (bool)state;
					_stripeRow.UpdateOnUtilityRow(isPlaying ? new int[2] { 3, btnIndex + 1 } : new int[1] { btnIndex + 1 });
				}
			}
			else if (btnIndex == 5)
			{
				item.TreatAsButton = true;
				// The current speed is read first so that changes made elsewhere are stepped from;
				// then it drops by 0.25 and is clamped, e.g. 0.0 gives -0.25 and -1.0 stays at
				// -1.0.
				object speedState = Shortcuts.GetShortcuts().GetState("livestory_teleprompter_speed");
				if (speedState is double)
				{
					double speed = (double)speedState;
					_teleprompterSpd = speed;
				}
				_teleprompterSpd -= _teleprompterSpdInterval;
				if (_teleprompterSpd < _min_telemprompterSpd)
				{
					_teleprompterSpd = _min_telemprompterSpd;
				}
				Shortcuts.GetShortcuts().TriggerShortcut("livestory_teleprompter_speed", _teleprompterSpd);
				object state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("livestory_is_playing");
				if (state is bool)
				{
					bool isPlaying = (bool)state;
					_stripeRow.UpdateOnUtilityRow(isPlaying ? new int[2] { 3, btnIndex + 1 } : new int[1] { btnIndex + 1 });
				}
			}
			else if (btnIndex == 6)
			{
				item.TreatAsButton = true;
				object speedState = Shortcuts.GetShortcuts().GetState("livestory_teleprompter_speed");
				if (speedState is double)
				{
					double speed = (double)speedState;
					_teleprompterSpd = speed;
				}
				// Same read-step-clamp as slowing down: 0.75 gives 1.0, and 1.0 would give 1.25,
				// held at 1.0.
				_teleprompterSpd += _teleprompterSpdInterval;
				if (_teleprompterSpd > _max_telemprompterSpd)
				{
					_teleprompterSpd = _max_telemprompterSpd;
				}
				Shortcuts.GetShortcuts().TriggerShortcut("livestory_teleprompter_speed", _teleprompterSpd);
				object state = _flexdual.ShrtCutGenerator.TheShortcuts.GetState("livestory_is_playing");
				if (state is bool)
				{
					bool isPlaying = (bool)state;
					_stripeRow.UpdateOnUtilityRow(isPlaying ? new int[2] { 3, btnIndex + 1 } : new int[1] { btnIndex + 1 });
				}
			}
		}
	}

	/// <summary>
	/// Selects which stripe the composition delegate targets and toggles the follow-preview mode.
	/// The button layout depends on the ME count: 2, 4 or 8. Buttons 7 to 23 load a comp bin on the
	/// picked stripe. Without an index (a preview change has already moved the stripe) it relights
	/// the current stripe: 6 is past the stripe and follow-preview buttons and before the comp bins.
	/// </summary>
	public void SetMaMePreVizComp(int index = 6)
	{
		List<int> pressed = new List<int>();
		// With two MEs the main comp mode has stripe buttons 1–4 and follow-preview on 5. With
		// four or eight MEs it has stripe buttons 1–5 and follow on 6. With four MEs and previz,
		// the previz comp mode has the previz stripe on 1 and follow on 2.
		if (_flexdual.MECount == 2)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
			{
				// Index 0 selects stripe 512; any index above 4, including the default 6, matches
				// the branch for the stored stripe and relights it.
				if (index == 0 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)512))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)512;
					pressed.Add(1);
				}
				else if (index == 1 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)1))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)1;
					pressed.Add(2);
				}
				else if (index == 2 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)2))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)2;
					pressed.Add(3);
				}
				else if (index == 3)
				{
					// Button 4 stores stripe 256 only when previz exists, and it switches
					// follow-preview off.
					if (_flexdual.HasPreviz || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)256))
					{
						_mappableUtil.Ma_Me1_Me4 = (Stripe)256;
					}
					if (_mappableUtil.Ma_Me1_Me4_Follow_Preview)
					{
						_mappableUtil.Ma_Me1_Me4_Follow_Preview = !_mappableUtil.Ma_Me1_Me4_Follow_Preview;
					}
					pressed.Add(4);
				}
				// The follow button is relit whenever previz exists and follow-preview is on, even
				// when another button was pressed.
				if (index == 4 || (_flexdual.HasPreviz && _mappableUtil.Ma_Me1_Me4_Follow_Preview))
				{
					if (index == 4)
					{
						_mappableUtil.Ma_Me1_Me4_Follow_Preview = !_mappableUtil.Ma_Me1_Me4_Follow_Preview;
						// When follow is switched on and the preview source is a type-8 column on
						// a stripe other than the stored one, the preview row is moved to that
						// column and the method returns before any lighting or comp-bin load.
						if (_mappableUtil.Ma_Me1_Me4_Follow_Preview && Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn().Type == (ColumnType)8 && _mappableUtil.Ma_Me1_Me4 != ProcessSourceChanges.ColumnPerStripe.First((KeyValuePair<Stripe, Column> sc) => ReferenceEquals(sc.Value, Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn())).Key)
						{
							_mappableUtil.SetMainPreviewRow(Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn());
							return;
						}
					}
					// Only lit while follow-preview is on, so switching it off leaves button 5
					// dark.
					if (_mappableUtil.Ma_Me1_Me4_Follow_Preview)
					{
						pressed.Add(5);
					}
				}
			}
		}
		else if (_flexdual.MECount == 4)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
			{
				if (index == 0 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)512))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)512;
					pressed.Add(1);
				}
				else if (index == 1 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)1))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)1;
					pressed.Add(2);
				}
				else if (index == 2 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)2))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)2;
					pressed.Add(3);
				}
				else if (index == 3 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)4))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)4;
					pressed.Add(4);
				}
				else if (index == 4 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)8))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)8;
					pressed.Add(5);
				}
				// Follow-preview sits on button 6 here and is relit on any press while it is on.
				if (index == 5 || _mappableUtil.Ma_Me1_Me4_Follow_Preview)
				{
					if (index == 5)
					{
						_mappableUtil.Ma_Me1_Me4_Follow_Preview = !_mappableUtil.Ma_Me1_Me4_Follow_Preview;
						if (_mappableUtil.Ma_Me1_Me4_Follow_Preview && Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn().Type == (ColumnType)8 && _mappableUtil.Ma_Me1_Me4 != ProcessSourceChanges.ColumnPerStripe.First((KeyValuePair<Stripe, Column> sc) => ReferenceEquals(sc.Value, Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn())).Key)
						{
							_mappableUtil.SetMainPreviewRow(Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn());
							return;
						}
					}
					if (_mappableUtil.Ma_Me1_Me4_Follow_Preview)
					{
						pressed.Add(6);
					}
				}
			}
			else if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp && _flexdual.HasPreviz)
			{
				// Index 0 selects stripe 256; any higher index relights it while it is stored.
				if (index == 0 || (index > 0 && _mappableUtil.Ma_Me1_Me4 == (Stripe)256))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)256;
					pressed.Add(1);
				}
				// Toggled by button 2, without the preview-row jump used by the other follow
				// buttons.
				if (index == 1 || _mappableUtil.Ma_Me1_Me4_Follow_Preview)
				{
					if (index == 1)
					{
						_mappableUtil.Ma_Me1_Me4_Follow_Preview = !_mappableUtil.Ma_Me1_Me4_Follow_Preview;
					}
					if (_mappableUtil.Ma_Me1_Me4_Follow_Preview)
					{
						pressed.Add(2);
					}
				}
			}
		}
		else if (_flexdual.MECount == 8)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
			{
				if (index == 0 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)512))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)512;
					pressed.Add(1);
				}
				else if (index == 1 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)1))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)1;
					pressed.Add(2);
				}
				else if (index == 2 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)2))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)2;
					pressed.Add(3);
				}
				else if (index == 3 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)4))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)4;
					pressed.Add(4);
				}
				else if (index == 4 || (index > 4 && _mappableUtil.Ma_Me1_Me4 == (Stripe)8))
				{
					_mappableUtil.Ma_Me1_Me4 = (Stripe)8;
					pressed.Add(5);
				}
				if (index == 5 || _mappableUtil.Ma_Me1_Me4_Follow_Preview)
				{
					if (index == 5)
					{
						_mappableUtil.Ma_Me1_Me4_Follow_Preview = !_mappableUtil.Ma_Me1_Me4_Follow_Preview;
						if (_mappableUtil.Ma_Me1_Me4_Follow_Preview && Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn().Type == (ColumnType)8 && _mappableUtil.Ma_Me1_Me4 != ProcessSourceChanges.ColumnPerStripe.First((KeyValuePair<Stripe, Column> sc) => ReferenceEquals(sc.Value, Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn())).Key)
						{
							_mappableUtil.SetMainPreviewRow(Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn());
							return;
						}
					}
					if (_mappableUtil.Ma_Me1_Me4_Follow_Preview)
					{
						pressed.Add(6);
					}
				}
			}
			else if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
			{
				// ME5–ME8 and previz use stripes 16, 32, 64, 128 and 256, stored in Me5_Me8_Previz
				// with their own follow flag so they are kept apart from the ME1–ME4 choice.
				if (index == 0 || (index > 4 && _mappableUtil.Me5_Me8_Previz == (Stripe)16))
				{
					_mappableUtil.Me5_Me8_Previz = (Stripe)16;
					pressed.Add(1);
				}
				else if (index == 1 || (index > 4 && _mappableUtil.Me5_Me8_Previz == (Stripe)32))
				{
					_mappableUtil.Me5_Me8_Previz = (Stripe)32;
					pressed.Add(2);
				}
				else if (index == 2 || (index > 4 && _mappableUtil.Me5_Me8_Previz == (Stripe)64))
				{
					_mappableUtil.Me5_Me8_Previz = (Stripe)64;
					pressed.Add(3);
				}
				else if (index == 3 || (index > 4 && _mappableUtil.Me5_Me8_Previz == (Stripe)128))
				{
					_mappableUtil.Me5_Me8_Previz = (Stripe)128;
					pressed.Add(4);
				}
				else if (index == 4 || (index > 4 && _mappableUtil.Me5_Me8_Previz == (Stripe)256))
				{
					_mappableUtil.Me5_Me8_Previz = (Stripe)256;
					pressed.Add(5);
				}
				if (index == 5 || _mappableUtil.Me5_Me8_Previz_Follow_Preview)
				{
					if (index == 5)
					{
						_mappableUtil.Me5_Me8_Previz_Follow_Preview = !_mappableUtil.Me5_Me8_Previz_Follow_Preview;
						if (_mappableUtil.Me5_Me8_Previz_Follow_Preview && Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn().Type == (ColumnType)8 && _mappableUtil.Me5_Me8_Previz != ProcessSourceChanges.ColumnPerStripe.First((KeyValuePair<Stripe, Column> sc) => ReferenceEquals(sc.Value, Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn())).Key)
						{
							_mappableUtil.SetMainPreviewRow(Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn());
							return;
						}
					}
					if (_mappableUtil.Me5_Me8_Previz_Follow_Preview)
					{
						pressed.Add(6);
					}
				}
			}
		}
		// Indices 7–23 load comp bin index - 7 on the stored stripe: index 8 loads bin 1 and index
		// 23 loads bin 16. The default index 6 loads nothing.
		if (index >= 7 && index <= 23)
		{
			string stripeName = string.Empty;
			if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
			{
				stripeName = _mappableUtil.Ma_Me1_Me4.ToString();
			}
			else if (_mappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
			{
				stripeName = _mappableUtil.Me5_Me8_Previz.ToString();
			}
			string shortcut = stripeName + "_load_compbin";
			int compIndex = index - 8 + 1;
			_flexdual.ShrtCutGenerator.TheShortcuts.TriggerShortcut(shortcut, compIndex);
			pressed.Add(index + 1);
		}
		// Lighting is sent in every ME-count case; with an ME count other than 2, 4 or 8, only a
		// comp-bin button can be lit.
		_stripeRow.UpdateOnUtilityRow(pressed.ToArray());
		_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
	}

	/// <summary>
	/// Clears toggled state on every button that is not held, so the pressed button keeps its own
	/// state while the rest go dark; callers then light the chosen buttons.
	/// </summary>
	public void UnToggleAllBtns()
	{
		foreach (ButtonCS item in _UtilRowBtns)
		{
			if (!item.IsBtnPressed)
			{
				item.IsToggled = false;
			}
		}
	}

	/// <summary>
	/// Lights the button whose bank mix name matches a source value. The value is resolved to a
	/// label through a column Id and its short name, otherwise through the surface mappings, with
	/// fixed labels for program, clean, preview and colours.
	/// </summary>
	public void SetMix(string value, bool send_to_lcd = true)
	{
		UnToggleAllBtns();
		string buttonName = string.Empty;
		Column columnById = null;
		// "preview" skips the column lookup, so it can only resolve through the surface mappings.
		if (value.FastNotEquals("preview", true))
		{
			columnById = ColumnList.GetColumnList().GetColumnById(value);
		}
		if (columnById != null)
		{
			buttonName = columnById.CustomShortName;
		}
		else if (ProductSurfaceDelegate.dictUI2SurfaceMappings.TryGetValue(value, out var mappedName))
		{
			// These fixed labels apply only when the value is a key in the surface mappings; any
			// other mapped key uses its mapped name as the label.
			if (value.FastEquals("program", true))
			{
				buttonName = "PGM";
			}
			else if (value.FastEquals("program_clean", true))
			{
				buttonName = "PGM CLN";
			}
			else if (value.FastEquals("Preview", true))
			{
				buttonName = "PRV";
			}
			else if (value.FastEquals("color:0"))
			{
				buttonName = "green";
			}
			else if (value.FastEquals("color:1"))
			{
				buttonName = "gold";
			}
			else if (value.FastEquals("color:2"))
			{
				buttonName = "blue";
			}
			else if (value.FastEquals("color:3"))
			{
				buttonName = "red";
			}
			else
			{
				buttonName = mappedName;
			}
		}
		// The label's position in this bank's mix names is the button's position in the surface
		// loader's "utirow" group for this stripe row.
		if (AbstractFlex.MixListOfNamesPerBanks.TryGetValue(_stripeRow.BankMode, out var bankNames))
		{
			// When no name is found, buttonName stays empty and no button is lit, apart from an empty
			// entry that may exist in the list.
			int buttonIndex = bankNames.IndexOf(buttonName);
			if (buttonIndex != -1)
			{
				ButtonCS buttonCS = _flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum).ElementAt(buttonIndex);
				if (buttonCS != null)
				{
					buttonCS.IsToggled = true;
				}
			}
		}
		// Passing false skips the LCD refresh.
		if (send_to_lcd)
		{
			_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
		}
	}

	/// <summary>
	/// Lights the button whose bank output name matches a value, trying in order the mix-out names
	/// by exact key, the surface mappings by value, a column Id and then a column short name. It
	/// does not clear other buttons first, unlike SetMix.
	/// </summary>
	public void SetOut(string value, bool send_to_lcd = true)
	{
		string buttonName = string.Empty;
		Column column = null;
		KeyValuePair<string, string> mixOutName = ProductSurfaceDelegate.TheMixOutNames.FirstOrDefault((KeyValuePair<string, string> KV) => KV.Key.FastEquals(value));
		KeyValuePair<string, string> surfaceMapping = ProductSurfaceDelegate.dictUI2SurfaceMappings.FirstOrDefault((KeyValuePair<string, string> KV) => KV.Value.EqualsIgnoreCase(value));
		if (mixOutName.IsKeyValuePairNotDefault())
		{
			buttonName = mixOutName.Value;
		}
		else if (surfaceMapping.IsKeyValuePairNotDefault())
		{
			// A mapping matched by value yields that same value as the label, in the mapping's own
			// casing.
			buttonName = surfaceMapping.Value;
		}
		else if ((column = ColumnList.GetColumnList().GetColumnById(value)) != null)
		{
			buttonName = column.CustomShortName;
		}
		else if ((column = ColumnList.GetColumnList().GetColumnByCustomShortName(value)) != null)
		{
			buttonName = column.CustomShortName;
		}
		// With no label found, the empty string is looked up and normally lights nothing.
		if (AbstractFlex.OutListOfNamesPerBanks.TryGetValue(_stripeRow.BankMode, out var bankNames))
		{
			int buttonIndex = bankNames.IndexOf(buttonName);
			if (buttonIndex != -1)
			{
				ButtonCS buttonCS = _flexdual.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "utirow", _stripeRow.StripeRowNum).ElementAt(buttonIndex);
				if (buttonCS != null)
				{
					buttonCS.IsToggled = true;
				}
			}
		}
		// Passing false skips only the LCD refresh; the DSK colour update below always runs.
		if (send_to_lcd)
		{
			_stripeRow.LcdDispMan.UpdateUtilityRowButtons();
		}
		// The DSK row colours for this stripe are refreshed after every output change, as after a
		// macro press.
		_flexdual.BtnColourScheme.UpdateDskRowForStripe(_stripeRow.StripeRowNum);
	}
}
