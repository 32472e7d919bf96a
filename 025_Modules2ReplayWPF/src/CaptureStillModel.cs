/*
 * Holds the settings for still grabs: the auto-incrementing .jpg file name and path, the count of
 * captured stills, and the deinterlace, session and social-media flags. These are persisted as XML
 * attributes through Store and Restore. The file name and folder come from the session handler,
 * directory properties and switcher properties, which may not be ready at construction. The model
 * therefore records which sources are ready, subscribes to the events of the others, and applies
 * the file settings once all three have reported.
 */
using Components.UI.Config;
using Framework.UI;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Config2 = Components.UI.Config.Config2;

namespace Modules2.Replay.WPF
{
	public class CaptureStillModel : ObservableObject
	{
		/// <summary>
		/// Supplies the base name, the full path and the number increment; the constructor
		/// configures it not to fill gaps in the sequence.
		/// </summary>
		private AutoIncrementFilename m_FileInfo = new AutoIncrementFilename();

		private int   m_NumStillsCaptured;
		private bool  m_Deinterlace = true;
		private bool  m_AddToSession = true;
		private bool  m_AddToSocialMedia;

		private MainModel m_MainModel;

		private bool m_FileSettingsInitialized;
		private bool m_SessionHandlerInitialized;
		private bool m_DirectorySettingsInitialized;
		private bool m_SwitcherPropertiesInitialized;

		public CaptureStillModel()
		{
			// Each source is checked at once, and only the sources not yet ready get an event
			// handler.
			m_SessionHandlerInitialized = SessionHandler.GetSessionHandler().IsInitialized();
			if(!m_SessionHandlerInitialized) {
				SessionHandler.GetSessionHandler().Initialized += OnSessionHandlerInitialized;
			}
			m_DirectorySettingsInitialized = DirectoryProperties.IsDirectoriesSet();
			if(!m_DirectorySettingsInitialized) {
				DirectoryProperties.DirectoriesSet += OnDirectorySettingsSet;
			}
			m_SwitcherPropertiesInitialized = SwitcherProperties.PropertiesSet;
			if(!m_SwitcherPropertiesInitialized) {
				SwitcherProperties.OnSetProperties += OnSwitcherPropertiesSet;
			}

			// Does nothing here unless all three sources were already ready; otherwise the handler
			// of the last source to report performs it.
			InitializeFileSettings();
			m_FileInfo.Extension = ".jpg";
			m_FileInfo.Fills_In_Sequence_Gaps = false;
		}

		public MainModel? MainModel
		{
			get {
				return m_MainModel;
			}
			set {
				m_MainModel = value!;
			}
		}

		/// <summary>
		/// Null until MainModel is assigned.
		/// </summary>
		public Dictionary<string, PreviewWindowModel>? PreviewWindowModels
		{
			get {
				if(m_MainModel == null)
					return null;

				return m_MainModel.PreviewWindowModels;
			}
		}

		/// <summary>
		/// The getter returns the base name, while the setter assigns the full name to m_FileInfo;
		/// null or an unchanged base name is ignored.
		/// </summary>
		public string FileName
		{
			get {
				return m_FileInfo.Base_Filename;
			}
			set {
				if(m_FileInfo.Base_Filename == value || value == null)
					return;

				m_FileInfo.Filename = value;
				OnPropertyChanged("FileName");
			}
		}

		public string FullPath
		{
			get {
				return m_FileInfo.Filename_with_Path;
			}
		}

		public int NumStillsCaptured
		{
			get {
				return m_NumStillsCaptured;
			}
			set {
				if(m_NumStillsCaptured == value)
					return;

				m_NumStillsCaptured = value;
				OnPropertyChanged("NumStillsCaptured");
			}
		}

		public bool Deinterlace
		{
			get {
				return m_Deinterlace;
			}
			set {
				if(m_Deinterlace == value)
					return;

				m_Deinterlace = value;
				OnPropertyChanged("Deinterlace");
			}
		}

		public bool AddToSession
		{
			get {
				return m_AddToSession;
			}
			set {
				if(m_AddToSession == value)
					return;

				m_AddToSession = value;
				OnPropertyChanged("AddToSession");
			}
		}

		public bool AddToSocialMedia
		{
			get {
				return m_AddToSocialMedia;
			}
			set {
				if(m_AddToSocialMedia == value)
					return;

				m_AddToSocialMedia = value;
				OnPropertyChanged("AddToSocialMedia");
			}
		}

		public void IncreaseFileNum()
		{
			// Advances the number used in FullPath; CaptureStillController calls it before each
			// capture.
			m_FileInfo.IncreaseFileNumber(false);
		}

		public bool Store(Config2.Show show, XElement? xml)
		{
			if(show == null || xml == null)
				return false;

			// These attribute names must match the ones read in Restore.
			xml.SetAttributeValue("filename", FileName);
			xml.SetAttributeValue("num_captured", NumStillsCaptured);
			xml.SetAttributeValue("deinterlace", Deinterlace);
			xml.SetAttributeValue("add_to_session", AddToSession);
			xml.SetAttributeValue("add_to_social_media", AddToSocialMedia);

			return true;
		}

		public bool Restore(Config2.Show show, XElement? xml)
		{
			if(show == null || xml == null)
				return false;

			// A missing filename attribute converts to null, which the setter ignores, so the
			// current name is kept.
			FileName = (string)xml.Attribute("filename")!;
			NumStillsCaptured = (int?)xml.Attribute("num_captured") ?? 0;
			// Without an attribute, deinterlace follows the switcher's interlaced setting. The
			// count defaults to 0, session add to true and social media to false.
			Deinterlace = (bool?)xml.Attribute("deinterlace") ?? SwitcherProperties.Interlaced;
			AddToSession = (bool?)xml.Attribute("add_to_session") ?? true;
			AddToSocialMedia = (bool?)xml.Attribute("add_to_social_media") ?? false;

			return true;
		}

		private void InitializeFileSettings()
		{
			// Needs all three sources, and is called again from each handler as its source
			// reports.
			if(!m_SessionHandlerInitialized || !m_DirectorySettingsInitialized || !m_SwitcherPropertiesInitialized)
				return;

			m_FileSettingsInitialized = true;
			m_FileInfo.Filename = SessionHandler.GetSessionHandler().GetSessionName();
			m_FileInfo.Path = DirectoryProperties.Get3PlayCaptureDirectory(DirectoryProperties.ShortcutType.GRAB);
			// Written to the field directly, so no Deinterlace change notification is raised.
			m_Deinterlace = SwitcherProperties.Interlaced;
		}

		private void OnSessionHandlerInitialized(object sender, EventArgs e)
		{
			m_SessionHandlerInitialized = true;
			InitializeFileSettings();
		}

		private void OnDirectorySettingsSet(object sender, EventArgs e)
		{
			m_DirectorySettingsInitialized = true;
			InitializeFileSettings();
		}

		private void OnSwitcherPropertiesSet(object sender, EventArgs e)
		{
			m_SwitcherPropertiesInitialized = true;
			InitializeFileSettings();
		}
	}
}
