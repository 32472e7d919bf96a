/*
 * Base attribute holding one string, which ToString returns unchanged; it may be placed on any
 * target.
 */
namespace Framework.Licensing.Attributes; 

[AttributeUsage(AttributeTargets.All)]
public class StringAttribute : Attribute {
    public readonly string Value;
    public StringAttribute(string value) {
        this.Value = value;
    }
    public override string ToString() => Value;
}
