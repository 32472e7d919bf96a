// Stand-in for the preview engine's native T-bar smoother (C++, not here): it holds nothing.
namespace Components.LiveSet.Preview
{
    public struct t_bar_smoother
    {
    }
}
