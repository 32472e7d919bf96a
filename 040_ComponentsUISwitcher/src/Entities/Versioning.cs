// Written from its callers: the switcher's feature switches by product and version.
namespace Components.UI.Switcher.Entities
{
    public static class Versioning
    {
    }
}
