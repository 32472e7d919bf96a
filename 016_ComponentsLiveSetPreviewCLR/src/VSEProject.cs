/*
 * Forms the root of a preview project as read from XML: a list of VSEAngle camera angles, the root
 * LayerGroup holding every layer, an image base path and major and minor version numbers. The
 * constructor sets the root group's Angles to "All", so when ParseAngles runs on it every angle is
 * marked shown and the nested groups then apply their own filters. Disposal runs once, guarded by
 * m_destructed, and disposing ProjectLayers walks down through the whole layer tree.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Components.LiveSet.Preview.CLR
    {
    [ Serializable ]
    public class VSEProject : IDisposable
        {
        public VSEProject ()
            {
            Angles = new ArrayList ();
            ProjectLayers = new LayerGroup ();
            m_imagebase = string.Empty;
            m_destructed = false;
            m_majorver = 0;
            m_minorver = 0;

            // "All" is matched in any letter case by LayerGroup.ParseAngles, so the root is never
            // hidden in any angle.
            ProjectLayers.Angles = "All";

            GC.KeepAlive ( this );
            }

        ~VSEProject ()
            {
            Dispose ( false );
            }

        [ XmlArray ( "Angles" ) ]
        [ XmlArrayItem ( "Angle" , typeof( VSEAngle ) ) ]
        public ArrayList Angles;

        /// <summary>
        /// Written as an element named after the field; its own XmlArrayItem mapping decides the
        /// types of the nested layers.
        /// </summary>
        public LayerGroup ProjectLayers;

        [ XmlAttribute ]
        public string ImageBase
            {
            get { return m_imagebase; }
            set { m_imagebase = value; }
            }

        [ XmlAttribute ]
        public int MajorVersion
            {
            get { return m_majorver; }
            set { m_majorver = value; }
            }

        [ XmlAttribute ]
        public int MinorVersion
            {
            get { return m_minorver; }
            set { m_minorver = value; }
            }

        string m_imagebase;

        bool m_destructed;
        int m_majorver;
        int m_minorver;

        void EvacuateUnmanagedResources ()
            {
            if ( !m_destructed )
                {
                ( Angles as IDisposable )?.Dispose ();

                // Layer disposal cascades from here through every nested group, image group,
                // mapping group and box.
                ProjectLayers?.Dispose ();

                m_destructed = true;
                }
            }
        protected virtual void Dispose ( [ MarshalAs ( UnmanagedType.U1 ) ] bool disposing )
            {
            if ( disposing )
                {
                EvacuateUnmanagedResources ();
                }
            else
                {
                EvacuateUnmanagedResources ();
                }
            }
        public void Dispose ()
            {
            Dispose ( true );
            GC.SuppressFinalize ( this );
            // Keeps the project reachable until disposal and SuppressFinalize have finished.
            GC.KeepAlive ( this );
            }
        }
    }
