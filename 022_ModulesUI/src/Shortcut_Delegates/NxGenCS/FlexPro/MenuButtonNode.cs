/*
 * Models one node in a tree of menu buttons for a multi-purpose pad. Each node records the pad
 * mode it stands for, plus the mode and node of its parent, and may listen to one button. When
 * that button is pressed while the pad's CurrentMode equals this node's mode, the node runs
 * BtnAction. It can then move the pad's CurrentMode and CurrentNode back up one level. The
 * remaining flags and ranges are settings that the pad reads.
 */
using System.Collections.Generic;
using System;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.MultiPad;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    public class MenuButtonNode
    {
        /// <summary>
        /// Set once from the text of the node's own mode, so a node built with MultiPadMode.Master
        /// shows "Master".
        /// </summary>
        private string _btnDisplayName;
        private ButtonCS _buttonCS;
        private MultiPad _multiPad;

        public string DisplayName => _btnDisplayName;

        public string PrimaryDisplayName { get; set; }
        public string SecondaryDisplayName { get; set; }

        public Action<IFlexCS, ButtonCS> BtnAction { get; set; }

        public List<MenuButtonNode> MenuButtonNodes { get; set; }
        public bool BtnEnabled { get; set; }
        public bool IsSelected { get; set; }
        public bool EnterPressRequired { get; set; }
        public bool PeriodAllowed { get; set; }
        public bool MacroSpecial { get; set; }
        public bool ZPrioritySpecial { get; set; }
        public (double minVal, double maxVal) NumPadRange { get; set; }
        public bool AutoResetToParentAfterActionPerformed { get; set; }
        public bool Passthrough { get; set; }
        public bool TreatMultiPurposeBtnSelectionAsToggleButton { get; set; }
        public ButtonCS TheMenuBtn => _buttonCS;
        public MultiPadMode ParentFixedMode { get; private set; }
        public MenuButtonNode ParentFixedNode { get; private set; }
        public MultiPadMode ButtonFixedMode { get; private set; }

        public bool SinglePeriod { get; set; } = true;
        public MultiPadMode DefaultSubMenu { get; set; }

        public MenuButtonNode(
            MultiPad multiPad,
            MenuButtonNode parentNode,
            MultiPad.MultiPadMode buttonFixedMode,
            ButtonCS btnCS = null)
        {
            _multiPad = multiPad;
            ParentFixedNode = parentNode;
            // A root node with no parent takes Master as its parent mode, so resetting from a root
            // returns the pad to Master with a null CurrentNode.
            ParentFixedMode = parentNode == null ? MultiPadMode.Master : parentNode.ButtonFixedMode;
            _btnDisplayName = buttonFixedMode.ToString();
            ButtonFixedMode = buttonFixedMode;
            _buttonCS = btnCS;

            // A node built without a button never reacts to presses and only serves as a parent
            // for other nodes.
            if (btnCS != null)
            {
                btnCS.ButtonPressedChanged += BtnCS_ButtonPressedChanged;
            }
        }

        /// <summary>
        /// Three filters apply in turn: the pad's mode must equal this node's mode, the sender must
        /// be an IFlexCS, and the changed button must be pressed; anything else does nothing.
        /// </summary>
        private void BtnCS_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
        {
            if (_multiPad.CurrentMode == ButtonFixedMode)
            {
                if (sender is IFlexCS iFlexCS)
                {
                    ButtonCS clickedBtnCS = e.ItemChanged;

                    // Only the press runs the action; the matching release event of the same
                    // button falls through here.
                    if (clickedBtnCS != null && clickedBtnCS.IsBtnPressed && BtnAction != null)
                    {
                        BtnAction.Invoke(iFlexCS, clickedBtnCS);
                        // The reset works from the pad's CurrentNode, or this node when none is set,
                        // and mode is read from that node before CurrentNode is replaced.
                        if (AutoResetToParentAfterActionPerformed)
                        {
                            MenuButtonNode resetNode = _multiPad.CurrentNode ?? this;
                            _multiPad.CurrentMode = resetNode.ParentFixedMode;
                            _multiPad.CurrentNode = resetNode.ParentFixedNode;
                        }
                    }
                }
            }
        }

        public void UpdateDisplay()
        {
            List<string> displayNames = new List<string>();

            // MenuButtonNodes must be assigned before this runs, because the loop reads it
            // directly.
            foreach (MenuButtonNode node in MenuButtonNodes)
            {
                string displayName = node.DisplayName;
                displayNames.Add(displayName);
            }
        }
    }
}
