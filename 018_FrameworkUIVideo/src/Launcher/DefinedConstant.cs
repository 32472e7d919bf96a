/*
 * Looks up named string constants in the DefinedConstant list of the launcher configuration read
 * through GetData, with an integer lookup built on the string one.
 */
using System.Linq;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Launcher;

namespace Framework.UI.Video.Launcher
{
    public class DefinedConstant : StateDataNonblocking<configuration.Builder>
    {
        public DefinedConstant()
            : base("Launcher.configuration", configuration.CreateBuilder())
        {
        }

        public DefinedConstant(string name)
            : base(name, configuration.CreateBuilder())
        {
        }

        public string GetConstantValue(string forName)
        {
            // This is a linear scan with a case-sensitive name match; the first match wins when
            // names repeat, and null means not found.
            for (var i = 0; i < GetData().DefinedConstantList.Count(); i++)
            {
                if (GetData().DefinedConstantList[i].Name == forName)
                    return GetData().DefinedConstantList[i].Value;
            }
            return null;
        }

        public int GetConstantIntValue(string forName)
        {
            var value = GetConstantValue(forName);
            var i = 0;
            // Missing, empty or unparsable values all give 0: "42" returns 42, while "4.2" or
            // "abc" fail TryParse and leave i at 0.
            if (!string.IsNullOrEmpty(value))
                int.TryParse(value, out i);
            return i;
        }
    }
}
