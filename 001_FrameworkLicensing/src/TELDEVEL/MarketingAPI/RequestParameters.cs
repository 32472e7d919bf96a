/*
 * Flattens a parameter object into name/value pairs by reflection. Each public property with a
 * Parameter attribute adds an entry under the attribute's name. Lists are joined with commas, and
 * empty values are dropped.
 */
using Framework.Licensing.Attributes;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public abstract class RequestParameters
{
    public Dictionary<string, string> GetParameters()
    {
        Dictionary<string, string> parameters = [];
        // GetType() walks the runtime type, so properties declared in subclasses are included as
        // well as inherited ones.
        foreach (PropertyInfo? property in GetType().GetProperties().Where(x => x.GetCustomAttribute<ParameterAttribute>() != null))
        {
            string name = property.GetCustomAttribute<ParameterAttribute>()!.Value;
            string value = string.Empty;
            object propValue = property.GetValue(this)!;
            // A List<uint> holding 3 and 7 becomes "3,7", because the trailing comma left by the
            // loop is trimmed.
            if (propValue.GetType().IsAssignableTo(typeof(IList)))
            {
                StringBuilder sb = new();
                foreach (object? i in (IList)propValue)
                    sb.Append($"{i},");
                value = sb.ToString();
                value = value.TrimEnd(',');
            }
            else
            {
                value = propValue.ToString()!;
            }
            // Empty strings and empty lists are omitted, while numbers such as 0 always produce an
            // entry. If two properties share one Parameter name, Add throws ArgumentException.
            if (!string.IsNullOrEmpty(value))
                parameters.Add(name, value);
        }
        return parameters;
    }
}
