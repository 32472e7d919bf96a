/*
 * Represents a selectable switcher source that belongs to a bus, a column or neither, with a
 * bindable display name and enabled flag. InternalName resolves to the bus's internal name, else
 * the column's id, else the display name.
 */
namespace Components.UI.Switcher
{
    using System.Windows;

    public class Source : DependencyObject
	{
		/// <summary>
		/// The name of the external output entry that carries nothing (031's NoneSourceModel),
		/// which a disabled output is set to.
		/// </summary>
		public const string CLEAN_SOURCE_NAME = "None";

		public Source (Bus bus, string display_name, bool clean)
		{
			m_Bus = bus;
			m_Column = null;
			DisplayName = display_name;
			m_Clean = clean;
		}

        /// <summary>
        /// Unlike the three-argument form, this leaves Clean false.
        /// </summary>
        public Source(Bus bus, string display_name)
        {
            m_Bus = bus;
            m_Column = null;
            DisplayName = display_name;
        }

		public Source (Column column, string display_name)
		{
			m_Bus = null;
			m_Column = column;
			DisplayName = display_name;
		}

		public Source (string display_name)
		{
			m_Bus = null;
			m_Column = null;
			DisplayName = display_name;
		}

		public Bus Bus
		{
			get { return m_Bus; }
		}

		public Column Column
		{
			get { return m_Column; }
		}

		public string InternalName
		{
			get
			{
				return m_Bus != null ? m_Bus.InternalName : (m_Column != null ? m_Column.Id : DisplayName);
			}
		}

		public bool Clean
		{
			get { return m_Clean; }
		}

		/// <summary>
		/// A plain field rather than a dependency property, so setting it raises no change
		/// notification.
		/// </summary>
		public bool MEClean
		{
			get { return m_MEClean; }
			set
			{
				if (m_MEClean != value)
				{
					m_MEClean = value;
				}
			}
		}

		public object Tag { get; set; }

		public string DisplayName
		{
			get { return (string)GetValue (DisplayNameProperty); }
			set { SetValue (DisplayNameProperty, value); }
		}
		
		/// <summary>
		/// The default is "", and Enabled's default is true; these are what a Source reports before
		/// either is set.
		/// </summary>
		public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register ("DisplayName", typeof (string), typeof (Source), new PropertyMetadata (""));
		
		public bool Enabled
		{
			get { return (bool)GetValue (EnabledProperty); }
			set { SetValue (EnabledProperty, value); }
		}
		
		public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register ("Enabled", typeof (bool), typeof (Source), new PropertyMetadata (true));
		
		public int? OutputIndex { get; set; }

		private Bus m_Bus;
		private Column m_Column;
		private bool m_Clean;
		private bool m_MEClean;
	}
}
