/*
 * Surface models that have a bundled firmware image, plus Unknown for surfaces that are not
 * recognised.
 */
namespace Components.UI.SurfaceCommManager
{
    public enum FirmwareType
    {
        Gemini = 0,
        GeminiJr = 1,
        Tc1 = 2,
        Unknown = 3,
    }
}
