/*
 * Manages macro variables: one shared global dictionary, plus per-macro dictionaries that callers
 * pass in by reference. SetVariable parses "Name=Value" text and expands variable references in
 * the value through the datalink handler. It can then evaluate an exp(...) arithmetic expression
 * and stores the result locally, globally or as a datalink variable. A new or changed global
 * triggers SerializeGlobals, which stores all globals as XML in the session, pushes them to the
 * web page and raises GlobalVariablesChanged. FindVars and IsVariableNameValid are the parsing and
 * naming helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Data;
using Components.UI.Config;

namespace Components.UI.Macros
{
  /// <summary>
  /// Variable management for macros
  /// </summary>
  public static class MacroVariables
  {
    ///<summary>
    /// variables available across all macros
    ///</summary>
    public static Dictionary<string, string> GlobalVars { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// Used only as an expression evaluator for exp(...) values; it never holds rows.
    /// </summary>
    private static DataTable _dataTable = new DataTable();
    public static event EventHandler? GlobalVariablesChanged;

    
    /// <summary>
    /// Rebuilds the whole global set as one element with a variable child per entry, then stores
    /// it, updates the web page and only afterwards notifies listeners.
    /// </summary>
    public static void SerializeGlobals()
    {
      XElement glbs = new XElement("macro_global_vars");
      foreach (var item in GlobalVars)
      {
        glbs.Add(new XElement("variable",
          new XAttribute("name", item.Key),
          new XAttribute("value", item.Value)));

      }
      SessionHandler.GetSessionHandler().SetXmlElement(glbs);
      ConfigurationManager.DatalinkHandler.UpdateWebPage(glbs);
      GlobalVariablesChanged?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the change event without serializing anything.
    /// </summary>
    public static void LoadingDone()
    {
      GlobalVariablesChanged?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Assigns or updates a variable with given name.
    /// </summary>
    /// <param name="bothArgs">Name and value (Name=Value)</param>
    /// <param name="variableDict">Collection referenced in the macrocontext</param>
    public static void SetVariable(string bothArgs, ref Dictionary<string, string> variableDict, bool isGlobal)
    {
      if (variableDict == null)
        return;

      // Text without '=' is ignored without any message.
      if (string.IsNullOrWhiteSpace(bothArgs) || !bothArgs.Contains('='))
        return;

      // Splits at the first '=' only, so "a=b=c" gives key "a" and value "b=c".
      string[] keyValueSplit = bothArgs.Split(new char[] { '=' }, 2);
      
      if (keyValueSplit.Count() < 2 || string.IsNullOrWhiteSpace(keyValueSplit[0]))
        return;

      // Stripping braces and spaces makes "{count}" and "count" the same name.
      string key = keyValueSplit[0].Trim(new char[] { ' ', '{', '}' }).Trim();
      bool isDatalink = false;
      if (!IsVariableNameValid(key))
      {
        // Only in global mode can a name fail the name check and still be used: "%speed%" becomes
        // the datalink variable "speed".
        if ((isGlobal) && key.StartsWith("%") && key.EndsWith("%"))
        {
          key = key.Trim().Trim(new char[] { ' ', '%', '%' }).Trim();
          isDatalink = true;
        }
        else
        {
          NotificationSystem.Instance.AddMessage(
          $"Macro variables must start with a letter, contain no spaces and use only alphanumeric characters: {keyValueSplit[0]}");
          return;
        }         
      }

      // Whitespace-only values are kept as they are; other values are trimmed.
      string value = string.Empty;
      //For Name= just include empty string...
      if (keyValueSplit[1] != null)
        value = string.IsNullOrWhiteSpace(keyValueSplit[1]) ? keyValueSplit[1] : keyValueSplit[1].Trim();

      // Expand value if it includes variables
      value = ConfigurationManager.DatalinkHandler.UpdateVariables(value, ref variableDict);
      // The prefix test ignores case, and variables have already been expanded, so "exp(2*3)"
      // evaluates "2*3" and stores "6".
      if (value.ToLower().StartsWith("exp(") && value.EndsWith(")"))
      {
        string expression = value.Substring(4, value.Length - 5);
        try
        {
          var result = _dataTable?.Compute(expression, "");
          if (result != null)
            value = result.ToString()!;
        }
        catch
        {
          // On an evaluation error nothing is stored.
          NotificationSystem.Instance.AddMessage($"Macro set variable failed to expand: {expression}");
          return;
        }
      }
        

      if (isDatalink)
      {
        ConfigurationManager.DatalinkHandler.SetDatalinkVariable(key, value);
      }
      else
      {
        if (isGlobal)
        {
          // Writing only new or changed values avoids re-serializing and firing the event on
          // repeated identical sets.
          if (!MacroVariables.GlobalVars.ContainsKey(key) || MacroVariables.GlobalVars[key] != value)
          {
            MacroVariables.GlobalVars[key] = value;
            MacroVariables.SerializeGlobals();
          };
        }
        else
        {
          variableDict[key] = value;
        }
      }
    }

    /// <summary>
    /// Creates a list of variable names found in the srcString 
    /// </summary>
    /// <param name="srcString">String to parse</param>
    public static List<string> FindVars(ref string srcString)
    {
      // A '{' inside braces is ignored, so "{a{b}" yields "ab"; "{}" and an unclosed "{x" add
      // nothing.
      List<string> foundVars = new List<string>();
      bool inside = false;
      StringBuilder sb = new StringBuilder();
      foreach (char ch in srcString)
      {
        switch(ch)
        { 
          case '{':
            if (inside) continue;
            inside = true;
            sb = new();
            continue;
          case '}':
            if (inside)
            {
              if (sb.Length > 0)
                foundVars.Add(sb.ToString());
            }
            inside = false;
            continue;
        }
        if (inside)
        {
          sb.Append(ch);
        }
      }

      return foundVars;
    }

    public static bool IsVariableNameValid(string varName)
    {
      if (string.IsNullOrWhiteSpace(varName))
        return false;
      //  Loop: Any char must be letter/number or _, cant start with number
      if (char.IsDigit(varName, 0))
        return false;
      // char.IsLetterOrDigit also accepts non-ASCII letters; "_x1" passes, while "1x" and "a b"
      // fail.
      if (!varName.All(ch => char.IsLetterOrDigit(ch) || ch.Equals('_')))
        return false;
      
      return true;
    }
  }
}
