/*
 * Maps a parameters property to its form field key.
 */
namespace Framework.Licensing.Attributes; 
public sealed class ParameterAttribute : StringAttribute {
    public ParameterAttribute(string value) : base(value) {
    }
}
