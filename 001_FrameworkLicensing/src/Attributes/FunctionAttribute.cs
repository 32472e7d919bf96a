/*
 * Names the server function a request class posts to.
 */
namespace Framework.Licensing.Attributes;
public sealed class FunctionAttribute : StringAttribute {
    public FunctionAttribute(string value) : base(value) {
    }
}
