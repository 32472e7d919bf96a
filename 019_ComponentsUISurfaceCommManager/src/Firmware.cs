/*
 * Plain data holder describing a firmware image by its FirmwareType, file path and integer version
 * number, with no logic of its own.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using Framework.UI;
using System.Net.Sockets;
using System.Reflection.Emit;

namespace Components.UI.SurfaceCommManager
{
    public class Firmware
    {
        public FirmwareType FirmwareType { get; set; }
        public string Path { get; set; }
        public int Version { get; set; }
    }
}
