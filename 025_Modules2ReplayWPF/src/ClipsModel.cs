/*
 * A named, numbered list of Clip objects that is stored as XML through a Config2.Show under a
 * serialize id. Inserting or replacing a clip sets its ParentID and raises ClipslistUpdated.
 * Adding or releasing a clip hooks or unhooks its Aliases, so alias edits set Modified.
 * LoadFromDisk binds the show only once and rebuilds the list from the stored clip elements. The
 * save methods write a clip_list element, and can also pass it to a media publisher or rebuild
 * WebpageXML. Imports go to a lazily created ImportController.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Components.UI.Config;

using Components.UI.FileBrowsers;
using Config2 = Components.UI.Config.Config2;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;

namespace Modules2.Replay.WPF
{
	[Serializable]
	public class ClipsModel : PlayableCollection<Clip>
	{
		public ClipsModel()
		{
			m_name = "Default Clips List";
			InitPlayStateIndicators();
		}

		public ClipsModel(string name)
		{
			m_name = name;
			InitPlayStateIndicators();
		}

		public ClipsModel(string name, int id)
		{
			m_name = name;
			m_id = id;
			InitPlayStateIndicators();
		}

		/// <summary>
		/// This is the only constructor that sets the show, so LoadFromDisk on such an instance
		/// returns false at once.
		/// </summary>
		public ClipsModel(string name, int id, Config2.Show show, string serialize_id)
		{
			m_name = name;
			m_id = id;
			m_show = show;
			m_serialize_id = serialize_id;
			InitPlayStateIndicators();
		}

		~ClipsModel()
		{
			m_controller = null;
		}

		public string Name
		{
			get { return m_name; }
			set { if (m_name != value) { m_name = value; OnPropertyChanged("Name"); } }
		}

		public int ID
		{
			get { return m_id; }
		}

		/// <summary>
		/// Both overloads share one ImportController for each list, created on first use.
		/// </summary>
		public void import_clips(ArrayList paths, bool boostAudioLevel)
		{
			if (m_controller == null)
			{
				m_controller = new ImportController(this);
			}
			m_controller.import_clips(paths, boostAudioLevel);
		}

		public void import_clips(List<FileBrowserHelper.Asset> assets, bool boostAudioLevel)
		{
			if (m_controller == null)
			{
				m_controller = new ImportController(this);
			}
			m_controller.import_clips(assets, boostAudioLevel);
		}

		public event EventHandler ClipslistUpdated
		{
			// A handler that is already subscribed is not added again, so it is called once per
			// update; remove is unconditional.
			add { if (m_updateEvent == null || !m_updateEvent.GetInvocationList().Contains(value)) m_updateEvent += value; }
			remove { m_updateEvent -= value; }
		}

        protected override void InsertItem(int index, Clip item)
		{
			base.InsertItem(index, item);
			item.ParentID = m_id;
			if (m_updateEvent != null) m_updateEvent(this, null);
		}
		
        protected override void SetItem(int index, Clip item)
		{
			base.SetItem(index, item);
			item.ParentID = m_id;
			if (m_updateEvent != null) m_updateEvent(this, null);
		}

		/// <summary>
		/// An alias change only sets Modified; it does not raise ClipslistUpdated.
		/// </summary>
		protected override void AddRef(Clip item)
		{
			base.AddRef(item);
            item.Aliases.CollectionChanged += OnAliasesCollectionChanged;
			if (m_updateEvent != null) m_updateEvent(this, null);
		}

		protected override void ReleaseRef(Clip item)
		{
			base.ReleaseRef(item);
			item.Aliases.CollectionChanged -= OnAliasesCollectionChanged;
			if (m_updateEvent != null) m_updateEvent(this, null);
		}

		private void OnAliasesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.Modified = true;
		}

		/// <summary>
		/// Renumbers numClips clips starting at syncPos, following on from the previous clip's ID,
		/// then bumps later IDs so they stay strictly increasing. For example, IDs [4,7,2,9] with
		/// syncPos 1 and numClips 2 give next 5, then [4,5,6,9]. Steps past Count are skipped.
		/// </summary>
		public void ReSyncID(int syncPos, int numClips)
		{
			int nextIndex;
			if(syncPos == 0)
			{
				nextIndex = 0;
			}
			else
			{
				nextIndex = this[syncPos - 1].ID + 1;
			}

			for(int i=0; i<numClips; i++)
			{
				if(syncPos < this.Count)
				{
					this[syncPos].ID = nextIndex;
					syncPos++;
					nextIndex++;
				}
			}

			// For example, [5,6,6,3] with the loop starting at index 2 becomes [5,6,7,8].
			for(int i=syncPos; i<this.Count; i++)
			{
				if(this[i].ID <= this[i-1].ID)
				{
					this[i].ID = this[i-1].ID + 1;
				}
			}
		}

		/// <summary>
		/// Adds two false entries to IsOnOutput.
		/// </summary>
		private void InitPlayStateIndicators()
		{
			for (int i=0; i<2; i++)
			{
				IsOnOutput.Add(false);
			}
		}

		/// <summary>
		/// The show and serialize id are kept even when LoadState returns null, so a later save
		/// writes under that id. A stored name equal to the default is not applied. Each Add goes
		/// through InsertItem, so every loaded clip gets its ParentID and raises ClipslistUpdated.
		/// </summary>
		public bool LoadFromDisk(Config2.Show show, string serialize_id)
		{
			// Don't allow any overrides to existing m_show
			if (m_show != null)
			{
                return false;
			}

            Clip.GetCamerasMissingMask(show);
			m_show = show;

			m_serialize_id = serialize_id;
			XElement xml = show.LoadState(serialize_id);
			if (xml == null)
			{
				
				return false;
			}

			string name = (string)xml.Attribute("name");
			if (name != "Default Clips List")
			{
				m_name = name;
			}

			Clear();
			foreach (XElement x in xml.Elements("clip"))
			{
				Add(Clip.Load(show, x));
			}
            
			return true;
		}

		/// <summary>
		/// Modified is cleared even when there is no show and false is returned. The publisher
		/// receives the same element that SaveState gets.
		/// </summary>
		public bool SaveToDisk(ListMediaController mediaPublisher)
		{
			Modified = false;
			if (m_show == null)
			{
				return false;
			}
			XElement xml = new XElement("clip_list");
			xml.SetAttributeValue("name", m_name);
			for (int i = 0; i < Count; i++)
			{
				XElement x_clip = new XElement("clip");
				this[i].Save(m_show, x_clip);
				xml.Add(x_clip);
			}
			if(mediaPublisher != null)
			{
				mediaPublisher.ClipListChanged(m_serialize_id, xml);
			}
			return m_show.SaveState(m_serialize_id, xml);
		}

		public void RemoveFromDisk()
		{
			if (m_show == null)
			{
				return;
			}
			m_show.RemoveState(m_serialize_id);
		}

		/// <summary>
		/// Every clip is saved, but clips with ID -1 are left out of the webpage XML. m_webpage_xml
		/// is emptied and refilled in place, so WebpageXML keeps returning the same object.
		/// </summary>
		public bool SaveToDiskAndWebpage()
		{
			Modified = false;
			if (m_show == null)
			{
				return false;
			}
			XElement xml = new XElement("clip_list");
			xml.SetAttributeValue("name", m_name);
			m_webpage_xml.RemoveAll();
			m_webpage_xml.SetAttributeValue("name", m_name);

			for (int i = 0; i < Count; i++)
			{
                XElement x_clip = new XElement("clip");
				this[i].Save(m_show, x_clip);
				xml.Add(x_clip);
				if (this[i].ID != -1)
				{
					this[i].Publish(m_show, m_webpage_xml);
				}
			}
			return m_show.SaveState(m_serialize_id, xml);
		}

		public XElement WebpageXML { get { return m_webpage_xml; } }

		string m_name;
		int m_id;
		[NonSerialized]
        private XElement m_webpage_xml = new XElement("clips");

        [NonSerialized]
        private ImportController m_controller;

		[NonSerialized]
		EventHandler m_updateEvent;

		// Serialization members
		[NonSerialized]
		Config2.Show m_show;
		/// <summary>
		/// Without a show, SaveToDisk and SaveToDiskAndWebpage return false and RemoveFromDisk does
		/// nothing.
		/// </summary>
		[NonSerialized]
		string m_serialize_id;
	}
}
