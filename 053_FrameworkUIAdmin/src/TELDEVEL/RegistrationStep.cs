/*
 * Registration steps with explicit values 0 through 6, so SkipRegistration is the default value.
 */
namespace Framework.UI.Admin.TELDEVEL
{
    public enum RegistrationStep {
        SkipRegistration = 0,
        Welcome = 1,
        EnterRegistration = 2,
        AgreeEULA = 3,
        EnterDetails = 4,
        EnterActivationCode = 5,
        AgreeEULASkipRegistration = 6,
    }
}
