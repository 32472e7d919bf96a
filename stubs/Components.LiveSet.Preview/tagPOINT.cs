// Stand-in for the Win32 POINT structure.
public struct tagPOINT
{
    public int x;
    public int y;
}
