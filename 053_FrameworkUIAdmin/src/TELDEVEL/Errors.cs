/*
 * Three severity levels, numbered upward from info to error.
 */
namespace Framework.UI.Admin.TELDEVEL
{
    public enum Errors {
        info = 0,
        warning = 1,
        error = 2,
    }
}
