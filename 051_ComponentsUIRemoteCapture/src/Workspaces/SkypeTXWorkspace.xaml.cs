/*
 * A workspace keeps its parent window and exposes the ControlHostElement border from its XAML. An
 * HwndHost subclass starts an external program minimized from a fixed path and waits until the
 * program has a main window. It then strips that window's caption and sizing frame, marks it as a
 * child and reparents it into the host window that WPF supplies. When WPF tears the host down,
 * that window is destroyed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using System.Diagnostics;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for SkypeTXWorkspace.xaml
    /// </summary>
    public partial class SkypeTXWorkspace : WorkspaceBase
    {
        private TeldeFenWindow m_ParentWindow;
        private Border m_BorderHostElement;
        public SkypeTXWorkspace(TeldeFenWindow parentWindow)
            :base(parentWindow)
        {
            InitializeComponent();
            m_ParentWindow = parentWindow;
            m_BorderHostElement = ControlHostElement;
        } //end constructor

        public Border BorderHostElement
        {
            get { return m_BorderHostElement; }
        } //end property BorderHostElement
    } //end class SkypeTXWorkspace

    public class SkypeTXAppHost : HwndHost
    {
        private int m_hostHeight, m_hostWidth;
        private System.Diagnostics.Process m_SkypeTXProcess;
        private HandleRef m_hwnd;
        IntPtr m_mainWinHandle = IntPtr.Zero;

        public SkypeTXAppHost(double height, double width)
        {
            // The casts truncate toward zero, so a height of 300.7 is stored as 300.
            m_hostHeight = (int)height;
            m_hostWidth = (int)width;
        } //end constructor
        
        public System.Diagnostics.Process SkypeTXProcess
        {
            get { return m_SkypeTXProcess; }
        } //end property SkypeTXProcess

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            ProcessStartInfo lProcInfo = new ProcessStartInfo(@"C:\Program Files (x86)\Skype TX\Controller\SkypeTX.exe");
            lProcInfo.WindowStyle = ProcessWindowStyle.Minimized;
            m_SkypeTXProcess = System.Diagnostics.Process.Start(lProcInfo);

            m_SkypeTXProcess.WaitForInputIdle();
            // The main window handle can still be zero after WaitForInputIdle, so this loop yields
            // the thread until a nonzero handle appears.
            while (m_SkypeTXProcess.MainWindowHandle == IntPtr.Zero)
                System.Threading.Thread.Yield();

            m_mainWinHandle = m_SkypeTXProcess.MainWindowHandle;

            int style = NativeMethods.GetWindowLong(m_mainWinHandle, NativeMethods.GWL_STYLE);
            // Removing the title bar and thick frame and adding WS_CHILD lets the window sit
            // inside the WPF layout as a plain child.
            style &= ~NativeMethods.WS_CAPTION & ~NativeMethods.WS_THICKFRAME;
            style |= NativeMethods.WS_CHILD;
            NativeMethods.SetWindowLong(m_mainWinHandle, NativeMethods.GWL_STYLE, style);

            // The window is reparented under the handle that WPF passes in, and the returned
            // HandleRef is the one that HwndHost manages.
            NativeMethods.SetParent(m_mainWinHandle, hwndParent.Handle);
            InvalidateVisual();
            m_hwnd = new HandleRef(this, m_mainWinHandle);
            return m_hwnd;
        } //end method BuildWindowCore

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Destroys the reparented main window of the external program.
            NativeMethods.DestroyWindow(hwnd.Handle);
        }
    } //end class SkypeTXAppHost
} //end namespace Components.UI.RemoteCapture.Workspaces
