/*
 * Base for request field sets. GetParameters reflects over public properties carrying
 * ParameterAttribute, including inherited ones, and maps each attribute key to the value's text
 * for form posting. Null values and empty text are skipped. The modus, lang and requiredversion
 * defaults go out with each set unless set otherwise at construction.
 */
using Framework.Licensing.Attributes;
using System.Reflection;
using System.Text;

namespace Framework.Licensing.TELDEVEL.LicensingApi;
public abstract class RequestParameters {
    public Dictionary<string, string> GetParameters() {
        var dict = new Dictionary<string, string>();

        foreach (var prop in GetType().GetProperties().Where(x => x.GetCustomAttribute<ParameterAttribute>() != null)) {
            var attribute = prop.GetCustomAttribute<ParameterAttribute>();
            var key = attribute!.Value;
            var value = string.Empty;

            var obj = prop.GetValue(this);

            if (obj == null) {
                continue;
            }

            // Lists are comma-joined, so a list of 1, 2, 3 becomes 1,2,3; an empty list gives
            // empty text and is skipped.
            if (obj.GetType().IsAssignableTo(typeof(System.Collections.IList))) {
                var sb = new StringBuilder();

                foreach (var item in obj as System.Collections.IList) {
                    sb.Append($"{item},");
                }
                value = sb.ToString();
                value = value.TrimEnd(',');
            } else {
                value = obj.ToString();
            }
            
            if (!string.IsNullOrEmpty(value)) {
                dict.Add(key, value);
            }
        }

        return dict;
    }

    [Parameter("modus")]
    [Obsolete("Don't use this!")]
    public string Modus { get; init; } = "gateway";

    [Parameter("lang")]
    [Obsolete("Don't use this!")]
    public string Language { get; init; } = "en";

    [Parameter("requiredversion")]
    [Obsolete("Don't use this!")]
    public uint RequiredVersion { get; init; } = 2211;
}
