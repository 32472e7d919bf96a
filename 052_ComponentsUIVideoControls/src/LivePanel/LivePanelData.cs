/*
 * Holds the configuration of a live panel: eight named presets, each with sixteen slot entries in
 * one flat list, plus the name of the active preset. Property setters raise change notifications
 * and mark the data as changed, except while the object is constructing or deserializing.
 * SaveToSession serializes the whole object with XmlSerializer and stores it in the session under
 * an element named by Id. The session handler's exit event also triggers SaveToSession.
 * RetrieveSessionXml reads that element back, copies the list and names into this instance with
 * notifications muted, then calls Init3 to rebuild WPF brushes, images and font settings from
 * their stored strings.
 */
using Components.UI.Config;
using Framework.UI.Localization;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Media = System.Windows.Media;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Components.UI.VideoControls.LivePanel
{
	public class LivePanelData : INotifyPropertyChanged
	{
		private string _id;

		public string Id { get => _id; set { _id = value; OnPropertyChanged(); } }

		public bool IgnoreUpdating { get; set; }

		/// <summary>
		/// Presets and Slots fix the shape Init builds, 8 × 16 = 128 entries, and the offset
		/// arithmetic in GetActivePresetSlot depends on Slots.
		/// </summary>
		public const int Presets = 8;
		public const int Slots = 16;
		public const int ColumnMax = 4;
		public const int RowMax = 4;

		/// <summary>
		/// Starts true, and while it stays true OnPropertyChanged neither raises events nor sets
		/// DataChanged; this class never sets it to false, so a caller has to before edits count as
		/// changes.
		/// </summary>
		public bool Constructing { get; set; } = true;

		private string _activePreset;

		public string ActivePreset { get => _activePreset; set { _activePreset = value; OnPropertyChanged(); } }

		/// <summary>
		/// Default display names come from the localized Strings resources; GetActivePreset and
		/// SetActivePreset map between these names and indexes 0 to 7.
		/// </summary>
		private string _preset1Name = Strings.Preset1;
		private string _preset2Name = Strings.Preset2;
		private string _preset3Name = Strings.Preset3;
		private string _preset4Name = Strings.Preset4;
		private string _preset5Name = Strings.Preset5;
		private string _preset6Name = Strings.Preset6;
		private string _preset7Name = Strings.Preset7;
		private string _preset8Name = Strings.Preset8;


		public string Preset1Name
		{
			get => _preset1Name; set
			{
				_preset1Name = value;
				OnPropertyChanged();
			}
		}

		public string Preset2Name
		{
			get => _preset2Name; set
			{
				_preset2Name = value;
				OnPropertyChanged();
			}
		}
		public string Preset3Name
		{
			get => _preset3Name; set
			{
				_preset3Name = value;
				OnPropertyChanged();
			}
		}
		public string Preset4Name
		{
			get => _preset4Name; set
			{
				_preset4Name = value;
				OnPropertyChanged();
			}
		}
		public string Preset5Name
		{
			get => _preset5Name; set
			{
				_preset5Name = value;
				OnPropertyChanged();
			}
		}
		public string Preset6Name
		{
			get => _preset6Name; set
			{
				_preset6Name = value;
				OnPropertyChanged();
			}
		}
		public string Preset7Name
		{
			get => _preset7Name; set
			{
				_preset7Name = value;
				OnPropertyChanged();
			}
		}
		public string Preset8Name
		{
			get => _preset8Name; set
			{
				_preset8Name = value;
				OnPropertyChanged();
			}
		}


		private List<StringData> _listOfData;
		private LivePanelMatrix _theMatrix;

		public List<StringData> ListOfData { get => _listOfData; set { _listOfData = value; OnPropertyChanged(); } }
		/// <summary>
		/// Setting TheMatrix raises no notification and so never marks DataChanged.
		/// </summary>
		public LivePanelMatrix TheMatrix { get => _theMatrix; set { _theMatrix = value; } }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing while deserializing or constructing, so bulk loads neither notify listeners
		/// nor mark the data changed; otherwise each notification also sets DataChanged, which
		/// makes the next SaveToSession write.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (DeserializingData || Constructing)
			{
				return;
			}

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			DataChanged = true;
		}

		/// <summary>
		/// Unlike the id constructor this does not call Init, so ListOfData starts empty; it still
		/// subscribes to SaveForExit.
		/// </summary>
		public LivePanelData() // For serialisation to XML
		{
			SessionHandler.GetSessionHandler().SaveForExit += OnAppExit;
			TheMatrix = new LivePanelMatrix(ColumnMax);
			ListOfData = new List<StringData>();
		}

		/// <summary>
		/// Id is assigned while Constructing is still true, so no event fires.
		/// </summary>
		public LivePanelData(string id)
		{
			this.Id = id;
			SessionHandler.GetSessionHandler().SaveForExit += OnAppExit;
			TheMatrix = new LivePanelMatrix(ColumnMax);
			ListOfData = new List<StringData>();
			Init();
		}

		/// <summary>
		/// Appends in preset-major order: all 16 slots of preset1, then preset2, and so on.
		/// Example: presetNumber 2, slot 5 gives Preset "preset3", Slot 5, labels "6", at list
		/// position 2*16+5 = 37. Calling it again appends another 128 entries rather than replacing
		/// them.
		/// </summary>
		public void Init()
		{
			foreach (var presetNumber in Enumerable.Range(0, Presets))
			{
				foreach (var slot in Enumerable.Range(0, LivePanelData.Slots))
				{
					StringData data = new StringData()
					{
						Preset = "preset" + (presetNumber + 1).ToString(),
						Slot = slot,
						TButtonOnLabel = (slot + 1).ToString(),
						TButtonOffLabel = (slot + 1).ToString(),
						OffState = "[none]",
						OnState = "[none]",

					};

					ListOfData.Add(data);
				}
			}

		}
		/// <summary>
		/// Converts the string forms kept for XML into WPF objects on each entry; an empty string
		/// leaves the current value in place.
		/// </summary>
		public void Init3()
		{


			foreach (var data in ListOfData)
			{
				// One try per entry: a bad value, such as an unparsable colour or URI, abandons
				// the rest of that entry's conversions and the loop moves on to the next entry.
				try
				{

					if (!string.IsNullOrEmpty(data.OnBrush))
						data.TButtonOnBackground = (Media.SolidColorBrush)new Media.BrushConverter().ConvertFromString(data.OnBrush);

					if (!string.IsNullOrEmpty(data.OffBrush))
						data.TButtonOffBackground = (Media.SolidColorBrush)new Media.BrushConverter().ConvertFromString(data.OffBrush);

					if (!string.IsNullOrEmpty(data.ImageONSourcePath))
						data.ImageONSource = new Media.Imaging.BitmapImage(new System.Uri(data.ImageONSourcePath));

					if (!string.IsNullOrEmpty(data.ImageOFFSourcePath))
						data.ImageOFFSource = new Media.Imaging.BitmapImage(new System.Uri(data.ImageOFFSourcePath));

					if (!string.IsNullOrEmpty(data.TextONColourString))
						data.TextONColour = (Media.SolidColorBrush)new Media.BrushConverter().ConvertFromString(data.TextONColourString);

					if (!string.IsNullOrEmpty(data.TextOFFColourString))
						data.TextOFFColour = (Media.SolidColorBrush)new Media.BrushConverter().ConvertFromString(data.TextOFFColourString);

					// Any non-empty value other than "Normal" gives Bold; the style checks below
					// likewise fall back to Italic.
					if (!string.IsNullOrEmpty(data.ONFontWeightString))
						data.ONFontWeight = data.ONFontWeightString == "Normal" ? System.Windows.FontWeights.Normal : System.Windows.FontWeights.Bold;

					if (!string.IsNullOrEmpty(data.OFFFontWeightString))
						data.OFFFontWeight = data.OFFFontWeightString == "Normal" ? System.Windows.FontWeights.Normal : System.Windows.FontWeights.Bold;

					if (!string.IsNullOrEmpty(data.ONTextStyleString))
						data.ONTextStyle = data.ONTextStyleString == "Normal" ? System.Windows.FontStyles.Normal : System.Windows.FontStyles.Italic;

					if (!string.IsNullOrEmpty(data.OFFTextStyleString))
						data.OFFTextStyle = data.OFFTextStyleString == "Normal" ? System.Windows.FontStyles.Normal : System.Windows.FontStyles.Italic;

					// Compares against the enum names; any other non-empty text falls through to
					// Right, and to Bottom in the vertical checks.
					if (!string.IsNullOrEmpty(data.OFFTextHorizontal))
						data.OFFHorizontalText = data.OFFTextHorizontal == HorizontalAlignment.Center.ToString() ? HorizontalAlignment.Center :
												 data.OFFTextHorizontal == HorizontalAlignment.Left.ToString() ? HorizontalAlignment.Left : HorizontalAlignment.Right;

					if (!string.IsNullOrEmpty(data.ONTextHorizontal))
						data.ONHorizontalText = data.ONTextHorizontal == HorizontalAlignment.Center.ToString() ? HorizontalAlignment.Center :
												data.ONTextHorizontal == HorizontalAlignment.Left.ToString() ? HorizontalAlignment.Left : HorizontalAlignment.Right;

					if (!string.IsNullOrEmpty(data.OFFTextVertical))
						data.OFFVerticalText = data.OFFTextVertical == VerticalAlignment.Center.ToString() ? VerticalAlignment.Center :
											   data.OFFTextVertical == VerticalAlignment.Top.ToString() ? VerticalAlignment.Top : VerticalAlignment.Bottom;

					if (!string.IsNullOrEmpty(data.ONTextVertical))
						data.ONVerticalText = data.ONTextVertical == VerticalAlignment.Center.ToString() ? VerticalAlignment.Center :
											  data.ONTextVertical == VerticalAlignment.Top.ToString() ? VerticalAlignment.Top : VerticalAlignment.Bottom;

					// Unlike the fields above, underline is always assigned: any non-empty string
					// means underlined, an empty one means none.
					data.ONTextUnderline = string.IsNullOrEmpty(data.ONTextUnderlineString) ? null : System.Windows.TextDecorations.Underline;
					data.OFFTextUnderline = string.IsNullOrEmpty(data.OFFTextUnderlineString) ? null : System.Windows.TextDecorations.Underline;


				}
				catch { }
			}


		}

		/// <summary>
		/// reset_preset is zero-based and matched by the Preset label, so 0 resets entries labelled
		/// "preset1"; slots with no matching entry are skipped.
		/// </summary>
		public void ResetPreset(int reset_preset)
		{
			foreach (var slot in Enumerable.Range(0, LivePanelData.Slots))
			{
				var listElementIndex = ListOfData.FindIndex(c => c.Preset == "preset" + (reset_preset + 1).ToString() && c.Slot == slot);

				if (listElementIndex != -1)
				{
					ListOfData[listElementIndex].ResetData();
				}
			}
		}

		/// <summary>
		/// Hooked to SaveForExit in both constructors; saves only if DataChanged is set, since
		/// force stays false.
		/// </summary>
		private void OnAppExit(object sender, System.EventArgs e)
		{
			SaveToSession();
		}

		/// <summary>
		/// Relies on Init's preset-major order: index 2 skips 32 entries and returns the next 16.
		/// Returns null whenever ActivePreset is empty, whatever index is passed.
		/// </summary>
		public IEnumerable<StringData> GetActivePresetSlot(int SelectedPresetIndex)
		{
			if (string.IsNullOrEmpty(ActivePreset))
			{
				return null; //Nothing Active
			}
			else
			{
				//Get Current Preset Slots

				var CurrentPresetSlots = ListOfData.Skip(SelectedPresetIndex * LivePanelData.Slots).Take(LivePanelData.Slots);

				return CurrentPresetSlots;
			}
		}

		public StringData GetActivePresetSlot(int SelectedPresetIndex, int slot)
		{
			if (string.IsNullOrEmpty(ActivePreset))
			{
				return null; //Nothing Active
			}
			else
			{
				//Get Current Preset Slots

				var CurrentPreset = ListOfData.Skip(SelectedPresetIndex * LivePanelData.Slots);
				// The search is not limited to 16 entries, so it returns the first entry from the
				// offset onward with this slot number, which in Init's layout lies in the selected
				// preset.
				var CurrentPresetOnSlot = CurrentPreset.FirstOrDefault(data => data.Slot == slot);

				return CurrentPresetOnSlot;
			}
		}

		/// <summary>
		/// Compares against the current display names, so renaming a preset without updating
		/// ActivePreset yields -1, and if two names are equal the lower index wins. Example:
		/// ActivePreset equal to Preset3Name returns 2.
		/// </summary>
		public int GetActivePreset()
		{
			if (string.IsNullOrEmpty(ActivePreset)) { return -1; }
			else if (ActivePreset == Preset1Name) { return 0; }
			else if (ActivePreset == Preset2Name) { return 1; }
			else if (ActivePreset == Preset3Name) { return 2; }
			else if (ActivePreset == Preset4Name) { return 3; }
			else if (ActivePreset == Preset5Name) { return 4; }
			else if (ActivePreset == Preset6Name) { return 5; }
			else if (ActivePreset == Preset7Name) { return 6; }
			else if (ActivePreset == Preset8Name) { return 7; }
			else { return -1; }
		}
		/// <summary>
		/// Indexes outside 0 to 7 leave ActivePreset unchanged.
		/// </summary>
		public void SetActivePreset(int presetIndex)
		{
			if (presetIndex == 0) { ActivePreset = Preset1Name; }
			else if (presetIndex == 1) { ActivePreset = Preset2Name; }
			else if (presetIndex == 2) { ActivePreset = Preset3Name; }
			else if (presetIndex == 3) { ActivePreset = Preset4Name; }
			else if (presetIndex == 4) { ActivePreset = Preset5Name; }
			else if (presetIndex == 5) { ActivePreset = Preset6Name; }
			else if (presetIndex == 6) { ActivePreset = Preset7Name; }
			else if (presetIndex == 7) { ActivePreset = Preset8Name; }
		}

		public void ResetMatrixIsAlreadySpanning()
		{
			ListOfData.ForEach(data => { data.IsAlreadySpanning = false; });
		}





		/// <summary>
		/// Writes only when something changed while notifications were enabled, or when forced.
		/// </summary>
		public void SaveToSession(bool force = false)
		{
			if (this.DataChanged || force)
			{
				if (this.Id is null)
				{
					// Nothing is saved without an Id, because the Id names the session element.
					MessageBox.Show("Delete your session", "Configuration", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				// XmlSerializer writes a root element named after the class, LivePanelData, which
				// RetrieveSessionXml later looks up; Id must be a valid XML name to form the
				// wrapper element.
				var data = XElement.Parse(SerializeToXML(this));

				var xElement = new XElement(this.Id, data);

				SessionHandler.GetSessionHandler().SetXmlElement(xElement, true);
			}
		}

		internal XElement RetrieveSessionXml()
		{
			// Returns the stored element, or null with no change to this instance when the session
			// holds nothing for this Id.
			var xElement = SessionHandler.GetSessionHandler().GetXmlElement(this.Id);
			if (xElement != null)
			{
				var data = xElement.Element("LivePanelData");

				// Lets only one retrieval at a time run on this instance, so the muting flags and
				// list swap do not interleave.
				lock (retrieveSessionXMLLock)
				{
					// Mutes notifications on this object and its current entries so the copying
					// below neither raises events nor sets DataChanged.
					this.DeserializingData = true;
					this.ListOfData.ForEach(data => { data.DeserializingData = true; });
					var newData = DeserializeToClassObject<LivePanelData>(data.ToString());

					if (newData != null)
					{
						ListOfData = newData.ListOfData;
						ActivePreset = newData.ActivePreset;
						Preset1Name = newData.Preset1Name;
						Preset2Name = newData.Preset2Name;
						Preset3Name = newData.Preset3Name;
						Preset4Name = newData.Preset4Name;
						Preset5Name = newData.Preset5Name;
						Preset6Name = newData.Preset6Name;
						Preset7Name = newData.Preset7Name;
						Preset8Name = newData.Preset8Name;
					}
					this.DeserializingData = false;
					// Runs after ListOfData was replaced, so it clears the flag on the newly
					// loaded entries.
					this.ListOfData.ForEach(data => { data.DeserializingData = false; });
					// The XML keeps only the string forms, so brushes, images and fonts are
					// rebuilt here.
					Init3();
				}
			}
			return xElement;
		}

		object retrieveSessionXMLLock = new object();

		/// <summary>
		/// Failures reach the caller, because the catch only rethrows.
		/// </summary>
		public static string SerializeToXML<T>(T dataToSerialize)
		{
			try
			{
				StringWriter stringwriter = new System.IO.StringWriter();
				var serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(stringwriter, dataToSerialize);
				return stringwriter.ToString();
			}
			catch
			{
				throw;
			}
		}

		public static T DeserializeToClassObject<T>(string xmlText)
		{
			try
			{
				StringReader stringReader = new System.IO.StringReader(xmlText);
				var serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(stringReader);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Set only around deserialization in RetrieveSessionXml; OnPropertyChanged checks it.
		/// </summary>
		public bool DeserializingData { get; set; }
		/// <summary>
		/// Set true by every unmuted notification and read by SaveToSession; this class never
		/// resets it.
		/// </summary>
		public bool DataChanged { get; set; }

	}
}
