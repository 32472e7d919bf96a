/*
 * Holds the settings of an automatic transition as bindable properties, raising PropertyChanged
 * only when a stored value actually changes. Duration is derived from DefaultLength and
 * LengthMultiplier rather than stored. Serialize writes reverse, ping-pong, auto-play and
 * multiplier into an OutputBusTransition child element, and Deserialize reads that element back,
 * keeping the current value of any attribute that is absent; DefaultLength is not part of the XML.
 */
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Xml.Linq;


namespace Modules2.Replay.WPF
{
    public class AutoTransitionParams : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Computed on every read, e.g. DefaultLength 2.0 and LengthMultiplier 1.5 give 3.0; no
        /// change notification is raised under the name Duration itself.
        /// </summary>
        public double Duration { get { return DefaultLength * LengthMultiplier; } }

        private double m_default_length;
        public double DefaultLength
        {
            get { return m_default_length; }
            set
            {
                // Skipping equal values keeps reassignment of the same value silent, so bindings
                // are not refreshed needlessly.
                if (value != m_default_length)
                {
                    m_default_length = value;
                    NotifyPropertyChanged("DefaultLength");
                }
            }
        }

        private double m_length_multiplier;
        public double LengthMultiplier
        {
            get { return m_length_multiplier; }
            set
            {
                if (value != m_length_multiplier)
                {
                    m_length_multiplier = value;
                    NotifyPropertyChanged("LengthMultiplier");
                }
            }
        }

        private bool m_reverse;
        public bool Reverse
        {
            get { return m_reverse; }
            set
            {
                if (value != m_reverse)
                {
                    m_reverse = value;
                    NotifyPropertyChanged("Reverse");
                }
            }
        }

        private bool m_ping_pong;
        public bool PingPong
        {
            get { return m_ping_pong; }
            set
            {
                if (value != m_ping_pong)
                {
                    m_ping_pong = value;
                    NotifyPropertyChanged("PingPong");
                }
            }
        }

        private bool m_auto_play;
        public bool AutoPlay
        {
            get { return m_auto_play; }
            set
            {
                if (value != m_auto_play)
                {
                    m_auto_play = value;
                    NotifyPropertyChanged("AutoPlay");
                }
            }
        }

        /// <summary>
        /// Fields start at false and 0, so only the AutoPlay, DefaultLength and LengthMultiplier
        /// assignments pass the change check here.
        /// </summary>
        public AutoTransitionParams()
        {
            Reverse = false;
            PingPong = false;
            AutoPlay = true;
            DefaultLength = 1.0;
            LengthMultiplier = 1.0;
        }

        /// <summary>
        /// One FaderData per instance, exposed without a setter so callers cannot replace it.
        /// </summary>
        private FaderData m_FaderData = new FaderData();
        public FaderData Fader
        {
            get { return m_FaderData; }
        }

        public void Serialize(XElement parentNode)
        {
            if (parentNode == null)
            {
                return;
            }

            // XAttribute writes booleans as "true"/"false" and the double in XML number format,
            // which the nullable casts in Deserialize parse back.
            XElement transitionNode = new XElement("OutputBusTransition",
                new XAttribute("reverse", Reverse),
                new XAttribute("ping_pong", PingPong),
                new XAttribute("auto_play", AutoPlay),
                new XAttribute("length_multiplier", LengthMultiplier)
                );
            parentNode.Add(transitionNode);
        }

        public void Deserialize(XElement parentNode)
        {
            if (parentNode == null)
            {
                return;
            }

            // Only the first OutputBusTransition child is read; if there is none, every property
            // keeps its value.
            XElement transitionNode = parentNode.Element("OutputBusTransition");
            if (transitionNode == null)
            {
                return;
            }

            // A missing attribute casts to null, so the coalesce keeps the current value; a
            // malformed one makes the cast throw FormatException.
            Reverse = (bool?)transitionNode.Attribute("reverse") ?? Reverse;
            PingPong = (bool?)transitionNode.Attribute("ping_pong") ?? PingPong;
            AutoPlay = (bool?)transitionNode.Attribute("auto_play") ?? AutoPlay;
            LengthMultiplier = (double?)transitionNode.Attribute("length_multiplier") ?? LengthMultiplier;
        }
    }
}
