/*
 * Describes preview layers as objects whose public properties are read and written as XML
 * attributes. Layer holds the plain layer values: names, master, flags and index. ImageLayerEx and
 * ImageLayer each allocate a native layer block in their constructor. Their colour properties read
 * and write that block directly through Module1 calls, and LoadImages fills their croppedimage
 * objects from file names joined to a root folder. Dispose frees the images first, then the native
 * block, then marks the base as destructed, and repeated calls do no further work. ImageLayerEx
 * always writes its colour values and saves them, while ImageLayer saves none and writes them only
 * when ColorCorrect is true.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using Components.LiveSet.Preview;

#pragma warning disable 0219, 0414, 0162

namespace Components.LiveSet.Preview.CLR
{
    /// <summary>
    /// Base for both image layers; it owns no native memory, so its dispose path only records that
    /// it has run.
    /// </summary>
    [Serializable]
    public class Layer : IDisposable
    {
        /// <summary>
        /// DisplayName and Name are separate texts, each saved as its own XML attribute; neither is
        /// checked against or derived from the other.
        /// </summary>
        private string m_displayname = string.Empty;
        private string m_name = string.Empty;
        private bool m_enabled = true;
        private bool m_optional = false;
        /// <summary>
        /// Saved as the Index attribute and starts at 0 until a caller or the XML sets it.
        /// </summary>
        private Int32 m_layerindex = 0;
        private bool m_uservisible = false;

        /// <summary>
        /// Master starts empty and MasterEnabled true; XmlSerializer sets only the attributes it
        /// finds, so a layer read without them keeps these defaults.
        /// </summary>
        private string m_master = string.Empty;
        private bool m_masterenabled = true;
        /// <summary>
        /// Set by either _dtor or _dtor2, so a second Dispose finds it already true and does
        /// nothing more.
        /// </summary>
        private bool m_basedestructed = false;
        /// <summary>
        /// Starts at -1. PsdIndex is marked XmlIgnore, so it is neither saved nor read back, and a
        /// layer loaded from XML keeps -1 until code sets it.
        /// </summary>
        private Int32 m_psd_index = -1;

        //
        // Properties
        //
        [XmlAttribute]
        public string DisplayName
        {
            get
            {
                return this.m_displayname;
            }
            set
            {
                this.m_displayname = value;
            }
        }
        [XmlAttribute]
        public string Name
        {
            get
            {
                return this.m_name;
            }
            set
            {
                this.m_name = value;
            }
        }

        [XmlAttribute]
        public string Master
        {
            get
            {
                return this.m_master;
            }
            set
            {
                this.m_master = value;
            }
        }

        [XmlAttribute]
        public Boolean Enabled
        {
            get
            {
                return this.m_enabled;
            }
            set
            {
                this.m_enabled = value;
            }
        }

        [XmlAttribute]
        public Boolean MasterEnabled
        {
            get
            {
                return this.m_masterenabled;
            }
            set
            {
                this.m_masterenabled = value;
            }
        }

        [XmlAttribute]
        public Boolean Optional
        {
            get
            {
                return this.m_optional;
            }
            set
            {
                this.m_optional = value;
            }
        }


        [XmlAttribute]
        public Boolean UserVisible
        {
            get
            {
                return this.m_uservisible;
            }
            set
            {
                this.m_uservisible = value;
            }
        }

        [XmlAttribute]
        public Int32 Index
        {
            get
            {
                return this.m_layerindex;
            }
            set
            {
                this.m_layerindex = value;
            }
        }

        [XmlIgnore()]
        public Int32 PsdIndex
        {
            get
            {
                return this.m_psd_index;
            }
            set
            {
                this.m_psd_index = value;
            }
        }

        public Layer()
        {
            return;
        }

        /// <summary>
        /// Runs the disposing path, which in the image layers frees images and native memory, then
        /// asks the GC to skip finalization of this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The image layers override this and call back here from a finally block; both branches
        /// only set m_basedestructed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                this._dtor();
            }
            else
            {
                this._dtor2();
            }
        }

        private void _dtor()
        {
            if (this.m_basedestructed == false)
            {
                this.m_basedestructed = true;
            }

            return;
        }

        private void _dtor2()
        {
            if (this.m_basedestructed == false)
            {
                this.m_basedestructed = true;
            }
            return;
        }
    }

    [Serializable]
    public unsafe class ImageLayerEx : Layer
    {
        /// <summary>
        /// Native block of 336 bytes from Module1.@new; _dtor must pass the same size to
        /// Module1.delete.
        /// </summary>
        private Components.LiveSet.Preview.layer.image_ex* m_imagelayer = null;
        /// <summary>
        /// Each image slot is filled by LoadImages once its name is set and a root folder is given;
        /// otherwise it stays null, and _dtor disposes whatever it holds.
        /// </summary>
        private croppedimage m_imagefile = null;
        private croppedimage m_specfile = null;
        private croppedimage m_difffile = null;
        private string m_imagename = String.Empty;
        private string m_specularname = String.Empty;
        private string m_diffusename = String.Empty;
        /// <summary>
        /// Fade and Alpha start at 1.0; Fade is marked XmlIgnore and is not saved, and Alpha has
        /// only a getter.
        /// </summary>
        private double m_fade = 1.0;
        private double m_alpha = 1.0;
        private bool m_destructed = false;

        /// <summary>
        /// Makes the native layer that holds the colour values, so they can be set and read (and
        /// loaded from XML) before any image is loaded. _dtor frees it.
        /// </summary>
        public ImageLayerEx()
        {
            m_imagelayer = (Components.LiveSet.Preview.layer.image_ex*)Module1.@new(336UL);
        }

        //
        // Properties
        //

        [XmlAttribute]
        public string FileName
        {
            get
            {
                return this.m_imagename;
            }
            set
            {
                this.m_imagename = value;
            }
        }

        [XmlAttribute]
        public string SpecularImage
        {
            get
            {
                return this.m_specularname;
            }
            set
            {
                this.m_specularname = value;
            }
        }

        [XmlAttribute]
        public string DiffuseImage
        {
            get
            {
                return this.m_diffusename;
            }
            set
            {
                this.m_diffusename = value;
            }
        }

        [XmlIgnore()]
        public double Fade
        {
            get
            {
                return this.m_fade;
            }
            set
            {
                this.m_fade = value;
            }
        }

        [XmlAttribute]
        public double Alpha
        {
            get
            {
                return this.m_alpha;
            }
        }


        /// <summary>
        /// Reads and writes the contrast stored in the native layer, viewed through the procamp
        /// type pointer. The setter narrows to Single, so 0.1 reads back as about 0.10000000149.
        /// GC.KeepAlive keeps this object reachable until the native call has returned.
        /// </summary>
        [XmlAttribute()]
        public double Contrast
        {
            get
            {
                double val = Module1.bsw((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.bsx((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Follows the same pattern as Contrast with the bsy and bsz pair; each colour property
        /// below uses its own getter and setter pair on the same pointer, with the same narrowing
        /// to Single.
        /// </summary>
        [XmlAttribute()]
        public double ContrastMid
        {
            get
            {
                double val = Module1.bsy((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.bsz((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlAttribute()]
        public double Brightness
        {
            get
            {
                double val = Module1.bta((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.btb((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlAttribute()]
        public double Saturation
        {
            get
            {
                double val = Module1.btc((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.btd((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlAttribute()]
        public double Hue
        {
            get
            {
                double val = Module1.bte((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.btf((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlAttribute()]
        public double UOffset
        {
            get
            {
                double val = Module1.btg((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.bth((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }

        [XmlAttribute()]
        public double VOffset
        {
            get
            {
                double val = Module1.bti((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.btj((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlAttribute()]
        public double UGain
        {
            get
            {
                double val = Module1.btk((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.btl((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlAttribute()]
        public double VGain
        {
            get
            {
                double val = Module1.btm((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                Module1.btn((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }

        //
        // methods
        //

        public void LoadImages(string RootDir)
        {
            // Builds each path as RootDir, a backslash and the stored name; for example, root
            // "D:\\set" and FileName "layer 3 sky.png" give "D:\\set\\layer 3 sky.png". An empty
            // RootDir loads nothing.
            if (RootDir != String.Empty)
            {
                if (m_imagename != String.Empty)
                {
                    // The old image is disposed before its replacement is made, so reloading frees
                    // its native file. A file that fails to load still takes the slot, with
                    // isvalid false.
                    m_imagefile?.Dispose();
                    m_imagefile = null;

                    m_imagefile = new croppedimage();
                    String imagefile = RootDir + "\\" + m_imagename;
                    m_imagefile.load(imagefile);
                }

                // An empty name leaves its slot as it was, so an image loaded by an earlier call
                // stays in place.
                if (m_diffusename != String.Empty)
                {
                    m_difffile?.Dispose();
                    m_difffile = null;

                    m_difffile = new croppedimage();
                    String difffile = RootDir + "\\" + m_diffusename;
                    m_difffile.load(difffile);
                }

                if (m_specularname != String.Empty)
                {
                    m_specfile?.Dispose();
                    m_specfile = null;

                    m_specfile = new croppedimage();
                    String specfile = RootDir + "\\" + m_specularname;
                    m_specfile.load(specfile);
                }
            }

            GC.KeepAlive(this);
            return;
        }


        /// <summary>
        /// _dtor runs inside try, so the base is marked destructed even if releasing native memory
        /// throws. Both branches run the same _dtor and differ only in the flag passed to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                try
                {
                    this._dtor();
                }
                finally { base.Dispose(true); }
            }
            else
            {
                try
                {
                    this._dtor();
                }
                finally { base.Dispose(false); }
            }

            return;
        }

        /// <summary>
        /// Disposes the three images first, then releases the native layer through bvw and deletes
        /// its 336 bytes. m_destructed makes any later call do nothing.
        /// </summary>
        private void _dtor()
        {
            if (this.m_destructed == false)
            {
                m_imagefile?.Dispose();
                m_imagefile = null;
                m_specfile?.Dispose();
                m_specfile = null;
                m_difffile?.Dispose();
                m_difffile = null;

                Components.LiveSet.Preview.layer.image_ex* l_imagelayer = m_imagelayer;
                if (l_imagelayer != null)
                {
                    Module1.bvw(l_imagelayer);
                    Module1.delete(l_imagelayer, 336UL);
                    m_imagelayer = null;
                }

                m_destructed = true;
            }
            return;
        }
    }

    /// <summary>
    /// Single-image layer whose colour values live in a 264-byte native block. Those values are not
    /// saved to XML and change only while ColorCorrect is true.
    /// </summary>
    [Serializable]
    public unsafe class ImageLayer : Layer
    {
        private Components.LiveSet.Preview.layer.image* m_imagelayer = null;
        private croppedimage m_imagefile = null;
        private string m_imagename = String.Empty;
        private double m_fade = 1.0;
        private double m_alpha = 1.0;
        /// <summary>
        /// Gates every colour setter below; it is saved as the ColorCorrect attribute.
        /// </summary>
        private bool m_colorcorrect = false;
        private bool m_destructed = false;

        /// <summary>
        /// Makes the native layer that holds the colour values; _dtor frees it.
        /// </summary>
        public ImageLayer()
        {
            // The 264 bytes here must match the size passed to delete in _dtor; ImageLayerEx uses
            // 336 for its own block.
            m_imagelayer = (Components.LiveSet.Preview.layer.image*)Module1.@new(264UL);
        }

        //
        // Properties
        //

        [XmlAttribute]
        public string FileName
        {
            get
            {
                return this.m_imagename;
            }
            set
            {
                this.m_imagename = value;
            }
        }

        [XmlAttribute]
        public Boolean ColorCorrect
        {
            get
            {
                return this.m_colorcorrect;
            }
            set
            {
                this.m_colorcorrect = value;
            }
        }

        [XmlIgnore()]
        public double Fade
        {
            get
            {
                return this.m_fade;
            }
            set
            {
                this.m_fade = value;
            }
        }

        [XmlAttribute]
        public double Alpha
        {
            get
            {
                return this.m_alpha;
            }
        }


        /// <summary>
        /// Marked XmlIgnore, so it is not saved. The getter always reads the native value, but the
        /// setter drops the value while ColorCorrect is false; setting Contrast before ColorCorrect
        /// is switched on leaves the old native value in place.
        /// </summary>
        [XmlIgnore()]
        public double Contrast
        {
            get
            {
                double val = Module1.bsw((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.bsx((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Uses the same ColorCorrect gate as Contrast, and each colour setter below checks it
        /// before writing.
        /// </summary>
        [XmlIgnore()]
        public double ContrastMid
        {
            get
            {
                double val = Module1.bsy((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.bsz((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double Brightness
        {
            get
            {
                double val = Module1.bta((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.btb((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double Saturation
        {
            get
            {
                double val = Module1.btc((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.btd((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double Hue
        {
            get
            {
                double val = Module1.bte((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.btf((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double UOffset
        {
            get
            {
                double val = Module1.btg((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.bth((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double VOffset
        {
            get
            {
                double val = Module1.bti((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.btj((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double UGain
        {
            get
            {
                double val = Module1.btk((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.btl((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }


        [XmlIgnore()]
        public double VGain
        {
            get
            {
                double val = Module1.btm((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                if (m_colorcorrect == true)
                    Module1.btn((FrameWork.Data.Switcher.input_settings_procamp_type*)m_imagelayer, (Single)value);
                GC.KeepAlive(this);
            }
        }

        //
        // methods
        //
        public void LoadImages(string RootDir)
        {
            // Loads only the main image; an empty RootDir or FileName leaves m_imagefile as it
            // was.
            if (RootDir != String.Empty)
            {
                if (m_imagename != String.Empty)
                {
                    // Disposes the old image first, so its native file is freed before the slot is
                    // reused.
                    m_imagefile?.Dispose();
                    m_imagefile = null;

                    String imagefile = RootDir + "\\" + m_imagename;
                    m_imagefile = new croppedimage();
                    m_imagefile.load(imagefile);
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Uses the same try and finally order as ImageLayerEx, so the base flag is set even if
        /// _dtor throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                try
                {
                    this._dtor();
                }
                finally { base.Dispose(true); }
            }
            else
            {
                try
                {
                    this._dtor();
                }
                finally { base.Dispose(false); }
            }

            return;
        }

        /// <summary>
        /// Disposes the image, then releases the native layer through bvq and deletes it with the
        /// 264-byte size it was allocated with. m_destructed stops any repeat.
        /// </summary>
        private void _dtor()
        {
            if (this.m_destructed == false)
            {
                m_imagefile?.Dispose();
                m_imagefile = null;

                Components.LiveSet.Preview.layer.image* l_imagelayer = m_imagelayer;
                if( l_imagelayer != null )
                {
                    Module1.bvq(l_imagelayer);
                    Module1.delete(l_imagelayer, 264UL);
                    m_imagelayer = null;
                }

                m_destructed = true;
            }
            return;
        }
    }

}
