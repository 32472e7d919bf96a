/*
 * Models region capture presets. RegionCaptureSettings holds the presets, each RegionCapturePreset
 * holds app and window settings plus an ordered list of Region rectangles, and each Region carries
 * its edges, name and input assignment. The active preset is the first entry in Presets whose
 * IsActive is true. ActivePresetName, GetCustomRegionName and IsRegionDisabled each repeat that
 * scan on every call, so flipping IsActive takes effect on the next call. The two methods map
 * names of the form "Region n" to the n-th region of the active preset, counting from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using Components.UI.Controls;
using FrameWork.TimeCode.CLR;
using FrameWork.Debug.CLR;
using FrameWork.Data.RegionCapture;
using region_type = FrameWork.Data.RegionCapture.settings.Types.region_type;
using preset_type = FrameWork.Data.RegionCapture.settings.Types.preset_type;


namespace Framework.UI.Video.RegionCapture
{
    public class RegionCaptureSettings : RootViewModel<settings.Builder>
    {
        public RegionCaptureSettings(string fc4name) : base(fc4name) { }

        #region Fields

        /// <summary>
        /// Starts null; Presets must be assigned before ActivePresetName or either method is used,
        /// since Where on a null source throws ArgumentNullException.
        /// </summary>
        ObservableCollection<RegionCapturePreset> _Presets;

        #endregion

        #region Binding-Properties

        /// <summary>
        ///  List of region capture presets
        /// </summary>
        [VmBinding("RegioncapturePresetsList", typeof(settings.Builder))]
        public ObservableCollection<RegionCapturePreset> Presets
        {
            get { return _Presets; }
            set
            {
                if (value == _Presets)
                    return;

                _Presets = value;
                NotifyPropertyChanged("Presets");
            }
        }

        /// <summary>
        /// Computed on each read, with no VmBinding or notification of its own raised from this
        /// class when the active preset changes.
        /// </summary>
        public string ActivePresetName
        {
            get
            {
                // When several presets are active, the first in collection order wins; with none
                // active, the ?. chain yields null.
                var activePresetName = _Presets.Where(x => x.IsActive == true)?.FirstOrDefault()?.Name;
                // Any value for which IsNullEmptyEmptySpace returns true is replaced by the fixed
                // caption "Region Capture".
                if (activePresetName.IsNullEmptyEmptySpace())
                {
                    return "Region Capture";
                }
                       
                return activePresetName;
            }
        }
        #endregion

        public string GetCustomRegionName(string placeholderRegionName)
        {
            // With no active preset the placeholder is returned before Substring is reached; with
            // an active preset the name must be at least 7 characters long or Substring throws.
            var selectedPreset = _Presets.Where(x => x.IsActive).FirstOrDefault();

            if (selectedPreset == null)
            {
                return placeholderRegionName;
            }
            else
            {
                int regionIdx;
                // Skips the first 7 characters, the length of "Region ", without checking what
                // they are; "Region 2" parses as 2.
                if (int.TryParse(placeholderRegionName.Substring("Region ".Length), out regionIdx))
                {
                    // Converts the 1-based number to a list index. "Region 2" with three regions
                    // gives index 1 and returns Regions[1].Name; "Region 0" gives -1 and "Region
                    // 4" gives 3, both out of range, so the placeholder is returned.
                    regionIdx--;
                    // Region 1...n actively defined by user
                    if (regionIdx >= 0 && regionIdx < selectedPreset.Regions.Count)
                        return selectedPreset.Regions[regionIdx].Name;     
                }

                // Also reached when parsing fails, as with "Region A".
                return placeholderRegionName;
            }
        }

        /// <summary>
        /// Returns false (enabled) when no preset is active or when n is at most the active
        /// preset's region count, and true otherwise, including when the number can't be parsed.
        /// </summary>
        public bool IsRegionDisabled(string regionName)
        {
            var selectedPreset = _Presets.Where(x => x.IsActive).FirstOrDefault();

            // Button stays enabled if no preset is defined/selected in GUI 
            if (selectedPreset == null)
                return false;
            
            // Same 7-character skip as GetCustomRegionName; once a preset is active, names shorter
            // than that throw.
            int regionIdx; 

            // Check if Region 1..n has been predefined by user
            if (int.TryParse(regionName.Substring("Region ".Length), out regionIdx))
            {
                // Example with two regions: "Region 2" gives index 1, below 2, so false; "Region
                // 3" gives 2, not below, so it falls through to true.
                regionIdx--;
                
                // Enable button according to predefined regions
                if (regionIdx < selectedPreset.Regions.Count)
                    return false;
            }
            // Reached for unparsable numbers and for numbers beyond the region count.
            return true;
        }

    }
    /// <summary>
    /// One rectangle within a preset, given by four integer edges, plus a name, an assigned input
    /// number and an auto-assign flag.
    /// </summary>
    public class Region : ViewModel<region_type.Builder>
    {
        public Region(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }
        #region Fields

        /// <summary>
        /// Edges start at 0 and are stored as given; no ordering between Left and Right or Top and
        /// Bottom is enforced here.
        /// </summary>
        int m_Left;
        int m_Top;
        int m_Right;
        int m_Bottom;
        string m_Name;
        int m_AssignedInput;
        bool m_AutoAssignable;

        #endregion

        #region Binding-Properties

        [VmBinding("Left", typeof(region_type.Builder))]
        public int Left
        {
            get { return m_Left; }
            set
            {
                if (value == m_Left)
                    return;

                m_Left = value;
                NotifyPropertyChanged("Left");
            }
        }

        [VmBinding("Top", typeof(region_type.Builder))]
        public int Top
        {
            get { return m_Top; }
            set
            {
                if (value == m_Top)
                    return;

                m_Top = value;
                NotifyPropertyChanged("Top");
            }
        }

        [VmBinding("Right", typeof(region_type.Builder))]
        public int Right
        {
            get { return m_Right; }
            set
            {
                if (value == m_Right)
                    return;

                m_Right = value;
                NotifyPropertyChanged("Right");
            }
        }

        [VmBinding("Bottom", typeof(region_type.Builder))]
        public int Bottom
        {
            get { return m_Bottom; }
            set
            {
                if (value == m_Bottom)
                    return;

                m_Bottom = value;
                NotifyPropertyChanged("Bottom");
            }
        }

        [VmBinding("Name", typeof(region_type.Builder))]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (value == m_Name)
                    return;

                m_Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [VmBinding("AssignedInput", typeof(region_type.Builder))]
        public int AssignedInput
        {
            get { return m_AssignedInput; }
            set
            {
                if (value == m_AssignedInput)
                    return;

                m_AssignedInput = value;
                NotifyPropertyChanged("AssignedInput");
            }
        }

        [VmBinding("AutoAssignable", typeof(region_type.Builder))]
        public bool AutoAssignable
        {
            get { return m_AutoAssignable; }
            set
            {
                if (value == m_AutoAssignable)
                    return;

                m_AutoAssignable = value;
                NotifyPropertyChanged("AutoAssignable");
            }
        }

        #endregion
    }

    /// <summary>
    /// One preset: its IsActive flag drives the active-preset scans in RegionCaptureSettings, and
    /// the order of Regions fixes which region "Region n" refers to.
    /// </summary>
    public class RegionCapturePreset : ViewModel<preset_type.Builder>
    {
        public RegionCapturePreset(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Fields

        bool m_IsActive;
        string m_Name;
        string m_AppName;
        string m_ExePath;
        bool m_AutoAssign;
        string m_BrowserUrl;
        int m_WindowWidth;
        int m_WindowHeight;

        /// <summary>
        /// Starts null; with an active preset whose Regions is still null, both name methods throw
        /// when they read Regions.Count after a successful parse.
        /// </summary>
        ObservableCollection<Region> m_Regions;

        #endregion

        #region Binding-Properties

        /// <summary>
        /// Setting one preset active does not clear the others, so several can be true at once; the
        /// scans then take the first.
        /// </summary>
        [VmBinding("IsActive", typeof(preset_type.Builder))]
        public bool IsActive
        {
            get { return m_IsActive; }
            set
            {
                if (value == m_IsActive)
                    return;

                m_IsActive = value;
                NotifyPropertyChanged("IsActive");
            }
        }

        [VmBinding("Name", typeof(preset_type.Builder))]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (value == m_Name)
                    return;

                m_Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [VmBinding("AppName", typeof(preset_type.Builder))]
        public string AppName
        {
            get { return m_AppName; }
            set
            {
                if (value == m_AppName)
                    return;

                m_AppName = value;
                NotifyPropertyChanged("AppName");
            }
        }

        [VmBinding("ExePath", typeof(preset_type.Builder))]
        public string ExePath
        {
            get { return m_ExePath; }
            set
            {
                if (value == m_ExePath)
                    return;

                m_ExePath = value;
                NotifyPropertyChanged("ExePath");
            }
        }

        [VmBinding("AutoAssign", typeof(preset_type.Builder))]
        public bool AutoAssign
        {
            get { return m_AutoAssign; }
            set
            {
                if (value == m_AutoAssign)
                    return;

                m_AutoAssign = value;
                NotifyPropertyChanged("AutoAssign");
            }
        }

        [VmBinding("BrowserUrl", typeof(preset_type.Builder))]
        public string BrowserUrl
        {
            get { return m_BrowserUrl; }
            set
            {
                if (value == m_BrowserUrl)
                    return;

                m_BrowserUrl = value;
                NotifyPropertyChanged("BrowserUrl");
            }
        }

        [VmBinding("WindowWidth", typeof(preset_type.Builder))]
        public int WindowWidth
        {
            get { return m_WindowWidth; }
            set
            {
                if (value == m_WindowWidth)
                    return;

                m_WindowWidth = value;
                NotifyPropertyChanged("WindowWidth");
            }
        }

        [VmBinding("WindowHeight", typeof(preset_type.Builder))]
        public int WindowHeight
        {
            get { return m_WindowHeight; }
            set
            {
                if (value == m_WindowHeight)
                    return;

                m_WindowHeight = value;
                NotifyPropertyChanged("WindowHeight");
            }
        }

        /// <summary>
        /// Replacing the collection notifies; items added or removed inside it are not reported by
        /// this setter.
        /// </summary>
        [VmBinding("RegionsList", typeof(preset_type.Builder))]
        public ObservableCollection<Region> Regions
        {
            get { return m_Regions; }
            set
            {
                if (value == m_Regions)
                    return;

                m_Regions = value;
                NotifyPropertyChanged("Regions");
            }
        }

        #endregion
    }
}
