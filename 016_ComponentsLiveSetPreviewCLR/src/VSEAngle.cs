/*
 * Describes one camera angle of the project as stored in XML: a display name, an alias, a default
 * flag, a list of PositionKey camera keyframes and a list of FlareLayer lens flares.
 * SelectedKeyframe is a runtime index kept out of XML and starting at 0. Disposal goes through
 * EvacuateUnmanagedResources, which the m_destructed flag runs only once, whether Dispose is
 * called from code or from the finalizer; it empties the keyframe list and disposes each lens
 * flare before clearing that list.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Components.LiveSet.Preview.CLR
    {
    [ Serializable ]
    public class VSEAngle : IDisposable
        {
        public VSEAngle ()
            {
            m_displayname = string.Empty;
            m_default = false;
            m_destructed = false;
            m_alias = string.Empty;
            m_selected_key = 0;

            CameraKeyframes = new ArrayList ();
            LensFlares = new ArrayList ();
            }

        ~VSEAngle ()
            {
            Dispose ( false );
            }

        /// <summary>
        /// XmlArrayItem makes each element be read as a PositionKey.
        /// </summary>
        [ XmlArray ( "CameraKeyframes" ) ]
        [ XmlArrayItem ( "PositionKey" , typeof( PositionKey ) ) ]
        public ArrayList CameraKeyframes;

        [ XmlArray ( "LensFlares" ) ]
        [ XmlArrayItem ( "FlareLayer" , typeof( FlareLayer ) ) ]
        public ArrayList LensFlares;

        [ XmlAttribute ]
        public string Alias
            {
            get { return m_alias; }
            set { m_alias = value; }
            }

        [ XmlAttribute ]
        public string DisplayName
            {
            get { return m_displayname; }
            set { m_displayname = value; }
            }

        [ XmlAttribute ]
        public bool DefaultAngle
            {
            [ return: MarshalAs ( UnmanagedType.U1 ) ]
            get { return m_default; }
            [ param: MarshalAs ( UnmanagedType.U1 ) ]
            set { m_default = value; }
            }

        /// <summary>
        /// Not saved to XML, so a loaded angle always starts at keyframe 0.
        /// </summary>
        [ XmlIgnore ]
        public int SelectedKeyframe
            {
            get { return m_selected_key; }
            set { m_selected_key = value; }
            }

        string m_displayname;
        bool m_default;
        bool m_destructed;
        string m_alias;
        int m_selected_key;

        void EvacuateUnmanagedResources ()
            {
            if ( !m_destructed )
                {
                CameraKeyframes.Clear ();

                ( CameraKeyframes as IDisposable )?.Dispose ();

                // The foreach casts every entry to FlareLayer, so the list may hold only
                // FlareLayer objects or null; anything else throws InvalidCastException here.
                foreach ( FlareLayer l in LensFlares )
                    l?.Dispose ();

                LensFlares.Clear ();

                ( LensFlares as IDisposable )?.Dispose ();

                m_destructed = true;
                }
            }
        /// <summary>
        /// Both branches do the same work, so disposal from code and from the finalizer release the
        /// same things.
        /// </summary>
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
            // Keeps the instance reachable until disposal and SuppressFinalize have finished.
            GC.KeepAlive ( this );
            }
        }
    }
