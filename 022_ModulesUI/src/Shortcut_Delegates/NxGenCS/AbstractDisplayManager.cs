/*
 * Serves as the base for surface display managers. It tracks block counts and the current stripe
 * type, keeps the short names of user-defined columns, and declares the display updates each
 * concrete manager implements. SetPrgPrvDskKeyButtonLayout rebuilds the name list and routes
 * column rename events to Col_ShortNameChanged.
 */
using System;
using System.Collections.Generic;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using Components.UI.Switcher;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
	public abstract class AbstractDisplayManager : IDisplayManager
	{
    public int TotalColumnBlocks { get; set; }
    public int TotalWordBlocks { get; set; }

    public StripeRow.StripeRowType StripeType
    {
      get { return _stripeType; }
      set { _stripeType = value; }
    }
    StripeRow.StripeRowType _stripeType;

		
		private List<string> _columnNames;
		/// <summary>
		/// Created empty on first read, so callers get a list rather than null unless null is
		/// assigned through the setter.
		/// </summary>
		internal List<string> ColumnNames
		{
			get
			{
				if (_columnNames == null)
				{
					_columnNames = new List<string>();
				}

				return _columnNames;
			}
			set
			{
				_columnNames = value;
			}
		}

		/// <summary>
		/// Clears and refills the name list in the order of UserDefinedColumnMappings; when the
		/// mappings are null the list is left empty.
		/// </summary>
		public void SetPrgPrvDskKeyButtonLayout(IFlexCS iflexcs)
		{
			if (_columnNames == null)
			{
				_columnNames = new List<string>();
			}
			_columnNames.Clear();

			if (iflexcs.SwitcherRowMappings.UserDefinedColumnMappings != null)
			{
				iflexcs.SwitcherRowMappings.UserDefinedColumnMappings.ForEach(col =>
				{
					// Removing before adding leaves exactly one subscription per column when this
					// runs again for the same columns; the short-name and long-name events share
					// one handler.
					col.ShortNameChanged -= new System.EventHandler(Col_ShortNameChanged);
					col.ShortNameChanged += Col_ShortNameChanged;

					col.UseExternalNameForLongNameChanged -= Col_ShortNameChanged;
					col.UseExternalNameForLongNameChanged += Col_ShortNameChanged;

					_columnNames.Add(col.CustomShortName);
				});
			}
		}
		
		public abstract void ClearOutLCDs();
		public abstract void ModeCheck();
		public abstract void Init(params int[] ids);
		public abstract void UpdateUtilityRowAndSwitcherRows();
		public abstract void UpdateSwitcherButtons(bool SendToFlexRightAway = false);
		public abstract void UpdateUtilityRowButtons(bool SendToFlexRightAway = false);
		public abstract void ShowMacroNames(bool ProcessOutgoingMessage = false);
		public abstract void ShowMappableUtilDelegatesMacroNames(bool ProcessOutgoingMessage = false);
		internal abstract void Col_ShortNameChanged(object sender, EventArgs e);
	}
}
