/*
 * Links one timecode input to the production clock choice and to a per-input session flag, then
 * writes the resulting source type and source number into the Input object. The flag is read from
 * the session at construction and written back after each reconfiguration. Changing the flag, or a
 * ClockType change on the clock model, reruns SetupTimecodeInputFc4.
 */
using System;
using System.ComponentModel;
using FrameWork.Data.CLR;
using Framework.UI.Video.Timecode;
using Components.UI.Config;

namespace Modules2.Replay.WPF
{
    public class TimecodeInputConfig : INotifyPropertyChanged
    {
        private bool m_use_embedded_timecode;

        public TimecodeInputConfig(int input_no, Framework.UI.Video.Timecode.Input input, ProductionClockModel clockModel)
        {
            InputNum = input_no;
            Input = input;
            ProductionClockModel = clockModel;

            ProductionClockModel.PropertyChanged += OnProductionClockPropertyChanged;

            string session_var_name = "UseEmbeddedTimecodeFromSource_" + input_no.ToString();
            string session_var_value = SessionHandler.GetSessionHandler().GetAttribute(session_var_name);
            // Boolean.Parse throws on any text other than true or false. A stored false equals the
            // field's default, so the setter returns early; construction therefore configures the
            // input only when the stored flag is true.
            UseEmbeddedTimecode = (!string.IsNullOrEmpty(session_var_value) ? Boolean.Parse(session_var_value): false);
        }

        ~TimecodeInputConfig()
        {
            ProductionClockModel.PropertyChanged -= OnProductionClockPropertyChanged;
        }

        void OnProductionClockPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // Other clock model properties are ignored.
            if (e.PropertyName == "ClockType")
            {
                    SetupTimecodeInputFc4();
            }
        }

        /// <summary>
        /// In embedded mode the input always reads its own timecode. Otherwise the clock type's
        /// enum value picks the source: system clock gives SourceNum -1, a value equal to InputNum
        /// gives embedded, and any other value gives external_video from that numbered source.
        /// Example: InputNum 2 with clock value 2 gives embedded/2, and with 3 gives
        /// external_video/3.
        /// </summary>
        private void SetupTimecodeInputFc4()
        {
            if (Input == null)
            {
                return;
            }
            if (!UseEmbeddedTimecode)
            {
                ClockSourceType clockSource = ProductionClockModel.GetValueFromDescription<ClockSourceType>(ProductionClockModel.ClockType);
                int clockSourceInt = (int)clockSource;
                if (clockSource == ClockSourceType.eSystemclock)
                {
                    Input.Source = FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source.systemclock;
                    Input.SourceNum = -1;
                }
                else if (clockSourceInt == InputNum)
                {
                    Input.Source = FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source.embedded;
                    Input.SourceNum = clockSourceInt;
                }
                else
                {
                    Input.Source = FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source.external_video;
                    Input.SourceNum = clockSourceInt;
                }
            }
            else
            {
                Input.Source = FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source.embedded;
                Input.SourceNum = InputNum;
            }
            // The flag is saved on every run, including runs triggered by ClockType, but not when
            // Input is null, because of the early return.
            SessionHandler.GetSessionHandler().SetAttribute("UseEmbeddedTimecodeFromSource_" + InputNum.ToString(), m_use_embedded_timecode.ToString(), true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public int InputNum { get; set; }
        public Framework.UI.Video.Timecode.Input Input { get; set; }
        public ProductionClockModel ProductionClockModel { get; set; }
        public bool UseEmbeddedTimecode { 
            get 
            { 
                return m_use_embedded_timecode;
            }
            set 
            { 
                // An unchanged value neither notifies nor reconfigures.
                if (value == m_use_embedded_timecode)
                {
                    return;
                }
                m_use_embedded_timecode = value;
                NotifyPropertyChanged("UseEmbeddedTimecode");
                SetupTimecodeInputFc4();
            }       
        }
    }
}
