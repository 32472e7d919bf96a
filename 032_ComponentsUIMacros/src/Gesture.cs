using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Components.UI.Macros
{
  /// <summary>
  /// Represents a single instance of a gesture to a control element.
  /// </summary>
  public sealed class Gesture : BaseNotifier
  {
    #region Fields
    private String _Value;
    private String _UserFriendlyValue;
    private bool _IsRepeat;
    private bool _IsEnabled;
    private bool _IsConflicted;
    private GestureType _Type;
    private MacroController _Owner;
    #endregion

    #region Events

    /// <summary>
    /// Occurse when this gesture is triggered.
    /// </summary>
    public event EventHandler Triggered;

    /// <summary>
    /// Occurs when the value of conflicted is changed.
    /// </summary>
    public event EventHandler ConflictedChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether this gesture instance is conflicted
    /// with another gesture on the same element.
    /// </summary>
    /// <value><c>true</c> if this gesture instance is conflicted; otherwise, <c>false</c>.</value>
    public bool IsConflicted
    {
      get
      {
        bool retVal = false;
        lock (SyncObject)
        {
          retVal = _IsConflicted;
        }
        return retVal;
      }

      set
      {
        bool oldValue = IsConflicted;
        lock(SyncObject)
        {
          _IsConflicted = value;
        }

        if (ForceNotification || IsConflicted != oldValue)
        {
          NotifyPropertyChanged("IsConflicted");

          if (ConflictedChanged != null)
          {
            EventArgs args = EventArgs.Empty;
            if (_Dispatcher.CheckAccess())
            {
              ConflictedChanged(this, args);
            }
            else
            {
              _Dispatcher.Invoke(ConflictedChanged, new object[] { this, args });
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is repeat.
    /// </summary>
    /// <value><c>true</c> if this instance is repeat; otherwise, <c>false</c>.</value>
    public bool IsRepeat
    {
      get
      {
        bool retVal = false;
        lock (SyncObject)
        {
          retVal = _IsRepeat;
        }
        return retVal;
      }

      set
      {
        bool oldValue = IsRepeat;
        lock (SyncObject)
        {
          _IsRepeat = value;
        }
        if (ForceNotification || IsRepeat != oldValue)
        {
          NotifyPropertyChanged("IsRepeat");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this gesture is <see cref="bool"/> enabled.
    /// </summary>
    /// <value><c>true</c> if this gesture is <see cref="bool"/> enabled; otherwise, <c>false</c>.</value>
    public bool IsEnabled
    {
      get
      {
        bool retVal = false;
        lock(SyncObject)
        {
          retVal = _IsEnabled;
        }
        return retVal;
      }

      set
      {
        bool oldValue = IsEnabled;
        lock (SyncObject)
        {
          _IsEnabled = value;
        }

        if (ForceNotification || IsEnabled != oldValue)
        {
          NotifyPropertyChanged("IsEnabled");
        }
      }
    }

    /// <summary>
    /// Gets the value of this gesture.
    /// </summary>
    public string Value
    {
      get
      {

        string retVal = string.Empty;
        lock(SyncObject)
        {
          retVal = _Value;
        }

        return retVal;
      }
    }

    /// <summary>
    /// Gets the user friendly value of this gesture.
    /// </summary>
    public string UserFriendlyValue
    {
      get
      {
        string retVal = string.Empty;
        lock (SyncObject)
        {
          retVal = _UserFriendlyValue;
        }

        return retVal;
      }
    }

    /// <summary>
    /// Gets the type of this instance of gesture.
    /// </summary>
    /// <value>The type.</value>
    public GestureType Type
    {
      get
      {

        GestureType retVal = GestureType.Keyboard;
        lock(SyncObject)
        {
          retVal = _Type;
        }

        return retVal;
      }
    }

    /// <summary>
    /// Gets or sets the owner of this Gesture.
    /// </summary>
    /// <value>The owner.</value>
    public MacroController Owner
    {
      get
      {
        MacroController retVal = null;
        lock (SyncObject)
        {
          retVal = _Owner;
        }
        return retVal;
      }

      set
      {
        MacroController oldValue = Owner;
        lock (SyncObject)
        {
          _Owner = value;
        }

        if (ForceNotification || Owner != oldValue)
        {
          NotifyPropertyChanged("Owner");
        }
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Gesture" /> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="value">The value.</param>
    public Gesture(GestureType type, string value)
    {
      _Type = type;
      _IsEnabled= true;
      _IsConflicted = false;
      // Only keyboard values are normalised. Other types, and empty values, keep the raw text as
      // both the value and the label.
      if (type == GestureType.Keyboard && !String.IsNullOrEmpty(value))
      {
        SetKeyboardValue(value);
        // The label is built from the normalised _Value, not from the raw input, so both parse
        // paths see the same token form.
        SetUserFriendlyValue(_Value);
      }
      else
      {
        _UserFriendlyValue = _Value = value;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// resets gesture instance for this element to empty
    /// </summary>
    public void Reset()
    {
      // Fields are written directly, without the lock and without the equality checks, so all
      // three notifications always fire.
      _Value = string.Empty;
      _Type = GestureType.Keyboard;
      _UserFriendlyValue = _Value;
      NotifyPropertyChanged("Type");
      NotifyPropertyChanged("Value");
      NotifyPropertyChanged("UserFriendlyValue");
    }

    /// <summary>
    /// Triggers this instance of gesture.
    /// </summary>
    public void Trigger()
    {
      // A disabled gesture swallows the trigger silently.
      if (IsEnabled == false)
      {
        return;
      }

      if (Triggered != null)
      {
        EventArgs args = EventArgs.Empty;
        // Handlers always run on the owning dispatcher's thread; from another thread, Invoke
        // blocks until they finish.
        if (_Dispatcher.CheckAccess())
        {
          Triggered(this, args);
        }
        else
        {
          _Dispatcher.Invoke(Triggered, new object[] { this, args });
        }
      }
    }

    /// <summary>
    /// Sets the gesture to <see cref="GestureType"/> type and <paramref name="value"/> value
    /// </summary>
    /// <param name="type">gesture type</param>
    /// <param name="value">the value of gesture</param>
    public void SetGesture(GestureType type, string value)
    {
      _Type = type;
      _Value = value;

      // The text "None" and empty text both clear a keyboard gesture to an empty value and label.
      if (Type == GestureType.Keyboard)
      {
        if (value != "None" && !String.IsNullOrEmpty(value))
        {
          SetKeyboardValue(value);
        
          SetUserFriendlyValue(_Value);
        }
        else
        {
          _UserFriendlyValue = _Value = string.Empty;
        }
      }
      else
      {
        _UserFriendlyValue = _Value = value;
      }
      
      NotifyPropertyChanged("Type");
      NotifyPropertyChanged("Value");
      NotifyPropertyChanged("UserFriendlyValue");
    }
    #endregion

    #region Overridden Methods
    /// <summary>
    /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="T:System.Object"/>.
    /// </returns>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
    /// </returns>
    public override string ToString()
    {
      return Enum.GetName(typeof(GestureType), Type) + ": " + Value;
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
    /// <returns>
    /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (obj == null || obj.GetType() != typeof(Gesture))
      {
        return false;
      }

      Gesture instance = (Gesture)obj;
      // Two gestures are equal when type and normalised value match. GetHashCode stays reference
      // based, so equal gestures can hash differently and should not be relied on as matching
      // dictionary keys.
      return instance.Type == Type && instance.Value == Value;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Parses the value and creates a gesture
    /// </summary>
    private void SetKeyboardValue(String value)
    {
      if (!String.IsNullOrEmpty(value) && value != "None")
      {
        // Empty pieces are dropped, so "Control++A" splits into "Control" and "A".
        String[] parsedValues = value.Split("+".ToCharArray(),
          StringSplitOptions.RemoveEmptyEntries);

     

        for (Int32 i = 0; i < parsedValues.Length; i++)
        {
          parsedValues[i] = parsedValues[i].Replace(" ", "");
          // Modifier names are mapped to the canonical upper-case tokens; for example "Control +
          // Shift + 5" becomes "CTRL+SHIFT+D5".
          if (parsedValues[i] == "Alt" || parsedValues[i] == "Control" || parsedValues[i] == "Shift" || parsedValues[i] == "Windows")
          {
            parsedValues[i] = parsedValues[i].Replace("Alt", "ALT"); 
            parsedValues[i] = parsedValues[i].Replace("Control", "CTRL"); 
            parsedValues[i] = parsedValues[i].Replace("Shift", "SHIFT"); 
            parsedValues[i] = parsedValues[i].Replace("Windows", "WIN"); 
          }
          else
          {
            Int32 number = 0;
            // A bare digit becomes a key name, so "5" becomes "D5" and matches the Key member for
            // that digit.
            if (Int32.TryParse(parsedValues[i], out number))
            {
              parsedValues[i] = "D" + parsedValues[i];
            }
          }

          String trimmedValue = parsedValues[i].ToUpper(CultureInfo.InvariantCulture);
          // The OEM key names are folded into numbered OEM tokens. OemPipe and OemBackslash both
          // map to OEM5, so those two keys produce the same value.
          if (String.Compare(trimmedValue, "OemSemicolon", true) == 0)
          {
            parsedValues[i] = "OEM1";
          }
          else if (String.Compare(trimmedValue, "OemQuestion", true) == 0)
          {
            parsedValues[i] = "OEM2";
          }
          else if (String.Compare(trimmedValue, "`", true) == 0)
          {
            parsedValues[i] = "OEM3";
          }
          else if (String.Compare(trimmedValue, "OemTilde", true) == 0)
          {
            parsedValues[i] = "OEM3";
          }          
          else if (String.Compare(trimmedValue, "OemOpenBrackets", true) == 0)
          {
            parsedValues[i] = "OEM4";
          }
          else if (String.Compare(trimmedValue, "OemPipe", true) == 0)
          {
            parsedValues[i] = "OEM5";
          }
          else if (String.Compare(trimmedValue, "OemCloseBrackets", true) == 0)
          {
            parsedValues[i] = "OEM6";
          }
          else if (String.Compare(trimmedValue, "OemQuotes", true) == 0)
          {
            parsedValues[i] = "OEM7";
          }
          else if (String.Compare(trimmedValue, "OemBackslash", true) == 0)
          {
            parsedValues[i] = "OEM5";
          }
          else 
          {
            // Any other token is just upper-cased with the invariant culture, so the result does
            // not depend on the current locale.
            parsedValues[i] = trimmedValue;
          }
        }

        if (parsedValues.Length > 1)
        {
          List<String> modifiers = new List<string>();
          for (Int32 i = 0; i < parsedValues.Length; i++)
          {
            if (parsedValues[i] == "ALT" || parsedValues[i] == "CTRL"
              || parsedValues[i] == "SHIFT" || parsedValues[i] == "WIN")
            {
              modifiers.Add(parsedValues[i]);
            }
          }

          // This comparer orders the modifiers as CTRL, ALT, SHIFT, WIN; reversed pairs compare
          // as greater and identical modifiers as equal.
          modifiers.Sort(delegate(String left, String right)
          {
            if (left == "CTRL" && right == "ALT")
            {
              return -1;
            }
            else if (left == "CTRL" && right == "SHIFT")
            {
              return -1;
            }
            else if (left == "CTRL" && right == "WIN")
            {
              return -1;
            }
            else if (left == "ALT" && right == "SHIFT")
            {
              return -1;
            }
            else if (left == "ALT" && right == "WIN")
            {
              return -1;
            }
            else if (left == "SHIFT" && right == "WIN")
            {
              return -1;
            }
            return Array.IndexOf(new[] { "CTRL", "ALT", "SHIFT", "WIN" }, left).CompareTo(Array.IndexOf(new[] { "CTRL", "ALT", "SHIFT", "WIN" }, right));
          });

          // The sorted modifiers overwrite the leading slots. This assumes the modifiers already
          // fill the first positions; otherwise the output can contain a repeated or a missing
          // token.
          for (int i = 0; i < modifiers.Count; i++)
          {
            parsedValues[i] = modifiers[i];
          }
        }

        _Value = String.Join("+", parsedValues);
      }
      else
      {
        _Value = String.Empty;
      }
    }

    /// <summary>
    /// Sets the user friendly value.
    /// </summary>
    /// <param name="value">The value.</param>
    private void SetUserFriendlyValue(String value)
    {
      if (!String.IsNullOrEmpty(value) && value != "None")
      {
        String mainTriggerValue = String.Empty;
        String modifierValue = String.Empty;	

        String[] parsedValues = value.Split("+".ToCharArray(),
          StringSplitOptions.RemoveEmptyEntries);

        for (Int32 i = 0; i < parsedValues.Length; i++)
        {
          parsedValues[i] = parsedValues[i].Replace(" ", ""); 
          // A backtick token is turned back into a Key name so that Enum.Parse can read it.
          if (parsedValues[i] == "`")
          {
            parsedValues[i] = "OemTilde"; 
          }
          if (parsedValues[i] != "ALT" && parsedValues[i] != "CTRL"
              && parsedValues[i] != "SHIFT" && parsedValues[i] != "WIN")
          {
            Int32 number = 0;
            if (Int32.TryParse(parsedValues[i], out number))
            {
              parsedValues[i] = "D" + parsedValues[i];
            }

            // Enum.Parse throws for any token that is not a Key name (case is ignored), so a value
            // that cannot be parsed makes the constructor or SetGesture throw.
            Key currentKeyPress = (Key)Enum.Parse(typeof(Key), parsedValues[i], true);

            // Only the last non-modifier token ends up as mainTriggerValue; earlier ones are
            // overwritten.
            switch (currentKeyPress)
            {
              case Key.Add:
                mainTriggerValue = "+";
                break;
              case Key.D0:
                mainTriggerValue = "0";
                break;
              case Key.D1:
                mainTriggerValue = "1";
                break;
              case Key.D2:
                mainTriggerValue = "2";
                break;
              case Key.D3:
                mainTriggerValue = "3";
                break;
              case Key.D4:
                mainTriggerValue = "4";
                break;
              case Key.D5:
                mainTriggerValue = "5";
                break;
              case Key.D6:
                mainTriggerValue = "6";
                break;
              case Key.D7:
                mainTriggerValue = "7";
                break;
              case Key.D8:
                mainTriggerValue = "8";
                break;
              case Key.D9:
                mainTriggerValue = "9";
                break;
              case Key.Decimal:
                mainTriggerValue = ".";
                break;
              case Key.Divide:
                mainTriggerValue = "/";
                break;
              case Key.Escape:
                mainTriggerValue = "ESC";
                break;
              case Key.Multiply:
                mainTriggerValue = "*";
                break;
              case Key.OemSemicolon:
                mainTriggerValue = ";";
                break;
              case Key.OemPipe:
                mainTriggerValue = "\\";
                break;
              case Key.OemQuestion:
                mainTriggerValue = "/";
                break;
              case Key.OemTilde:
                mainTriggerValue = "`";
                break;
              case Key.OemOpenBrackets:
                mainTriggerValue = "[";
                break;
              case Key.OemBackslash:
                mainTriggerValue = "\\";
                break;
              case Key.OemCloseBrackets:
                mainTriggerValue = "]";
                break;
              case Key.OemQuotes:
                mainTriggerValue = "'";
                break;
              case Key.OemComma:
                mainTriggerValue = ",";
                break;
              case Key.OemMinus:
                mainTriggerValue = "-";
                break;
              case Key.OemPeriod:
                mainTriggerValue = ".";
                break;
              case Key.OemPlus:
                mainTriggerValue = "=";
                break;
              case Key.Subtract:
                mainTriggerValue = "-";
                break;
              // The named OEM cases above handle these same keys first, so the fallback branches
              // match only names that resolve to a different Key member.
              default:
                {
                  String keyname = Enum.GetName(typeof(Key), currentKeyPress);
                  if (keyname == "OemSemicolon")
                  {
                    mainTriggerValue = ";";
                    parsedValues[i] = "Oem1";
                  }
                  else if (keyname == "OemQuestion")
                  {
                    mainTriggerValue = "/";
                    parsedValues[i] = "Oem2";
                  }
                  else if (keyname == "OemTilde")
                  {
                    mainTriggerValue = "`";
                    parsedValues[i] = "Oem3";
                  }        
                  else if (keyname == "OemOpenBrackets")
                  {
                    mainTriggerValue = "[";
                    parsedValues[i] = "Oem4";
                  }
                  else if (keyname == "OemPipe")
                  {
                    mainTriggerValue = "\\";
                    parsedValues[i] = "Oem5";
                  }
                  else if (keyname == "OemCloseBrackets")
                  {
                    mainTriggerValue = "]";
                    parsedValues[i] = "Oem6";
                  }
                  else if (keyname == "OemQuotes")
                  {
                    mainTriggerValue = "'";
                    parsedValues[i] = "Oem7";
                  }
                  else if (keyname == "OemBackslash")
                  {
                    mainTriggerValue = "\\";
                    parsedValues[i] = "Oem5";
                  }
                  else
                  {
                    mainTriggerValue = keyname;
                  }
                  break;
                }
                 
            }
          }
        }

        // The label lists modifiers in the fixed order CTRL, ALT, SHIFT, WIN, followed by the
        // trigger; for example "CTRL+SHIFT+D5" is shown as "CTRL + SHIFT + 5".
        if (parsedValues.Length > 1 && !String.IsNullOrEmpty(mainTriggerValue))
        {
          Int32 i = 0;
          // The array has one entry per distinct modifier present. Each of the four checks fills
          // at most one slot, so the loop fills the array in a single pass.
          String[] modifiers = new String[new[] { "CTRL", "ALT", "SHIFT", "WIN" }.Count(m => parsedValues.Contains<String>(m))];
          while (i < modifiers.Length)
          {
            if (parsedValues.Contains<String>("CTRL"))
            {
              modifiers[i++] = "CTRL";
            }
            if (parsedValues.Contains<String>("ALT"))
            {
              modifiers[i++] = "ALT";
            }
            if (parsedValues.Contains<String>("SHIFT"))
            {
              modifiers[i++] = "SHIFT";
            }
            if (parsedValues.Contains<String>("WIN"))
            {
              modifiers[i++] = "WIN";
            }
          }
          _UserFriendlyValue = String.Join(" + ", modifiers.Concat(new[] { mainTriggerValue }).ToArray());
        }
        else
        {
          // A lone key shows only its readable form, for example "ESC" for Escape.
          _UserFriendlyValue = mainTriggerValue;
        }
      }
      else
      {
        _UserFriendlyValue = String.Empty;
      }
    }
    #endregion
  }
}
