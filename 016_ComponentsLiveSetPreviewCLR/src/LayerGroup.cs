/*
 * Holds one node of a tree of preview layers, read from and written to XML, and drives image
 * loading, angle switching, highlighting and proxy reloads down through its children. ParseAngles
 * must run first: it stores the project's angle list and builds usedangles, a true/false entry per
 * angle saying whether this group is shown there, and it does the same for every nested
 * LayerGroup. LoadImages, SelectAngle, Highlight and ReloadProxies then walk Layers, match each
 * child by its exact runtime type, and forward the call. Nested groups are skipped, or in
 * LoadImages only counted as progress, for angles they are hidden in. SetPreview supplies the
 * preview control and device that the reload methods need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Components.LiveSet.Preview.CLR
    {
    [ Serializable ]
    public class LayerGroup : Layer
        {
        /// <summary>
        /// Every string starts empty rather than null, because the reload guards compare against
        /// string.Empty; the angle list and native pointers stay null until ParseAngles, SetPreview
        /// and LoadImages fill them.
        /// </summary>
        unsafe public LayerGroup ()
            {
            Layers = new ArrayList ();
            m_slaves = new List < Layer > ();
            usedangles = new List < bool > ();
            m_stylename = string.Empty;
            m_rootdir = string.Empty;
            m_imagebase = string.Empty;
            m_anglename = string.Empty;
            m_angle = 0;
            m_projectanglelist = null;
            m_previewdevice = null;
            m_p_shared_uv = null;
            m_pc = null;
            m_parentenabled = true;
            m_anglenames = string.Empty;
            m_destructed = false;
            m_hideheader = false;
            }

        /// <summary>
        /// Runs only if Dispose was never called, and releases the child layers through the same
        /// path with disposing set to false.
        /// </summary>
        ~LayerGroup ( )
            {
            Dispose ( false );
            }

        /// <summary>
        /// Comma-separated angle names this group is shown in; empty or "all" in any letter case
        /// means every angle, as ParseAngles reads it.
        /// </summary>
        [ XmlAttribute ]
        public string Angles
            {
            get { return m_anglenames; }
            set { m_anglenames = value; }
            }

        [ XmlAttribute ]
        public string SelectedStyle
            {
            get { return m_stylename; }
            set { m_stylename = value; }
            }

        /// <summary>
        /// Untyped child list; the XmlArrayItem attributes map each element name to the concrete
        /// class to create, so a child type not listed here cannot be read back from XML.
        /// </summary>
        [ XmlArrayItem ( "Layer", typeof( Layer ) ) ]
        [ XmlArrayItem ( "LayerGroup", typeof( LayerGroup ) ) ]
        [ XmlArrayItem ( "ImageLayerGroup", typeof( ImageLayerGroup ) ) ]
        [ XmlArrayItem ( "BoxLayer", typeof( BoxLayer ) ) ]
        [ XmlArrayItem ( "ShadowLayer", typeof( ShadowLayer ) ) ]
        [ XmlArrayItem ( "MappingLayerGroup", typeof( MappingLayerGroup ) ) ]
        [ XmlArray ( "Layers" ) ]
        public ArrayList Layers;

        /// <summary>
        /// Kept out of XML; on disposal each entry is set to null and the list is cleared.
        /// </summary>
        [ XmlIgnore ]
        public List < Layer > Slaves
            {
            get { return m_slaves; }
            set { m_slaves = value; }
            }

        [ XmlAttribute ]
        public bool ParentEnabled
            {
            [ return: MarshalAs ( UnmanagedType.U1 ) ]
            get { return m_parentenabled; }
            [ param: MarshalAs ( UnmanagedType.U1 ) ]
            set { m_parentenabled = value; }
            }

        [ XmlAttribute ]
        public bool HideHeader
            {
            [ return: MarshalAs ( UnmanagedType.U1 ) ]
            get { return m_hideheader; }
            [ param: MarshalAs ( UnmanagedType.U1 ) ]
            set { m_hideheader = value; }
            }

        [ XmlIgnore ]
        public string RootDir
            {
            get { return m_rootdir; }
            set { m_rootdir = value; }
            }

        [ XmlIgnore ]
        public string ImageBase
            {
            get { return m_imagebase; }
            set { m_imagebase = value; }
            }

        /// <summary>
        /// One flag per project angle, in the same order as the list passed to ParseAngles; other
        /// groups read a child's entry by angle index, so it must be built before SelectAngle,
        /// Highlight or ReloadProxies run.
        /// </summary>
        [ XmlIgnore ]
        public List < bool > usedangles;

        [ XmlIgnore ]
        public List < Layer > m_slaves;

        [ XmlAttribute ]
        public bool IsStyle
            {
            [ return: MarshalAs ( UnmanagedType.U1 ) ]
            get { return m_isstyle; }
            [ param: MarshalAs ( UnmanagedType.U1 ) ]
            set { m_isstyle = value; }
            }

        /// <summary>
        /// Stores the preview control used for progress ticks and the native device pointer;
        /// ReloadImages and ReloadImagesAngle do nothing while the device is null.
        /// </summary>
        unsafe public void SetPreview ( PreviewControl pc , device* previewdevice )
            {
            m_pc = pc;
            m_previewdevice = previewdevice;
            }

        /// <summary>
        /// Loads images for one angle into this subtree, or, when the group is hidden in that
        /// angle, reports progress for what would have been loaded so the overall count still
        /// finishes.
        /// </summary>
        unsafe public void LoadImages ( string imagebase , string rootdir , string anglename , image_access* p_shared_uv )
            {
            m_p_shared_uv = p_shared_uv;
            // The shared pointer is stored even on these early returns, but root, image base and
            // angle name are only kept once every check passes.
            if ( anglename == string.Empty || rootdir == string.Empty || imagebase == string.Empty )
                {
                GC.KeepAlive ( this );
                return;
                }

            // Needs ParseAngles to have stored the project angle list; a name not in that list
            // ends the call without loading anything.
            int anglelayer = m_projectanglelist.IndexOf ( anglename );
            if ( anglelayer < 0 )
                {
                GC.KeepAlive ( this );
                return;
                }

            // Guards against an angle list that has grown since usedangles was built.
            if ( anglelayer >= usedangles.Count )
                {
                GC.KeepAlive ( this );
                return;
                }

            // A hidden group still walks its children, ticking progress instead of loading.
            bool SkipLoading = false;
            if ( usedangles [ anglelayer ] == false )
                {
                // skip all loading
                SkipLoading = true;
                Debug.Print ( this.DisplayName + " Not shown in " + anglename );
                }

            m_rootdir = rootdir;
            m_imagebase = imagebase;
            m_anglename = anglename;

            for ( int i = 0 ; i < Layers.Count ; i++ )
                {
                // Types are compared exactly, so a subclass of a listed type matches no branch and
                // is ignored; nested LayerGroups always recurse and decide for themselves whether
                // they are shown.
                if ( Layers [ i ].GetType () == typeof( LayerGroup ) )
                    ( ( LayerGroup )Layers [ i ] ).LoadImages ( m_imagebase , m_rootdir , anglename , m_p_shared_uv );
                else
                    if ( Layers [ i ].GetType () == typeof( ImageLayerGroup ) )
                    {
                    // If there is no preview control to report to, the skip is dropped and the
                    // child loads normally.
                    if ( SkipLoading == true && m_pc != null )
                        {
                        int scount = ( ( ImageLayerGroup )Layers [ i ] ).Layers.Count;

                        // One progress tick per sublayer; an ImageLayerGroup with 4 layers gives 4
                        // calls to LoadProgress.
                        for ( int s = scount ; s > 0 ; s-- )
                            m_pc.LoadProgress ();
                        }
                    else
                        ( ( ImageLayerGroup )Layers [ i ] ).LoadImages ( m_imagebase , anglename);
                    }
                else
                    if ( Layers [ i ].GetType () == typeof( MappingLayerGroup ) )
                    {
                    if ( SkipLoading == true && m_pc != null )
                        {
                        int scount = ( ( MappingLayerGroup )Layers [ i ] ).Layers.Count;

                        for ( int s = scount ; s > 0 ; s-- )
                            m_pc.LoadProgress ();
                        }
                    else
                        ( ( MappingLayerGroup )Layers [ i ] ).LoadImages ( m_imagebase , m_rootdir , anglename , m_p_shared_uv );
                    }
                else
                    if ( Layers [ i ].GetType () == typeof( BoxLayer ) )
                    {
                    if ( SkipLoading == true && m_pc != null )
                        {
                        // A BoxLayer always counts as three progress steps when skipped.
                        for ( int s = 0 ; s < 3 ; s++ )
                            m_pc.LoadProgress ();
                        }
                    else
                        ( ( BoxLayer )Layers [ i ] ).LoadImages ( m_imagebase , m_rootdir , anglename , m_p_shared_uv );
                    }
                }

            // Keeps this instance reachable until the method ends, so the finalizer cannot run
            // Dispose(false) while children are still being used.
            GC.KeepAlive ( this );
            }

        /// <summary>
        /// Repeats the last successful load for the stored angle and then reselects it; this works
        /// only after SetPreview gave a device and LoadImages stored a root and angle.
        /// </summary>
        unsafe public void ReloadImages ( )
            {
            if ( m_rootdir != string.Empty && m_anglename != string.Empty && m_previewdevice != null )
                {
                LoadImages ( m_imagebase , m_rootdir , m_anglename , m_p_shared_uv );
                SelectAngle ( m_anglename , m_angle );
                }
            }

        /// <summary>
        /// Mapping groups and boxes reload their proxies at once; a nested LayerGroup recurses only
        /// if its usedangles entry at the current angle index is true.
        /// </summary>
        public void ReloadProxies ()
            {
            bool isshown = true;
            for ( int i = 0 ; i < Layers.Count ; i++ )
                {
                if ( Layers [ i ].GetType () == typeof( MappingLayerGroup ) )
                    ( ( MappingLayerGroup )Layers [ i ] ).ReloadProxy ();
                else
                    if ( Layers [ i ].GetType () == typeof( LayerGroup ) )
                    {
                    if ( ( ( LayerGroup )Layers [ i ] ).usedangles [ m_angle ] == isshown )
                        ( ( LayerGroup )Layers [ i ] ).ReloadProxies ();
                    }
                else
                    if ( Layers [ i ].GetType () == typeof( BoxLayer ) )
                        ( ( BoxLayer )Layers [ i ] ).ReloadProxy ();
                }


            GC.KeepAlive ( this );
            }

        /// <summary>
        /// Records the angle by both name and index; leaf groups and boxes get only the name, while
        /// nested LayerGroups also need the index to look up their own usedangles entry.
        /// </summary>
        unsafe public void SelectAngle ( string anglename , int angle )
            {
            bool isshown = true;

            m_anglename = anglename;
            m_angle = angle;

            for ( int i = 0 ; i < Layers.Count ; i++ )
                {
                if ( Layers [ i ].GetType () == typeof( MappingLayerGroup ) )
                    {
                    ( ( MappingLayerGroup )Layers [ i ] ).SelectAngle ( m_anglename );
                    continue;
                    }
                if ( Layers [ i ].GetType () == typeof( ImageLayerGroup ) )
                    {
                    ( ( ImageLayerGroup )Layers [ i ] ).SelectAngle ( m_anglename );
                    continue;
                    }
                if ( Layers [ i ].GetType () == typeof( LayerGroup ) )
                    {
                    // Throws if the index is past the end of the child's usedangles, so the index
                    // must be a position in the list given to ParseAngles.
                    if ( ( ( LayerGroup )Layers [ i ] ).usedangles [ m_angle ] == isshown )
                        ( ( LayerGroup )Layers [ i ] ).SelectAngle ( m_anglename , m_angle );
                    else
                        Debug.Print ( ( ( LayerGroup )Layers [ i ] ).DisplayName + " Not shown in this angle" );
                    }
                if ( Layers [ i ].GetType () == typeof( BoxLayer ) )
                    {
                    ( ( BoxLayer )Layers [ i ] ).SelectAngle ( m_anglename );
                    continue;
                    }
                }

            GC.KeepAlive ( this );
            }

        /// <summary>
        /// Rebuilds usedangles from the Angles string against the project list; with Angles
        /// "Front,Back" and list [Front, Side, Back] the result is [true, false, true].
        /// </summary>
        public void ParseAngles ( List < string > anglelist )
            {
            string anglename;

            ( m_projectanglelist as IDisposable )?.Dispose ();
            m_projectanglelist = anglelist;

            usedangles = new List < bool > ();

            // Names are split on commas only and compared case-sensitively without trimming, so
            // "Front, Back" would not match an angle called "Back".
            if ( m_anglenames != string.Empty && m_anglenames.ToLower () != "all" )
                {
                char [] csep = { ',' };
                string [] stemp = m_anglenames.Split ( csep );

                int i;

                for ( i = 0 ; i < anglelist.Count ; i++ )
                    {
                    bool found = false;
                    for ( int j = 0 ; j < stemp.Length ; j++ )
                        {
                        anglename = anglelist [ i ];
                        if ( stemp [ j ] == anglename )
                            {
                            found = true;
                            usedangles.Add ( true );   // by default a match is true
                            }
                        }
                    if ( found == false )
                        usedangles.Add ( false );   // mark not found as false
                    }

                }
            else
                {
                // assume all true states
                for ( int i = 0 ; i < anglelist.Count ; i++ )
                    {
                    // No filter given: the group is shown in every angle.
                    usedangles.Add ( true );
                    }
                }

            // Only nested LayerGroups get the list; other child types are not given it here.
            for ( int i = 0 ; i < Layers.Count ; i++ )
                {
                if ( Layers [ i ].GetType () == typeof( LayerGroup ) )
                    ( ( LayerGroup )Layers [ i ] ).ParseAngles ( anglelist );
                }

            GC.KeepAlive ( this );
            }

        /// <summary>
        /// Sets the highlight amount on every leaf child and recurses into nested groups shown in
        /// the current angle; m_angle comes from the last SelectAngle or ReloadImagesAngle.
        /// </summary>
        unsafe public void Highlight ( double amt )
            {
            bool isshown = true;

            for ( int i = 0 ; i < Layers.Count ; i++ )
                {
                if ( Layers [ i ].GetType () == typeof( MappingLayerGroup ) )
                    {
                    ( ( MappingLayerGroup )Layers [ i ] ).Highlight = amt;
                    continue;
                    }

                if ( Layers [ i ].GetType () == typeof( ImageLayerGroup ) )
                    {
                    ( ( ImageLayerGroup )Layers [ i ] ).Highlight = amt;
                    continue;
                    }

                if ( Layers [ i ].GetType () == typeof( BoxLayer ) )
                    {
                    ( ( BoxLayer )Layers [ i ] ).Highlight = amt;
                    continue;
                    }

                if ( Layers [ i ].GetType () == typeof( LayerGroup ) )
                    {
                    if ( ( ( LayerGroup )Layers [ i ] ).usedangles [ m_angle ] == isshown )
                        ( ( LayerGroup )Layers [ i ] ).Highlight ( amt );
                    }
                }

            GC.KeepAlive ( this );
            }

        /// <summary>
        /// Does the same as the ParentEnabled setter, with the flag marshalled as one byte.
        /// </summary>
        unsafe public void SyncParentEnabled ( [ MarshalAs ( UnmanagedType.U1 ) ] bool parentenable )
            {
            m_parentenabled = parentenable;
            }

        /// <summary>
        /// Stores the new angle first, so it is kept even when the guard below stops the reload.
        /// </summary>
        unsafe public void ReloadImagesAngle ( int angle , string name )
            {
            m_anglename = name;
            m_angle = angle;

            if ( m_rootdir != string.Empty && m_anglename != string.Empty && m_previewdevice != null )
                {
                LoadImages ( m_imagebase , m_rootdir , name , m_p_shared_uv );
                SelectAngle ( m_anglename , m_angle );
                }
            }

        /// <summary>
        /// Reselects the stored angle so each child attaches to it again, without loading images.
        /// </summary>
        public void ReattachLayers ()
            {
            SelectAngle ( m_anglename , m_angle );
            }

        unsafe private string m_stylename;
        private string m_rootdir;
        private string m_imagebase;
        private string m_anglename;
        private int m_angle;

        /// <summary>
        /// Set by ParseAngles and searched by LoadImages to turn an angle name into an index.
        /// </summary>
        private List < string > m_projectanglelist;

        private unsafe device* m_previewdevice;
        private unsafe image_access* m_p_shared_uv;
        private PreviewControl m_pc;
        private bool m_parentenabled;
        private string m_anglenames;

        bool m_destructed;
        bool m_hideheader;
        bool m_isstyle;

        /// <summary>
        /// Runs once: m_destructed makes later calls do nothing, so Dispose from code and from the
        /// finalizer can both reach it.
        /// </summary>
        unsafe void EvacuateUnmanagedResources ()
            {
            if ( !m_destructed )
                {
                m_previewdevice = null;

                ( usedangles as IDisposable )?.Dispose ();
                ( m_projectanglelist as IDisposable )?.Dispose ();
                m_pc = null;

                int i;

                for ( i = 0 ; i < m_slaves.Count ; i++ )
                    m_slaves [ i ] = null;
                m_slaves.Clear ();

                if ( Layers != null )
                    {
                    for ( i = 0 ; i < Layers.Count ; i++ )
                        {
                        // Each known child type is disposed by its own class, and then its slot is
                        // cleared before the list itself is emptied.
                        if ( Layers [ i ].GetType () == typeof( ImageLayerGroup ) )
                            ( ( ImageLayerGroup )Layers [ i ] )?.Dispose ();
                        else
                        if ( Layers [ i ].GetType () == typeof( MappingLayerGroup ) )
                            ( ( MappingLayerGroup )Layers [ i ] )?.Dispose ();
                        else
                        if ( Layers [ i ].GetType () == typeof( LayerGroup ) )
                            ( ( LayerGroup )Layers [ i ] )?.Dispose ();
                        else
                        if ( Layers [ i ].GetType () == typeof( BoxLayer ) )
                            ( ( BoxLayer )Layers [ i ] )?.Dispose ();

                        Layers [ i ] = null;
                        }
                    Layers.Clear ();
                    ( Layers as IDisposable )?.Dispose ();
                    }

                m_destructed = true;
                }
            }
        /// <summary>
        /// Both branches release children and native references; the finally blocks make the base
        /// class dispose even if the release throws.
        /// </summary>
        unsafe protected override void Dispose ( [ MarshalAs ( UnmanagedType.U1 ) ] bool disposing )
            {
            if ( disposing )
                {
                try
                    {
                    EvacuateUnmanagedResources ();
                    }
                finally
                    {
                    base.Dispose ( true );
                    }
                }
            else
                {
                try
                    {
                    EvacuateUnmanagedResources ();
                    }
                finally
                    {
                    base.Dispose ( false );
                    }
                }
            }
        }
    }
