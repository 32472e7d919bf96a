/*
 * Models capture regions for an application preset and assigns an input number to each new region.
 * CaptureRegion holds one rectangle plus its input and state flags, and raises PropertyChanged
 * from every setter. Its edge and size properties are linked: setting Right or Bottom recomputes
 * Width or Height from the current Left or Top, and setting Width or Height recomputes Right or
 * Bottom. RegionPresetViewModel owns the region collection and builds new regions through
 * AddRegionCommand, continuing the numbering from the last region in the list.
 * PresetMenuItemStyleSelector gives preset menu items their own style.
 */
using System.Windows;
using System.Collections.ObjectModel;
using Framework.UI.Commands;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Framework.UI.Video.RegionCapture;
using System.Windows.Controls;
using System;
using System.Collections.Generic;

namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{
    /// <summary>
    /// One named rectangle to capture, with the input it feeds, whether that input may be
    /// reassigned automatically, and its selection and editing state.
    /// </summary>
    public class CaptureRegion : INotifyPropertyChanged
    {
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        private bool m_AutoAssignable;
        public bool AutoAssignable
        {
            get { return m_AutoAssignable; }
            set
            {
                m_AutoAssignable = value;
                OnPropertyChanged("AutoAssignable");
            }
        }

        private int m_AssignedInput;
        public int AssignedInput
        {
            get { return m_AssignedInput; }
            set
            {
                m_AssignedInput = value;
                OnPropertyChanged("AssignedInput");
            }
        }

        // Geometry properties
        private int m_Left;
        /// <summary>
        /// Setting Left alone leaves Width and Right as they were, so Left must be set before Right
        /// for Width to match.
        /// </summary>
        public int Left
        {
            get { return m_Left; }
            set
            {
                m_Left = value;
                OnPropertyChanged("Left");
            }
        }

        private int m_Top;
        public int Top
        {
            get { return m_Top; }
            set
            {
                m_Top = value;
                OnPropertyChanged("Top");
            }
        }

        private int m_Right;
        public int Right
        {
            get { return m_Right; }
            set
            {
                m_Right = value;
                OnPropertyChanged("Right");
                // Width is derived from whatever Left is at this moment: Left 10 and then Right
                // 110 gives Width 100.
                m_Width = m_Right - m_Left;
                OnPropertyChanged("Width");
            }
        }

        private int m_Bottom;
        public int Bottom
        {
            get { return m_Bottom; }
            set
            {
                m_Bottom = value;
                OnPropertyChanged("Bottom");
                // Height is derived from the current Top: Top 20 and then Bottom 80 gives Height
                // 60.
                m_Height = m_Bottom - m_Top;
                OnPropertyChanged("Height");
            }
        }
        
        private int m_Width;
        public int Width
        {
            get { return m_Width; }
            set
            {
                m_Width = value;
                OnPropertyChanged("Width");
                // Right follows the current Left: Left 10 with Width 50 gives Right 60, and both
                // properties are reported as changed.
                m_Right = m_Left + m_Width;
                OnPropertyChanged("Right");
            }
        }

        private int m_Height;
        public int Height
        {
            get { return m_Height; }
            set
            {
                m_Height = value;
                OnPropertyChanged("Height");
                // Bottom follows the current Top, mirroring how Width updates Right.
                m_Bottom = m_Top + m_Height;
                OnPropertyChanged("Bottom");

            }
        }

        private bool m_Selected;
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                // Raises the notification only on a real change, so setting the same value twice
                // does not refire bindings.
                if (value != m_Selected)
                {
                    m_Selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }

        private bool m_IsEditing;
        public bool IsEditing
        {
            get { return m_IsEditing; }
            set
            {
                if (value != m_IsEditing)
                {
                    m_IsEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter passes its property name explicitly, so the CallerMemberName default is not
        /// relied on.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Holds one preset: its name, browser URL, target application and the regions to capture from
    /// it.
    /// </summary>
    public class RegionPresetViewModel : INotifyPropertyChanged
    {
        private string m_Name = "My New Preset";
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        private string m_BrowserUrl = string.Empty;
        public string BrowserUrl
        {
            get { return m_BrowserUrl; }
            set
            {
                m_BrowserUrl = value;
                OnPropertyChanged("BrowserUrl");
            }
        }

        private ObservableCollection<CaptureRegion> m_Regions = new ObservableCollection<CaptureRegion>();
        public ObservableCollection<CaptureRegion> Regions => m_Regions;

        /// <summary>
        /// Upper bound for auto-assigned inputs; a value below 12 also changes the first region's
        /// starting input.
        /// </summary>
        public int MaxInputCount { get;set;} = 44;

        private bool m_IsActive;
        public bool IsActive
        {
            get { return m_IsActive; }
            set
            {                
                m_IsActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        private string m_ApplicationName;
        public string ApplicationName
        {
            get { return m_ApplicationName; }
            set
            {
                m_ApplicationName = value;
                OnPropertyChanged("ApplicationName");
            }
        }

        private AppModel m_Application;
        public AppModel Application
        {
            get { return m_Application; }
            set
            {
                m_Application = value;
                OnPropertyChanged("Application");
                // A null application leaves ApplicationName at its previous value.
                if (m_Application != null)
                {
                    ApplicationName =  m_Application.Name;
                }
            }
        }

        private bool m_AutoAssignOnSelection;
        public bool AutoAssignOnSelection
        {
            get { return m_AutoAssignOnSelection; }
            set 
            { 
                m_AutoAssignOnSelection = value;
                OnPropertyChanged("AutoAssignOnSelection");

            }
        }

        public ICommand AddRegionCommand
        {
            // A new command is built on every read; its parameter must be an Int32Rect.
            get { return new DelegateCommand<System.Windows.Int32Rect>(AddNewRegion); }
        }

        public ICommand RemoveRegionCommand
        {
            get { return new DelegateCommand<CaptureRegion>(RemoveRegion); }
        }

        /// <summary>
        /// Names follow the count, so after a removal a new region can repeat an existing name.
        /// </summary>
        private void AddNewRegion(System.Windows.Int32Rect rect)
        {
            //Add new region with next available input assigned.
            string name = $"Caller {m_Regions.Count + 1}";

            bool autoAssignable = true;

            int assignedInput = 0;
            // The first region starts at input 5 when MaxInputCount is below 12, otherwise at 9.
            if (!m_Regions.Any())
            {
                assignedInput = MaxInputCount < 12 ? 5 : 9;
            }
            else
            {
                // Numbering continues from the last region in the list, not the highest input:
                // last 9 gives 10.
                assignedInput = m_Regions.Last().AssignedInput + 1;
                if (assignedInput == 1)
                {
                    // Exception: if we're going past 'Live Input' then leave this at 0 but set 'AutoAssignable' false.
                    assignedInput = 0;
                    autoAssignable = false;
                }
            }
            // With MaxInputCount 44 and a last input of 44, the candidate 45 falls back to 0 and
            // is marked not auto-assignable.
            if(assignedInput > MaxInputCount)
            {
                assignedInput = 0;
                autoAssignable = false;
            }
            // Initializers run in written order, so Left and Top are set before Right and Bottom
            // and the derived Width and Height equal the rect's size.
            this.m_Regions.Add(new CaptureRegion() { Name = name, Left = rect.X, Top = rect.Y, Right = rect.X + rect.Width, Bottom = rect.Y + rect.Height, AutoAssignable = autoAssignable, AssignedInput = assignedInput });
        }

        private void RemoveRegion(CaptureRegion region)
        {            
            // A null command parameter is ignored.
            if (region == null) return;
            this.m_Regions.Remove(region);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// This class is so that the 'custom region' menu item can have a separate visual
    /// style than the pre-made presets.
    /// </summary>
    public class PresetMenuItemStyleSelector : StyleSelector
    {
        public Style PresetStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Any item that is not a RegionCapturePreset, such as the custom region entry, gets
            // null and so no style from this selector.
            if (!(item is Framework.UI.Video.RegionCapture.RegionCapturePreset))
            {
                return null;
            }
            return this.PresetStyle;
        }
    }
    
}
