/*
 * Carries a mouse click's x and y coordinates and whether Shift was held.
 */
using System;

namespace Modules.UI.Common.OpenGL
{
    public class OpenGLMouseClickEventArgs : EventArgs
    {
        public float x;
        public float y;
        public bool shiftpressed;
    };
}
