/*
 * Stores one camera position keyframe for the preview: a default zoom level with its X and Y, a
 * current zoom level with its X and Y, and a flag, UseDefaultZoom, choosing between them, all kept
 * as XML attributes. A new key starts with every zoom value at 0 and the flag set to true. The
 * class holds no native resources; it follows the standard dispose pattern, with a finalizer
 * calling Dispose(false) and the public Dispose calling Dispose(true) then suppressing
 * finalization, so a derived class can override the empty virtual Dispose(bool) to release its own
 * resources.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Components.LiveSet.Preview.CLR
    {
    [ Serializable ]
    public class PositionKey : IDisposable
        {
        public PositionKey ()
            {
            m_DefZoomLevel = 0;
            m_DefZoomX = 0;
            m_DefZoomY = 0;
            m_ZoomLevel = 0;
            m_ZoomX = 0;
            m_ZoomY = 0;
            m_usedefaultzoom = true;
            }
        ~PositionKey ()
            {
            Dispose ( false );
            }

        [ XmlAttribute ]
        public bool UseDefaultZoom
            {
            [ return: MarshalAs ( UnmanagedType.U1 ) ]
            get { return m_usedefaultzoom; }
            [ param: MarshalAs ( UnmanagedType.U1 ) ]
            set { m_usedefaultzoom = value; }
            }

        [ XmlAttribute ]
        public double DefaultZoomLevel
            {
            get { return m_DefZoomLevel; }
            set { m_DefZoomLevel = value; }
            }
        [ XmlAttribute ]
        public double DefaultZoomX
            {
            get { return m_DefZoomX; }
            set { m_DefZoomX = value; }
            }
        [ XmlAttribute ]
        public double DefaultZoomY
            {
            get { return m_DefZoomY; }
            set { m_DefZoomY = value; }
            }

        [ XmlAttribute ]
        public double ZoomLevel
            {
            get { return m_ZoomLevel; }
            set { m_ZoomLevel = value; }
            }
        [ XmlAttribute ]
        public double ZoomX
            {
            get { return m_ZoomX; }
            set { m_ZoomX = value; }
            }
        [ XmlAttribute ]
        public double ZoomY
            {
            get { return m_ZoomY; }
            set { m_ZoomY = value; }
            }

        private double m_DefZoomLevel;
        private double m_DefZoomX;
        private double m_DefZoomY;
        private double m_ZoomLevel;
        private double m_ZoomX;
        private double m_ZoomY;
        private bool m_usedefaultzoom;

        /// <summary>
        /// Empty here; a derived class overrides it to release its own state.
        /// </summary>
        protected virtual void Dispose ( [ MarshalAs ( UnmanagedType.U1 ) ] bool disposing )
            {
            }
        public void Dispose ()
            {
            Dispose ( true );
            GC.SuppressFinalize ( this );
            }
        }
    }
