// Stand-in for the Win32 window handle type that the native code points to: it has no members.
public struct HWND__
{
}
