/*
 * Wraps native lens flare objects. FlareRender owns a renderer built from a flare file and keeps a
 * hand-counted number of users. FlareLayer owns a 32 byte flare description whose placement fields
 * its properties read and write directly. A layer takes a renderer through SetFlareRender, which
 * moves its reference from the old renderer to the new one, and drops it again in
 * ReleaseResources. The count never frees anything by itself; the renderer is freed only by
 * dump_resources_now.
 */
using System;
using System.Runtime.InteropServices;
using Components.LiveSet.Preview;
using Components.LiveSet.Preview.layer;
using FrameWork.Bitmaps;
using FrameWork.OpenGL.resource;
using System.Xml.Serialization;

namespace Components.LiveSet.Preview.CLR
{
    [Serializable()]
    public class FlareRender : IDisposable
    {
		unsafe private lens_flare_render* m_p_flarerender;

		/// <summary>
		/// Changed only by add_ref and remove_ref, which FlareLayer calls; nothing here checks it
		/// for zero.
		/// </summary>
		private Int32 m_ref_count;
		private bool m_destructed;


        public FlareRender()
        {
        }

        /// <summary>
        /// Loads the flare description file into a native renderer; error() tells whether that
        /// worked.
        /// </summary>
        unsafe public FlareRender(string filename)
        {
            m_p_flarerender = Module1.CreateFlareRender(filename);
        }

        ~FlareRender()
        {
            ReleaseUnmanaged();
        }

        void ReleaseManaged()
        {


        }

        void ReleaseUnmanaged()
		{

		}


		/// <summary>
		/// Reports true when there is no renderer, as after the parameterless constructor or
		/// dump_resources_now; otherwise it returns what btz gives for the renderer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public bool error()
		{
			bool result = false;
			lens_flare_render* flareRender = m_p_flarerender;
			if (flareRender != null)
			{
				result = Module1.btz(flareRender);
			}
			else
			{
				result = true;
			}
			GC.KeepAlive(this);
			return result;
		}
		public Int32 ref_count()
		{
			return (m_ref_count);
		}
		public void add_ref()
		{
			m_ref_count++;
		}
		public void remove_ref()
		{
			m_ref_count--;
		}
		/// <summary>
		/// Frees the renderer with bvn and an 88 byte delete whatever the reference count is, then
		/// nulls the pointer. After that, a second call finds null, GetUnmanagedPointer returns
		/// null and error() reports true.
		/// </summary>
		unsafe public void dump_resources_now()
		{
			lens_flare_render* flareRender = m_p_flarerender;
			if (flareRender != null)
			{
				Module1.bvn(flareRender);
                Module1.delete((void*)flareRender, 88);
            }
			m_p_flarerender = null;
		}


		/// <summary>
		/// The pointer stays owned by this object and is invalid after dump_resources_now.
		/// </summary>
		unsafe public lens_flare_render* GetUnmanagedPointer()
		{
			return (m_p_flarerender);
		}


		/// <summary>
		///     Performs application-defined tasks associated with
		///     freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManaged();
			}
			else
			{
				ReleaseUnmanaged();
			}
		}

		/// <summary>
		/// Suppressing finalization keeps ~FlareRender from running after an explicit dispose.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    [Serializable()]
    public class FlareLayer : Layer
    {
		unsafe private lens_flare_desc* m_p_flarelayer;

		private string m_filename;

		private FlareRender m_p_flare_render;

		private bool m_destructed;

        /// <summary>
        /// Makes the native flare description that holds the flare's placement; ReleaseResources
        /// frees it. A new flare sits at 0,0 at full size, opacity and offscreen fade, masked by
        /// the video, as the host's flare panel resets it.
        /// </summary>
        unsafe public FlareLayer()
        {
            m_p_flare_render = null;
            // The description is 32 bytes of native memory; the properties below read and write it
            // directly.
            m_p_flarelayer = (lens_flare_desc*)Module1.@new(32);
            m_p_flarelayer->scale = 1.0f;
            m_p_flarelayer->transparency = 1.0f;
            m_p_flarelayer->fade_offscreen = 1.0f;
            m_p_flarelayer->masked = true;
        }

        /// <summary>
        /// Every property dereferences the description, so they are valid only until
        /// ReleaseResources nulls it.
        /// </summary>
        [XmlAttribute]
        unsafe public float PositionX
        {
            get { return m_p_flarelayer->position_x; }
            set { m_p_flarelayer->position_x = value; }
        }

        [XmlAttribute]
        unsafe public float PositionY
        {
            get { return m_p_flarelayer->position_y; }
            set { m_p_flarelayer->position_y = value; }
        }

        [XmlAttribute]
        unsafe public float Scale
        {
            get { return m_p_flarelayer->scale; }
            set { m_p_flarelayer->scale = value; }
        }

        [XmlAttribute]
        unsafe public float Transparency
        {
            get { return m_p_flarelayer->transparency; }
            set { m_p_flarelayer->transparency = value; }
        }

        [XmlAttribute]
        unsafe public float FadeOffscreen
        {
            get { return m_p_flarelayer->fade_offscreen; }
            set { m_p_flarelayer->fade_offscreen = value; }
        }

        [XmlAttribute]
        unsafe public bool Masked
        {
            get { return m_p_flarelayer->masked; }
            set { m_p_flarelayer->masked = value; }
        }

        void Destroy()
        {
            ReleaseResources();
        }

        /// <summary>
        /// Drops this layer's reference on the renderer without freeing it, then frees the
        /// description. m_destructed stops a second run.
        /// </summary>
        unsafe void ReleaseResources()
		{
			if (!m_destructed)
			{
				FlareRender flareRender = m_p_flare_render;
				if (flareRender != null)
				{
					flareRender.remove_ref();
				}
				m_p_flare_render = null;
                Module1.delete((void*)m_p_flarelayer, 32);
                m_p_flarelayer = null;
				m_destructed = true;
			}
		}


		[XmlAttribute]
		public string Filename
		{
            get
            {
                return (m_filename);
            }

			set
			{
				m_filename = (string)value;
			}
		}

		/// <summary>
		/// Releases the old reference before taking the new one. Giving the same renderer again
		/// leaves its count unchanged (for example 1 to 0 and back to 1), and passing null just
		/// drops the reference.
		/// </summary>
		public void SetFlareRender(FlareRender fr)
		{
			FlareRender flareRender = default(FlareRender);
			flareRender = m_p_flare_render;
			if (flareRender != null)
			{
				flareRender.remove_ref();
			}
			m_p_flare_render = fr;
			flareRender = m_p_flare_render;
			if (flareRender != null)
			{
				flareRender.add_ref();
			}
			GC.KeepAlive(this);
		}

		public void SelectAngle()
		{

		}

		/// <summary>
		/// An explicit dispose reaches ReleaseResources through Destroy, while finalization calls
		/// it directly. Either way, the base class is disposed in finally.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
			else
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
    }

}
