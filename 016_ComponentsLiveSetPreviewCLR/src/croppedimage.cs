/*
 * Holds one image file read through the engine into a 40-byte native file record. Its format,
 * resolution, size, offset and crop flag are copied into managed fields, which the accessor
 * methods return. load must run first; before it, format reads -1 and the other values read 0.
 * findcolorxml uses the loaded file name to look for a colour XML file in the same folder. Dispose
 * releases the native record and frees it, and the pointer returned by image() stays owned by this
 * object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Components.LiveSet.Preview;


#pragma warning disable 0219, 0414, 0162

namespace Components.LiveSet.Preview.CLR
{
    public unsafe class croppedimage : IDisposable
    {
        /// <summary>
        /// Public field set only by load; it stays false until load succeeds.
        /// </summary>
        public bool isvalid = false;
        private string m_filename = string.Empty;
        private Int32 m_format = -1;
        private Int32 m_resX;
        private Int32 m_resY;
        private Int32 m_sizeX;
        private Int32 m_sizeY;
        private Int32 m_offsetX;
        private Int32 m_offsetY;
        private Boolean m_iscropped = false;
        private FrameWork.OpenGL.resource.@file* m_file = null;
        private FrameWork.OpenGL.resource.resource* m_resource = null;
        private bool m_destructed = false;

        public croppedimage()
        {
            return;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Both branches run the same _dtor, so disposing and finalizing release the native record
        /// in the same way.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing == true)
            {
                this._dtor();
            }
            else
            {
                this._dtor();
            }
        }

        /// <summary>
        /// Calls bvh on the record before freeing its 40 bytes, the size load allocated;
        /// m_destructed stops a second free when Dispose is called again.
        /// </summary>
        private void _dtor()
        {
            if (m_destructed == false)
            {
                FrameWork.OpenGL.resource.@file* l_file = m_file;
                if (l_file != null)
                {
                    Module1.bvh(l_file);
                    Module1.delete(l_file, 40UL);
                }

                m_destructed = true;
            }
            return;
        }

        /// <summary>
        /// Opens the image file through the engine and keeps its name for findcolorxml. isvalid
        /// tells whether the engine could read it; when it could not, format stays -1 and the
        /// sizes and offsets stay 0. The native file is kept either way, and _dtor frees it.
        /// </summary>
        public void load(String filename)
        {
            m_filename = filename;
            m_file = (FrameWork.OpenGL.resource.@file*)Module1.@new(40UL);
            isvalid = Module1.ReadImageFile(m_file, filename);
            if (isvalid)
            {
                m_format = m_file->format;
                m_resX = m_file->resolution_x;
                m_resY = m_file->resolution_y;
                m_sizeX = m_file->size_x;
                m_sizeY = m_file->size_y;
                m_offsetX = m_file->offset_x;
                m_offsetY = m_file->offset_y;
                m_iscropped = m_file->cropped;
            }
            GC.KeepAlive(this);
        }

        public Boolean iscropped()
        {
            return m_iscropped;
        }

        public Int32 format()
        {
            return m_format;
        }

        public Int32 resolutionX()
        {
            return m_resX;
        }

        public Int32 resolutionY()
        {
            return m_resY;
        }

        public Int32 offsetX()
        {
            return m_offsetX;
        }

        public Int32 offsetY()
        {
            return m_offsetY;
        }

        public Int32 sizeX()
        {
            return m_sizeX;
        }

        public Int32 sizeY()
        {
            return m_sizeY;
        }

        /// <summary>
        /// Splits the file name, without folder or extension, on spaces. It must start with "layer"
        /// in any case, followed by a whole number, or an empty text is returned; only a missing
        /// "layer" word shows a message. The words from the third up to the next-to-last go into
        /// every candidate name, and the last word is dropped.
        /// </summary>
        public String findcolorxml()
        {
            String color_fn;
            String color_fn1, color_fn2, color_un1, color_un2, fn, dir, a2file;
            Int32 layernum, layeradd;
            String[] farr;

            String a1file = System.IO.Path.GetFileNameWithoutExtension(m_filename);

            dir = System.IO.Path.GetDirectoryName(m_filename) + '\\';
            farr = a1file.Split(' ');

            // A name containing "(col)]" only raises a warning; the search still goes on.
            if (a1file.ToLower().Contains("(col)]"))
                System.Windows.MessageBox.Show("This layer is incorrectly named. Remove (col)");

            if (farr[0].ToLower() != "layer")
            {
                System.Windows.MessageBox.Show("This layer is incorrectly named.  Doesn't start with layer.");
                GC.KeepAlive(this);
                return "";
            }

            layernum = -1;
            if (!Int32.TryParse(farr[1], out layernum))
            {
                GC.KeepAlive(this);
                return "";
            }

            // A name containing "diffuse" adds 10 to the number, and one containing "specular"
            // adds 20. The offset is used only by color_un1 and color_fn, and "diffuse" wins when
            // both appear.
            layeradd = 0;
            if (a1file.ToLower().Contains("diffuse"))
            {
                layeradd = 10;
            }
            else if( a1file.ToLower().Contains("specular") )
            {
                layeradd = 20;
            }

            a2file = " ";
            // Trace for the name "layer 3 sky x": farr is "layer", "3", "sky", "x". The loop adds
            // only "sky", and the number pads to 0003, which gives dir + "layer 0003 sky color,
            // diffuse].xml". color_fn2 uses 0013 instead.
            color_fn1 = dir + "layer " + String.Format("{0:0000}", layernum) + a2file;
            for (int ii = 2; ii < farr.Length - 1; ii++)
                color_fn1 += farr[ii] + " ";
            color_fn1 += "color, diffuse].xml";


            a2file = " ";
            color_fn2 = dir + "layer " + String.Format("{0:0000}", layernum + 10) + a2file;
            for (int ii = 2; ii < farr.Length - 1; ii++)
                color_fn2 += farr[ii] + " ";
            color_fn2 += "color, diffuse].xml";


            a2file = " ";
            color_un1 = dir + "layer " + String.Format("{0:0000}", layeradd + layernum) + a2file;
            for (int ii = 2; ii < farr.Length - 1; ii++)
                color_un1 += farr[ii] + " ";
            color_un1 += "color, fp].xml";


            a2file = " ";
            color_un2 = dir + "layer " + String.Format("{0:0000}", layernum) + a2file;
            for (int ii = 2; ii < farr.Length - 1; ii++)
                color_un2 += farr[ii] + " ";
            color_un2 += "color, fp].xml";


            a2file = " ";
            color_fn = dir + "layer " + String.Format("{0:0000}", layeradd + layernum) + a2file;
            for (int ii = 2; ii < farr.Length - 1; ii++)
                color_fn += farr[ii] + " ";
            color_fn += "color].xml";


            a2file = " ";
            fn = dir + "layer " + String.Format("{0:0000}", layernum) + a2file;
            for (int ii = 2; ii < farr.Length - 1; ii++)
                fn += farr[ii] + " ";
            fn += "color].xml";


            String final;
            final = "";
            // The candidates are tried in this order, and the first file that exists is returned;
            // if none exists, the result is an empty text.
            if (File.Exists(color_fn1))
                final = color_fn1;
            else if (File.Exists(color_fn2))
                final = color_fn2;
            else if (File.Exists(color_un1))
                final = color_un1;
            else if (File.Exists(color_un2))
                final = color_un2;
            else if (File.Exists(color_fn))
                final = color_fn;
            else if (File.Exists(fn))
                final = fn;

            GC.KeepAlive(this);
            return final;
        }


        /// <summary>
        /// The record stays owned by this object and is freed by Dispose, so callers must not keep
        /// the pointer past that.
        /// </summary>
        public FrameWork.OpenGL.resource.@file* image()
        {
            return m_file;
        }
    }

}
