// Stand-in for the Win32 device-context handle type that the native code points to: it has no members.
public struct HDC__
{
}
