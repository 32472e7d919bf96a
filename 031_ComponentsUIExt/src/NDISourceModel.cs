/*
 * Represents an NDI source, or a Black or Silence placeholder, and fetches its capabilities from
 * the network on demand. Reading PTZ, AllowsSettingRecordPath, WebControlUrl, IsWebRtc,
 * NDIModelName or SupportsAutoColor registers the instance under a (Name, URL) key through
 * RequestCapabilities. Only the first registration for a key starts a CapabilitiesQuery, on a
 * background task, so all instances sharing that key share one query. The query's callback parses
 * either a capabilities element or an ndi_product element and copies the values into every
 * registered instance, raising NdiCapabilitiesChanged. CapabilitiesInfo records which replies have
 * arrived; the query is disposed once both have arrived, after a timeout, or when the session
 * saves for exit.
 */
namespace Components.UI.Ext
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Xml;
	using System.Xml.Linq;
	using Components.UI.Config;
	using Components.UI.Services.Interfaces.Entities;
	using Framework.UI;
	using Framework.UI.Graphics;
	using Framework.UI.Video;
	using Framework.UI.Video.Network;
	using Framework.UI.Video.Network.Input;
	using FrameWork.Win32Utilities;
	using Processing.Ndi.Interop;

	public class NDISourceModel : ExternalSourceModel, IRemoteSource, INotifyPropertyChanged
	{
		// FourCC 'H264'
		private const uint NdiFourCCH264 = 875967048u;
		// FourCC 'HEVC'
		private const uint NdiFourCCHEVC = 1129727304u;

		/// <summary>
		/// Null means the lookup has not run or found no image file, so it runs again on the next
		/// read. An empty string means no shortcut directory existed or the lookup threw.
		/// </summary>
		private string _ThumbnailPath;

		/// <summary>
		/// Null means no capabilities reply has set the value yet. The getters turn null into
		/// false, except SupportsAutoColor, which turns it into true.
		/// </summary>
		private bool? _ptz = null;
		private bool? _AllowsSettingRecordPath = null;
		private bool? _SupportsAutoColor = null;
		private string _WebControlUrl = null;
		private bool _isWebRtc = false;
		private string _NDIModelName = null;
		/// <summary>
		/// Position of this source in the shared record's Recorders list. The default of -1, or any
		/// index past the end, skips the record-feedback steps.
		/// </summary>
		public int Index { get; set; } = -1;

		// These ensure that only one query is issued for a given source name/url regardless of how many
		// instances of NDISourceModel exist.
		protected static object m_CapQueryLock = new object();
		protected static object m_QueriesRequestedLock = new object();
		/// <summary>
		/// Live queries keyed by (Name, URL). An entry is removed and disposed once both replies
		/// have arrived, when the timeout passes, or at exit.
		/// </summary>
		protected static Dictionary<Tuple<string,string>,CapabilitiesInfo> m_CapQueries = new Dictionary<Tuple<string, string>,CapabilitiesInfo>();
		/// <summary>
		/// Every instance that has asked for a key. The callback pushes parsed values to each
		/// instance in the set.
		/// </summary>
		protected static Dictionary<Tuple<string,string>,HashSet<NDISourceModel>> m_QueriesRequested = new Dictionary<Tuple<string, string>,HashSet<NDISourceModel>>();
		/// <summary>
		/// The last parsed capabilities element for each key, which GetCaps reads. Product replies
		/// are not stored here.
		/// </summary>
		protected static Dictionary<Tuple<string,string>,XElement> m_CapabilitiesXmlDict = new Dictionary<Tuple<string, string>,XElement>();
		protected static object m_CapabilitiesXmlDictLock = new object();
		///<summary>
		/// Gets the event we will use to communicate that NDI source capabilities have been updated. Use this instead
		/// of notifying for "PTZ", because during app startup, PTZ won't be notified when a source is found.
		///</summary>
		public event EventHandler NdiCapabilitiesChanged;
		/// <summary>
		/// Raised after NdiCapabilitiesChanged, and only when that event has handlers, Index is
		/// valid and the recorder's feedback exists, once the AutoColor rule has been applied.
		/// </summary>
		public event EventHandler NdiCapabilitiesIncNdiVideo4CCChanged;
		/// <summary>
		/// One record shared by every instance. Its Recorders list is indexed by Index.
		/// </summary>
		private static Record _networkInputRecord = new Record();
		private RecordFeedback _recordFeedback;
		static NDISourceModel()
		{
			// The static constructor runs once, so a single handler disposes all open queries when
			// the session saves for exit.
			SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;
		}

		/// <summary>
		/// The type picks the name: Black and Silence get fixed names, NdiSource uses the argument,
		/// and any other type leaves Name and Label null. Because URL is empty, the capability
		/// getters return defaults without querying.
		/// </summary>
		public NDISourceModel(TypeEnum type, string name = "")
		{
			this.Type = type;
			if (this.Type == TypeEnum.Black)
			{
				Label = this.Name = "Black";
			}
			else if (this.Type == TypeEnum.Silence)
			{
				Label = this.Name = "Silence";
			}else if (this.Type == TypeEnum.NdiSource)
			{
				Label = this.Name = name;
			}
			DisplayItemLabel = this.Name;
			InputSourceType = InputSourceType.NDISource;
			URL = string.Empty;
			LocalHardwareInNumber = -1;
			ThumbnailFilename = Label;
		}

		public NDISourceModel(string description, string address)
		{
			this.Label = this.Name = description;
			var urls = new List<string>();
			urls.Add(address);
			urls.Add(string.Format("http://{0}",address));
			foreach(var url in urls)
			{
				Uri uri;
				if (Uri.TryCreate(url, UriKind.Absolute, out uri))
				{
					this.Port = (uint)uri.Port;		
					IPAddress ip;						
					if (IPAddress.TryParse(uri.Host, out ip))
					{
						byte[] ipBytes = ip.GetAddressBytes();
						this.Address = (uint)ipBytes[0] << 24;
						this.Address += (uint)ipBytes[1] << 16;
						this.Address += (uint)ipBytes[2] << 8;
						this.Address += ipBytes[3]; 

						break;
					}
				}
			}
			this.URL = address;
			// The source counts as online whenever an address string was given, whether or not it
			// parsed.
			this.Online = !string.IsNullOrEmpty(this.URL);
			InputSourceType = InputSourceType.NDISource;
			Type = TypeEnum.NdiSource;
			LocalHardwareInNumber = -1;
			ThumbnailFilename = Label;
		}

		private static void OnSaveForExit(object sender, EventArgs e)
		{
			// Held while every query is disposed and the map is cleared, so the timeout tasks
			// cannot remove and dispose the same entry at the same moment.
			lock(m_CapQueryLock)
			{
				if(m_CapQueries != null)
				{
					foreach(var capQueryKvp in m_CapQueries)
					{
						capQueryKvp.Value?.Dispose();
					}
					m_CapQueries.Clear();
				}
			}
		}

		/// <summary>
		/// Source Source/Machine Name
		/// </summary>
		public string Label { get; private set; }

		/// <summary>
		/// Source IPv4 number
		/// </summary>
		public uint Address { get; private set; }

		/// <summary>
		/// Source IPv4 port 
		/// </summary>
		public uint Port { get; private set; }

		public bool AlwaysOnline { get; private set; }


		/// <summary>
		/// Indication whether the source type is DANTE.
		/// </summary>
		public bool IsDante { get; set; }

		public override ImageSource Thumbnail
		{
			get
			{

				if (this._ThumbnailPath == null)
				{
					_ThumbnailPath = GetNdiThumbnailPath();
				} 
				
				if (string.IsNullOrEmpty(_ThumbnailPath))
				{
					return DefaultThumbnail;
				}

				// A new BitmapImage is built from the cached path on every read.
				return new BitmapImage(new Uri(_ThumbnailPath, UriKind.Absolute));

			}
		}

		public override bool PTZ
		{
			get
			{
				if(string.IsNullOrEmpty(this.URL) || string.IsNullOrEmpty(this.Name))
				{
					return false;
				}

				// Instances with the same (Name, URL) pair share one key, and so one query and one
				// set of results.
				Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
				if(!m_QueriesRequested.ContainsKey(capQueryKey))
				{
					// Only the first read for a key requests capabilities. Until a reply sets
					// _ptz, the getter returns false.
					RequestCapabilities();
				}
				return _ptz ?? false;
			}
			set
			{
				if(_ptz != value)
				{
					_ptz = value;
					NotifyPropertyChanged("PTZ");
				}
			}
		}


		public bool AllowsSettingRecordPath
		{
			get
			{
				if(string.IsNullOrEmpty(this.URL) || string.IsNullOrEmpty(this.Name))
				{
					return false;
				}

				Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
				if(!m_QueriesRequested.ContainsKey(capQueryKey))
				{
					RequestCapabilities();
				}
				return _AllowsSettingRecordPath ?? false;
			}
			set
			{
				if(_AllowsSettingRecordPath != value)
				{
					_AllowsSettingRecordPath = value;
					NotifyPropertyChanged("AllowsSettingRecordPath");
				}
			}
		}

		public override bool SupportsAutoColor
		{
			get
			{
				if(string.IsNullOrEmpty(this.URL) || string.IsNullOrEmpty(this.Name))
				{
					return false;
				}
				
				Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
				HashSet<NDISourceModel> registeredSources;
				NDISourceModel firstRegistered = null;
					
				// If other instances have already registered for this key, the value is copied
				// from the first one in the set's enumeration, and only while this instance has
				// none. That read may itself request capabilities; any exception from it is
				// ignored.
				if (m_QueriesRequested.TryGetValue(capQueryKey, out registeredSources))
				{
					firstRegistered = registeredSources.First();
				}

				if (firstRegistered != null)
				{
					try 
					{
						if (_SupportsAutoColor == null && firstRegistered != this)
						{
							_SupportsAutoColor = firstRegistered.SupportsAutoColor;
						}
					}catch {}
				}		
				else
				{							
					// Marks this instance as waiting. The capabilities callback of the query it
					// starts clears the flag.
					IsRequestingCapabilities = true;
					RequestCapabilities();
				}

				// Unlike the other capabilities, AutoColor counts as supported until a reply or a
				// decode rule says otherwise.
				return _SupportsAutoColor ?? true;
			}
			set
			{
				if(_SupportsAutoColor != value)
				{
					_SupportsAutoColor = value;
					NotifyPropertyChanged("SupportsAutoColor");
				}
			}
		}

		public bool IsRequestingCapabilities { get; set; } = false;

		public override string WebControlUrl
		{
			get
			{
				if(string.IsNullOrEmpty(this.URL) || string.IsNullOrEmpty(this.Name))
				{
					return null;
				}

				Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
				if(!m_QueriesRequested.ContainsKey(capQueryKey))
				{
					RequestCapabilities();
				}
				return _WebControlUrl;
			}
			set
			{
				if(_WebControlUrl != value)
				{
					_WebControlUrl = value;
					NotifyPropertyChanged("WebControlUrl");
				}
			}
		}

		public override bool IsWebRtc
		{
			get
			{
				// Only Name is checked here, but RequestCapabilities does nothing while URL is
				// empty, so IsWebRtc keeps its value.
				if(string.IsNullOrEmpty(this.Name))
				{
					return false;
				}

				Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
				if (!m_QueriesRequested.ContainsKey(capQueryKey))
				{
					RequestCapabilities();
				}
				return _isWebRtc;
			}
			set
			{
				if(_isWebRtc != value)
				{
					_isWebRtc = value;
					NotifyPropertyChanged("IsWebRtc");
				}
			}
		}

		/// <summary>
		/// Find the thumbnail in the first existing NDI shortcut location, trying all supported filenames.
		/// </summary>
		private string GetNdiThumbnailPath()
		{
			try
			{
				string imageDirectory = string.Empty;
				string imgPath;

				// Only the first directory that exists is searched, even if the image sits in a
				// later one.
				foreach(var dir in DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.NdiSource))
				{
					if(Directory.Exists(dir))
					{
						imageDirectory = dir;
						break;
					}
				}

				if(string.IsNullOrEmpty(imageDirectory))
				{
					return string.Empty;
				}

				imgPath = null;
				// Extensions are tried in this order: jpg, jpeg, png. For ThumbnailFilename "Cam
				// 1", "Cam 1.jpg" wins over "Cam 1.png". If none exists, the result is null.
				string thumbFormats = "{0}.jpg;{0}.jpeg;{0}.png";
				foreach (var format in thumbFormats.Split(';'))
				{
					var imagePath = Path.Combine(imageDirectory, string.Format(format, ThumbnailFilename));
					if (File.Exists(imagePath))
					{
						imgPath = imagePath;
						break;
					}
				}
				return imgPath;
			}
			catch 
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Query Capabilities for individual attributes
		/// </summary>
		/// <param name="cap">Attribute to find value for</param>
		/// <returns>value for associated attribute. Empty string if not found</returns>
		public string GetCaps(string cap)
		{
			Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
			XElement caps;

			lock(m_CapabilitiesXmlDictLock)
			{
				// Returns empty until a capabilities reply has been parsed for this key.
				if (!m_CapabilitiesXmlDict.ContainsKey(capQueryKey)) return string.Empty;
				caps = m_CapabilitiesXmlDict[capQueryKey];
			}

			if (caps.Attribute(cap) == null) return string.Empty;

			return caps.Attribute(cap).Value;
		}

		public string NDIModelName
		{
			get
			{
				if(string.IsNullOrEmpty(this.URL) || string.IsNullOrEmpty(this.Name))
				{
					return "";
				}

				Tuple<string, string> capQueryKey = new Tuple<string,string>(this.Name, this.URL);
				if(!m_QueriesRequested.ContainsKey(capQueryKey))
				{
					RequestCapabilities();
				}
				return _NDIModelName ?? "";
			}
			set
			{
				if(_NDIModelName != value)
				{
					_NDIModelName = value;
					NotifyPropertyChanged("NDIModelName");
				}
			}
		}

		public void RequestCapabilities()
		{
			if(!string.IsNullOrEmpty(this.URL) && !string.IsNullOrEmpty(this.Name))
			{
				Tuple<string, string> capQueryKey = new Tuple<string, string>(this.Name, this.URL);
				// Decided before taking the lock. A key already present in either map starts no
				// new query, even after its earlier query has been disposed.
				bool initializeQuery = !m_CapQueries.ContainsKey(capQueryKey) && !m_QueriesRequested.ContainsKey(capQueryKey);
				lock (m_QueriesRequestedLock){
					if(!m_QueriesRequested.ContainsKey(capQueryKey))
					{
						m_QueriesRequested[capQueryKey] = new HashSet<NDISourceModel>();
					}
					m_QueriesRequested[capQueryKey].Add(this);

					// Decode-mode rule for AutoColor, applied whenever this source's recorder
					// feedback is known.
					if(this.Index >= 0 && this.Index < _networkInputRecord.Recorders.Count)
					{
						
						RecordFeedback recordFeedback = _networkInputRecord.Recorders[this.Index];
						if (recordFeedback != null)
						{
							Action action = () => 
							{
								// Only "passthrough" mode changes anything. AutoColor then becomes
								// false when the stream's video FourCC is H264 or HEVC, and true
								// for any other FourCC.
								string ndiHxDecodeMode = FrameWork.Versions.CLR.Access.Setting("/features/ndi_hx_decode_mode");
								if (ndiHxDecodeMode != null && !string.IsNullOrEmpty(ndiHxDecodeMode) && string.Equals(ndiHxDecodeMode, "passthrough", StringComparison.OrdinalIgnoreCase))
								{
									bool isH264Decode = recordFeedback.NdiVideo4CC == NdiFourCCH264;
									bool isHEVCDecode = recordFeedback.NdiVideo4CC == NdiFourCCHEVC;
									//We need to disable AutoColor if we are in HxDecode Mode "passthrough" and are not decoding using CPU.
									_SupportsAutoColor = (isHEVCDecode || isH264Decode) == false;									
								}
							};


							// A FourCC of 0 means the format is not known yet, so the rule is
							// deferred to a handler that runs when NdiVideo4CC changes. Each call
							// adds another handler. The field is set directly, so no change
							// notification is raised.
							if (recordFeedback.NdiVideo4CC == 0)
								recordFeedback.PropertyChanged+= (sender, e) => 
								{
									if (string.Compare(e.PropertyName, "NdiVideo4CC", ignoreCase: true) == 0)
									action();
								};
							else
								action();
						}
					}
				}

				if(initializeQuery)
				{
					_ = Task.Run(() =>
					{
						lock(m_CapQueryLock){
							// Checked again under the lock, so only one CapabilitiesQuery is
							// created per key even if several tasks start.
							if(!m_CapQueries.ContainsKey(capQueryKey))
							{
								// The callback receives XML text, which may be a capabilities
								// element or an ndi_product element; each kind is handled below.
								m_CapQueries[capQueryKey] = new CapabilitiesInfo(new CapabilitiesQuery(this.Name, this.URL, (xml) =>
								{
									try
									{
										XElement parsedElement = null;
										try
										{
											parsedElement = XElement.Parse(xml);
										}catch(XmlException)
										{
											// On a parse failure, bare ampersands not starting
											// amp, apos, quot, lt or gt are escaped before a
											// second try: "A&B" becomes "A&amp;B", while "&lt;"
											// stays.
											parsedElement = XElement.Parse(Regex.Replace(xml, "&(?!(amp|apos|quot|lt|gt);)", "&amp;"));
										}
										if(parsedElement.Name.LocalName.Contains("capabil"))
										{
											lock(m_CapabilitiesXmlDictLock)
											{
												m_CapabilitiesXmlDict[capQueryKey] = parsedElement;
											}
											string computerName = NetworkUtilities.GetComputerName();
											foreach(NDISourceModel ndiSrcModel in m_QueriesRequested[capQueryKey])
											{
												ndiSrcModel.PTZ = string.Equals((string)parsedElement.Attribute("ntk_ptz"), "true", StringComparison.OrdinalIgnoreCase);
												ndiSrcModel.AllowsSettingRecordPath = string.Equals((string)parsedElement.Attribute("ntk_record_path"), "true", StringComparison.OrdinalIgnoreCase);

												// The ntk_web_control attribute is preferred, then
												// web_control; if neither exists the value is an
												// empty string.
												ndiSrcModel.WebControlUrl = (string)parsedElement.Attribute("ntk_web_control") ?? (string)parsedElement.Attribute("web_control") ?? "";

												// In the past, we had to strip out the white space in urls. After the service is upgraded we
												// shouldn't need to do the below, as we have a validation when connecting using an ndi source url.
												Uri url;
												// A value that is not an absolute URI has its spaces
												// removed.
												if (!Uri.TryCreate(ndiSrcModel.WebControlUrl, UriKind.Absolute, out url))
												{
												    ndiSrcModel.WebControlUrl = ndiSrcModel.WebControlUrl.Replace(" ", string.Empty);
												}


												// Only a non-empty webrtc_id changes IsWebRtc. It
												// becomes true when the instance's DisplayCategory
												// equals the local computer name, ignoring case, and
												// false otherwise.
												if(parsedElement.Attribute("webrtc_id") != null && !string.IsNullOrEmpty(parsedElement.Attribute("webrtc_id").Value))
												{
													// if Display Category from source name URL is equal to computer name, make it true. Otherwise, make it false.
													ndiSrcModel.IsWebRtc = string.Compare(ndiSrcModel.DisplayCategory, computerName,ignoreCase:true) == 0;
												}

												// The FourCC-based AutoColor rule below runs only
												// when NdiCapabilitiesChanged has subscribers.
												if(ndiSrcModel.NdiCapabilitiesChanged != null)
												{
													ndiSrcModel.NdiCapabilitiesChanged(this, EventArgs.Empty);
													if (ndiSrcModel.NdiCapabilitiesIncNdiVideo4CCChanged != null && ndiSrcModel.Index >= 0 && ndiSrcModel.Index < _networkInputRecord.Recorders.Count) 
													{
														
														RecordFeedback recordFeedback = _networkInputRecord.Recorders[ndiSrcModel.Index];
														
														if (recordFeedback != null)
														{
															Action action = () => 
															{
																// Attribute ToString yields the whole name="value"
																// text, so the Contains check still matches on the
																// value. For an "NDI|HX" source, AutoColor is false
																// only when the FourCC is H264.
																string ndi_type = parsedElement.Attribute("ndi_type")?.ToString();
																if (ndi_type != null && !string.IsNullOrEmpty(ndi_type) && ndi_type.ToLowerInvariant().Contains("ndi|hx"))
																{
																	bool isHx4CC = recordFeedback.NdiVideo4CC == NdiFourCCH264;

																	ndiSrcModel._SupportsAutoColor = isHx4CC == false;

																}
																else 
																{
																	string ndiHxDecodeMode = FrameWork.Versions.CLR.Access.Setting("/features/ndi_hx_decode_mode");
																	if (ndiHxDecodeMode != null && !string.IsNullOrEmpty(ndiHxDecodeMode) && string.Equals(ndiHxDecodeMode, "passthrough", StringComparison.OrdinalIgnoreCase))
																	{
																		bool isH264Decode = recordFeedback.NdiVideo4CC == NdiFourCCH264;
																		bool isHEVCDecode = recordFeedback.NdiVideo4CC == NdiFourCCHEVC;
																		//We need to disable AutoColor if we are in HxDecode Mode "passthrough" and are not decoding using CPU.
																		ndiSrcModel._SupportsAutoColor = (isHEVCDecode || isH264Decode) == false;
																		
																	}else {
																		//default
																		bool displayManagerIsNull = DisplayManager.PrimaryDisplay == null || DisplayManager.PrimaryDisplay.AdapterName == null;																
																		// Outside passthrough mode, AutoColor is true only
																		// when the primary display and its adapter name are
																		// known and the name does not contain the matched
																		// adapter string.
																		bool isNvidiaHx = !displayManagerIsNull && DisplayManager.PrimaryDisplay.AdapterName.ToLowerInvariant().Contains("nvidia");
																		ndiSrcModel._SupportsAutoColor = (displayManagerIsNull || isNvidiaHx) == false;
																	}
																}																
																// Raised after _SupportsAutoColor is set, with the
																// instance that started the query as sender.
																ndiSrcModel.NdiCapabilitiesIncNdiVideo4CCChanged(this, EventArgs.Empty);
															};
															if (recordFeedback.NdiVideo4CC == 0)
																recordFeedback.PropertyChanged+= (sender,e) => 
																{	
																	if (string.Compare(e.PropertyName, "NdiVideo4CC", ignoreCase: true) == 0)
																	action();
																};
															else
																action();
														}
														
													}
												}
												IsRequestingCapabilities = false;
											
											}
											// After one second the capabilities reply is marked as
											// received. If the product reply has also arrived, the
											// query is removed under the lock and disposed outside
											// it.
											Task.Delay(1000).ContinueWith((x) =>
											{
												try
												{
													CapabilitiesInfo toDispose = null;
													lock(m_CapQueryLock){
														if(m_CapQueries.ContainsKey(capQueryKey))
														{
															m_CapQueries[capQueryKey].HasReceivedCapabilities = true;
															if(m_CapQueries[capQueryKey].HasReceivedEverything)
															{
																toDispose = m_CapQueries[capQueryKey];
																m_CapQueries.Remove(capQueryKey);
															}
														}
													}

													toDispose?.Dispose();
												}
												catch(Exception){}
											});
										}
										// A product reply sets the model name on every instance
										// registered for this key.
										if(parsedElement.Name.LocalName == "ndi_product" && parsedElement.Attribute("model_name") != null)
										{
											foreach(NDISourceModel ndiSrcModel in m_QueriesRequested[capQueryKey])
											{
												ndiSrcModel.NDIModelName = parsedElement.Attribute("model_name").Value;
											}

											Task.Delay(1000).ContinueWith((x) =>
											{
												try
												{
													CapabilitiesInfo toDispose = null;
													lock(m_CapQueryLock){
														if(m_CapQueries.ContainsKey(capQueryKey))
														{
															m_CapQueries[capQueryKey].HasReceivedNdiProductInfo = true;
															if(m_CapQueries[capQueryKey].HasReceivedEverything)
															{
																toDispose = m_CapQueries[capQueryKey];
																m_CapQueries.Remove(capQueryKey);
															}
														}
													}

													toDispose?.Dispose();
												}
												catch(Exception){}
											});
										}
									}catch
									{
										Utilities.FrameworkDebugOutput("UI Failed to parse NDI capabilities.");
									}
								}));
								// A 30-second cap: a query still in the map by then is removed and
								// disposed, whatever replies have arrived.
								Task.Delay(30000).ContinueWith(x =>
								{
									try
									{
										CapabilitiesInfo toDispose = null;
										lock(m_CapQueryLock){
											if(m_CapQueries.ContainsKey(capQueryKey))
											{
												toDispose = m_CapQueries[capQueryKey];
												m_CapQueries.Remove(capQueryKey);
											}
										}

										toDispose?.Dispose();
									}
									catch(Exception){}
								});
							}
						}
					});
				}
			}
		}


		/// <summary>
		/// An XML element to represent a source.
		/// </summary>
		public XElement ToXml()
		{
			var name = Label;
			var url = URL;

			// Returns null for any source that cannot be saved as a network entry: one with a
			// missing name or URL, a hardware input number of 0 or more, or one marked IsFollow or
			// IsDante.
			if (name == null || url == null || LocalHardwareInNumber >= 0 || IsFollow || IsDante)
			{
				return null;
			}

			return new XElement("ndi_source",
				new XAttribute("name", name),
				new XAttribute("url", url),
				new XAttribute("is_online", Online)
			);
		}
	}

	/// <summary>
	/// Holds one CapabilitiesQuery together with flags for the two replies it can deliver.
	/// </summary>
	public class CapabilitiesInfo : IDisposable
	{
		protected bool _disposed = false;

		public CapabilitiesInfo(Processing.Ndi.Interop.CapabilitiesQuery capabilitiesQuery)
		{
			CapabilitiesQuery = capabilitiesQuery;
			HasReceivedCapabilities = false;
			HasReceivedNdiProductInfo = false;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~CapabilitiesInfo()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Setting the query to null makes repeated Dispose calls, including the one from the
			// finalizer, do nothing.
			if(CapabilitiesQuery != null)
			{
				CapabilitiesQuery.Dispose();
				CapabilitiesQuery = null;
			}
		}

		public bool HasReceivedEverything
		{
			get
			{
				// True only when both the capabilities reply and the product reply have been
				// marked as received.
				return HasReceivedCapabilities && HasReceivedNdiProductInfo;
			}
		}

		public bool HasReceivedCapabilities { get; set; }
		public bool HasReceivedNdiProductInfo { get; set; }
		public Processing.Ndi.Interop.CapabilitiesQuery CapabilitiesQuery { get; set; }
	}
}
