/*
 * Declares a void callback for drive diagnostic tests that takes only a sender.
 */
namespace Modules.UI.Utilities.DriveDiagnostic.Models
{
    public delegate void DriveDiagnosticTestDelegate(object sender);
}
