/*
 * Contract for substituting variables in a text fragment using caller-supplied local variables,
 * pushing a variables XML element to a web page, and setting one variable.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Components.UI.Macros
{
    public interface IMacroVarsDatalink
    {
        string UpdateVariables(string stringFragment, ref Dictionary<string, string> localVars);
        void UpdateWebPage(XElement varsElm);
        void SetDatalinkVariable(string key, string value);
    }
}
