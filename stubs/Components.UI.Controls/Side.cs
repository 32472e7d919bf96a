// Stand-in for Components.UI.Controls' Side: the product's placement constants are not here; a popup placed at Side.Left starts at the target's left (top) edge.
namespace Components.UI.Controls
{
    public static class Side
    {
        public const double Left = 0;
    }
}
