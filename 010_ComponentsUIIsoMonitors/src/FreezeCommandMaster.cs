/*
 * Holds one list of per-input frozen flags, indexed by physical input number, and three commands
 * that change it: freeze, make live, and toggle. Each command takes an input index, pads the list
 * with false up to that index, updates the flag, and sends the full list as an XML switcher update
 * to the command server given at construction. It then raises a change for Frozen_State_Collection
 * so bindings that read the list through converters refresh.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using FrameWork.Communication3.CLR;
using System.ComponentModel;
namespace Components.UI.IsoMonitors
{
	public class FreezeCommandMaster : INotifyPropertyChanged
	{
		#region Freeze Input Command
		public Freeze_Input_Command FreezeInputCommand { get; set; }

		private ObservableCollection<bool> m_frozen_list;
		/// <summary>
		/// The setter discards its value, so the list created in the constructor is the only one
		/// ever exposed.
		/// </summary>
		public ObservableCollection<bool> Frozen_State_Collection
		{
			get
			{
				return(m_frozen_list);
			}
			set {  }
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		#endregion
		#region FreezeInputCommand

		/// <summary>
		/// Sets one input to frozen; nested so it can reach the parent's private list and
		/// notification method.
		/// </summary>
		public class Freeze_Input_Command : ICommand
		{

			public event EventHandler CanExecuteChanged;
			void changed(object sender, EventArgs e) { }

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				var str = parameter as string;
				if(!String.IsNullOrEmpty(str))
				{
					var index = Convert.ToInt32(str);
					// Padding makes any index valid, e.g. index 3 on an empty list adds four false
					// entries before the check.
					while(index>= m_parent.m_frozen_list.Count)
					{
						m_parent.m_frozen_list.Add(false);
					}
					// Only a change of state is sent to the switcher; an already frozen input
					// causes no message but still raises the notification below.
					if ( ! m_parent.m_frozen_list[index] ) // It was not frozen previously
					{
						m_parent.m_frozen_list.RemoveAt(index);
						var freeze = true;
						m_parent.m_frozen_list.Insert(index, freeze);
						// Communicate
						var xml_string = "<switcher_update><inputs>";
						// Every entry is written, not only the changed one, e.g. flags [false,
						// true] produce inputs 0 and 1 with frozen "false" and "true".
						for(int iter=0; iter<m_parent.m_frozen_list.Count; iter++)
						{
							xml_string += "<physical_input physical_input_number=\""+ iter.ToString()
								+ "\" frozen=\"" + m_parent.m_frozen_list[iter].ToString().ToLower() + "\"/>";
						}
						xml_string += "</inputs></switcher_update>";

						var xml_cmd = new FrameWork.Communication3.CLR.Xml(xml_string);
						// The server name comes from the constructor; the parameterless parent
						// constructor supplies an empty string.
						xml_cmd.Send(m_output_command_server);

					}
					m_parent.NotifyPropertyChanged("Frozen_State_Collection");
				}
			}

            public Freeze_Input_Command(FreezeCommandMaster parent, string OutputCommandServer)
			{
				CanExecuteChanged = (changed);
				m_output_command_server = OutputCommandServer;
				m_parent = parent;
			}
		private string m_output_command_server;
		private FreezeCommandMaster m_parent;
		}


		#endregion
		#region LIVE Input Command
		public Live_Input_Command LiveInputCommand { get; set; }

		/// <summary>
		/// Sets one input to live, mirroring the freeze command with the opposite condition and
		/// value.
		/// </summary>
		public class Live_Input_Command : ICommand
		{
			public Live_Input_Command(FreezeCommandMaster parent, string OutputCommandServer)
			{
				// The static field keeps the most recently constructed instance, which the static
				// getter below returns to callers without a parent reference.
				this_instance = this;
				CanExecuteChanged = (changed);
				m_output_command_server = OutputCommandServer;
				m_parent = parent;
			}
			public static Live_Input_Command GetLiveInputCommandInstance()
			{
				return (this_instance);
			}
			private static Live_Input_Command this_instance;
			public event EventHandler CanExecuteChanged;
			void changed(object sender, EventArgs e) { }
			private string m_output_command_server;
			private FreezeCommandMaster m_parent;
			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				var str = parameter as string;
				if (!String.IsNullOrEmpty(str))
				{
					var index = Convert.ToInt32(str);
					while (index >= m_parent.m_frozen_list.Count)
					{
						m_parent.m_frozen_list.Add(false);
					}
					// Messages are sent only when the input was frozen before.
					if (m_parent.m_frozen_list[index]) // It was frozen previously
					{
						m_parent.m_frozen_list.RemoveAt(index);
						var freeze = false;
						m_parent.m_frozen_list.Insert(index, freeze);
						// Communicate
						var xml_string = "<switcher_update><inputs>";
						for (int iter = 0; iter < m_parent.m_frozen_list.Count; iter++)
						{
							xml_string += "<physical_input physical_input_number=\"" + iter.ToString()
								+ "\" frozen=\"" + m_parent.m_frozen_list[iter].ToString().ToLower() + "\"/>";
						}
						xml_string += "</inputs></switcher_update>";

						var xml_cmd = new FrameWork.Communication3.CLR.Xml(xml_string);
						xml_cmd.Send(m_output_command_server);
					}
					m_parent.NotifyPropertyChanged("Frozen_State_Collection");
				}
			}
		}

		#endregion
		#region Inverse
		public Toggle_Freeze_Live_Input_Command Toggle_Freeze_Live_Input { get; set; }
		/// <summary>
		/// Flips one input's flag and sends the update every time, unlike the two commands above.
		/// </summary>
		public class Toggle_Freeze_Live_Input_Command : ICommand
		{
			public event EventHandler CanExecuteChanged;
			void changed(object sender, EventArgs e) { }
			private string m_output_command_server;
			private FreezeCommandMaster m_parent;
			public bool CanExecute(object parameter)
			{
				return true;
			}
			public Toggle_Freeze_Live_Input_Command(FreezeCommandMaster parent, string OutputCommandServer)
			{
				this_instance = this;
				CanExecuteChanged = (changed);
				m_output_command_server = OutputCommandServer;
				m_parent = parent;
			}
			public static Toggle_Freeze_Live_Input_Command GetLiveInputCommandInstance()
			{
				return (this_instance);
			}
			private static Toggle_Freeze_Live_Input_Command this_instance;

			public void Execute(object parameter)
			{
				int index = -1;
				// Accepts a numeric string or a boxed int; any other parameter type fails the
				// cast.
				if (parameter.GetType() == typeof(string))
					index = Convert.ToInt32(parameter as string);
				else
					index = (int)parameter;
				while (index >= m_parent.m_frozen_list.Count)
				{
					m_parent.m_frozen_list.Add(false);
				}

				// The new value is read before removal, so e.g. a true at index 2 becomes false at
				// the same index.
				var freeze = !m_parent.m_frozen_list[index];
				m_parent.m_frozen_list.RemoveAt(index);
				m_parent.m_frozen_list.Insert(index, freeze);

				var xml_string = "<switcher_update><inputs>";
				for (int iter = 0; iter < m_parent.m_frozen_list.Count; iter++)
				{
					xml_string += "<physical_input physical_input_number=\"" + iter.ToString()
						+ "\" frozen=\"" + m_parent.m_frozen_list[iter].ToString().ToLower() + "\"/>";
				}
				xml_string += "</inputs></switcher_update>";

				var xml_cmd = new FrameWork.Communication3.CLR.Xml(xml_string);
				xml_cmd.Send(m_output_command_server);

				m_parent.NotifyPropertyChanged("Frozen_State_Collection");
			}
		}
		#endregion
		/// <summary>
		/// Creates the commands before the list; they only touch the list when executed, so this
		/// order is harmless.
		/// </summary>
		public FreezeCommandMaster()
		{
			FreezeInputCommand = new Freeze_Input_Command(this, "");
			LiveInputCommand = new Live_Input_Command(this, "");
			Toggle_Freeze_Live_Input = new Toggle_Freeze_Live_Input_Command(this, "");
			this.m_frozen_list = new ObservableCollection<bool>();
		}
		public FreezeCommandMaster(string OutputCommandServer)
		{
			FreezeInputCommand = new Freeze_Input_Command(this, OutputCommandServer);
			LiveInputCommand = new Live_Input_Command(this, OutputCommandServer);
			Toggle_Freeze_Live_Input = new Toggle_Freeze_Live_Input_Command(this, OutputCommandServer);
			this.m_frozen_list = new ObservableCollection<bool>();
		}

	}
}
