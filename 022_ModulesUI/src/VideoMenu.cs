// The surface's video input menu, in the form of the audio menu (SurfaceMenu's input configuration menu, the switcher window's video source controllers).
using System;
using System.Collections.Generic;
using System.Linq;

using Components.UI.Ext;
using static Modules.UI.SurfaceMenu;

namespace Modules.UI
{
    /// <summary>
    /// The video input menu of the surface: the config menu picks an input, the machine menu
    /// narrows its network sources to one computer, the source menu picks the source and the
    /// connection menu its format. The color menus show their options.
    /// </summary>
    public class VideoMenu : SurfaceMenu.Menu
    {
        public readonly static string[] DisplayNames = new string[] { "IN 1", "IN 2", "IN 3", "IN 4", "IN 5", "IN 6", "IN 7", "IN 8" };

        private List<ExternalSourceModel> _AvailSrcList = new List<ExternalSourceModel>();
        private int _SelectedVideoIdx = -1;

        public VideoMenu(Mode mode, params object[] subMenus)
            : base(mode, subMenus)
        {
            foreach (ConfigMenu configMenu in SubMenus.OfType<ConfigMenu>())
            {
                configMenu.SelectedIndexChanged += (sender, args) => SelectedVideoIdx = args.SelectedIndex;
            }

            foreach (MachineMenu machineMenu in SubMenus.OfType<MachineMenu>())
            {
                machineMenu.MachineChanged += (sender, args) => SetNewMachineName(args.MachineName);
            }

            foreach (SrcMenu srcMenu in SubMenus.OfType<SrcMenu>())
            {
                srcMenu.SourceIndexChanged += (sender, args) =>
                {
                    args.Advance = SetNewSource(args.Index >= 0 && args.Index < _AvailSrcList.Count ? _AvailSrcList[args.Index] : null);
                };
            }
        }

        public List<ExternalInputSourceController> VideoSourceControllers { get; set; }

        public ExternalSourceModel Source { get; private set; }

        public string MachineName { get; private set; }

        /// <summary>
        /// The chosen input; a new one clears machine and source and lists the machines of its
        /// network sources (the display category, else the source's name).
        /// </summary>
        public int SelectedVideoIdx
        {
            get { return _SelectedVideoIdx; }
            set
            {
                if (_SelectedVideoIdx == value)
                    return;
                _SelectedVideoIdx = value;
                MachineName = null;
                Source = null;
                if (!IsInputSelected)
                    return;

                List<string> machines = VideoSourceControllers[_SelectedVideoIdx].IPSourceView.OfType<ExternalSourceModel>()
                    .Select(source => source.DisplayCategory ?? source.Name)
                    .Where(name => name != null)
                    .Distinct()
                    .ToList();
                foreach (MachineMenu machineMenu in SubMenus.OfType<MachineMenu>())
                {
                    machineMenu.Options.Clear();
                    for (int i = 0; i < machines.Count; i++)
                    {
                        machineMenu.Options.Add(new Option(i, machines[i]));
                    }
                }
            }
        }

        private bool IsInputSelected => VideoSourceControllers != null && _SelectedVideoIdx >= 0 && _SelectedVideoIdx < VideoSourceControllers.Count;

        /// <summary>
        /// The sources of the chosen machine fill the source menu (without the machine's name).
        /// </summary>
        public void SetNewMachineName(string newMachineName)
        {
            MachineName = newMachineName;
            Source = null;
            if (MachineName == null || !IsInputSelected)
                return;

            _AvailSrcList = VideoSourceControllers[_SelectedVideoIdx].IPSourceView.OfType<ExternalSourceModel>()
                .Where(source => string.Equals(source.DisplayCategory ?? source.Name, MachineName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (SrcMenu srcMenu in SubMenus.OfType<SrcMenu>())
            {
                srcMenu.Options.Clear();
                for (int i = 0; i < _AvailSrcList.Count; i++)
                {
                    ExternalSourceModel source = _AvailSrcList[i];
                    string name = source.DisplayCategory == null ? source.Name : source.Name.Replace(MachineName, "").Replace("(", "").Replace(")", "").Trim();
                    srcMenu.Options.Add(new Option(i, name));
                }
            }
        }

        /// <summary>
        /// The chosen source becomes the input's source, and its video formats fill the connection
        /// menu. False (the source menu stays) when there is no source.
        /// </summary>
        public bool SetNewSource(ExternalSourceModel newSource)
        {
            Source = newSource;
            foreach (ConnectionMenu connectionMenu in SubMenus.OfType<ConnectionMenu>())
            {
                connectionMenu.Source = newSource;
                connectionMenu.Options.Clear();
                if (newSource?.CurrentVideoInput is Framework.UI.Video.External.Input videoInput)
                {
                    List<string> formats = videoInput.FormatNamesList.ToList();
                    for (int i = 0; i < formats.Count; i++)
                    {
                        connectionMenu.Options.Add(new Option(i, formats[i]));
                    }
                }
            }

            if (newSource == null || !IsInputSelected)
                return false;

            VideoSourceControllers[_SelectedVideoIdx].CurrentExternalSource = newSource;
            return true;
        }

        /// <summary>Picks one of the video inputs.</summary>
        public class ConfigMenu : SubMenu
        {
            public event EventHandler<AudioMenu.SelectedIndexChangedEventArgs> SelectedIndexChanged;

            public ConfigMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
                for (int i = 0; i < DisplayNames.Length; i++)
                {
                    Options.Add(new Option(i, DisplayNames[i]));
                }
            }

            public override bool HandleOptionPressed(int optionIndex)
            {
                SelectedIndexChanged?.Invoke(this, new AudioMenu.SelectedIndexChangedEventArgs() { SelectedIndex = optionIndex });
                return true;
            }
        }

        /// <summary>The color settings of the input, as the menu lists them.</summary>
        public class ColorMenu : SubMenu
        {
            public ColorMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }
        }

        /// <summary>The steps of a color adjustment, as the menu lists them ("-5 {unit}"...).</summary>
        public class ColorAdjMenu : SubMenu
        {
            public ColorAdjMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }
        }

        /// <summary>Picks the computer whose sources the source menu lists.</summary>
        public class MachineMenu : AudioMenu.MachineMenu
        {
            public MachineMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }
        }

        /// <summary>Picks the source of the input.</summary>
        public class SrcMenu : AudioMenu.SrcMenu
        {
            public SrcMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }
        }

        /// <summary>Picks the video format of the source's input.</summary>
        public class ConnectionMenu : SubMenu
        {
            public ExternalSourceModel Source { get; set; }

            public ConnectionMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }

            public override bool HandleOptionPressed(int optionIndex)
            {
                if (Source?.CurrentVideoInput is Framework.UI.Video.External.Input videoInput)
                {
                    videoInput.FormatNo = optionIndex;
                }
                return true;
            }
        }
    }
}
