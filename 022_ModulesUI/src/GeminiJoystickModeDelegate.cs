using System;
using System.Linq;
using Components.UI.Shortcuts;
using Components.UI.Config;

namespace Modules.UI
{
    /// <summary>
    /// An implementation of delegate.  This delegate is a radio delegate, so only one delegate may be
    /// selected at a time.  This delegate is used to cycle through the joystick the user wishes
    /// to delegate the joystick controls to.
    /// </summary>
    public class GeminiJoystickModeDelegate : Components.UI.Shortcuts.Delegate
    {
        /// <summary>
        /// Gets and sets the index of this GeminiJoystickDelegate.
        /// </summary>
        private int _Index = 0;
        public int Index { get { return _Index; } set { _Index = value; } }

        /// <summary>
        /// The index appended to this name sets the shortcut prefix, e.g. index 1 gives
        /// "geminijoystickmode1".
        /// </summary>
        public const string BaseName = "geminijoystickmode";
        /// <summary>
        /// Gets the prefix that all shortcuts should start with
        /// </summary>
        public string Prefix { get { return BaseName + Index.ToString(); } }

        /// <summary>
        /// Gets the options available to this delegate.
        /// </summary>
        public string[] GeminiJoystickModeOptions
        {
            get
            {
                //We need to relegigate the iris to our preferred method, so we are stealing from the joystick itself due to hack
                return new string[]
                 {
                     "position", 
                     "rotation", 
                     "crop", 
                     "focus", 
                     "shuttle",
                     GeminiJoystickDelegate.IRIS_PREFIX
                 };
            }
        }

        /// <summary>
        /// Gets the list of client shortcut names
        /// </summary>
        public string[] GeminiJoystickModeShortcuts
        {
            get
            {
                return new string[]
                 {
                     
                 };
            }
        }

        public GeminiJoystickModeDelegate(int index)
            : base(BaseName + index.ToString(),BaseName + index.ToString() + "_delegate")
        {
            Index = index;
            // Init runs after Index is set because the options and prefix depend on it.
            Init();
        }

        #region implemented abstract members of Delegate
        /// <summary>
        /// Gets the options available to this delegate.
        /// </summary>
        public override string[] Options
        {
            get
            {
                return GeminiJoystickModeOptions;
            }
        }

        /// <summary>
        /// Gets the client shortcuts for initialising this delegate.
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                return GeminiJoystickModeShortcuts;
            }
        }
        #endregion
    }
}
