// Stand-in for the preview engine's native proxy kind (C++, not here): no value of it is used.
namespace Components.LiveSet.Preview
{
    public enum eProxyType
    {
    }
}
