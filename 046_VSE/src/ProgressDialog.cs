/*
 * Shows a WPF progress window that another process drives over a named communication point. The
 * window exposes Percent, Message and ProgressVisibility as dependency properties for its XAML to
 * bind to, and its constructor starts a ProgressDialogServer on "vseprogress:command". Messages
 * arrive on the server's thread as XML. Each recognised attribute of a "refresh" element is passed
 * to the window's dispatcher and applied on the UI thread. The Cancel button only raises a public
 * flag, which nothing in the window acts on or clears.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Net.Mime;
using System.Xml;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Styles;
using Components.UI.Controls;
using Framework.UI;
using System.Management;

namespace VSE
{
    public partial class ProgressDialog : Window
    {
        /// <summary>
        /// Set to true by CancelClick and never set back to false by this class, so once cancelled
        /// it stays cancelled.
        /// </summary>
        public bool cancel = false;

        /// <summary>
        /// Registered with no CLR wrapper and a null default, so it can only be reached through
        /// GetValue, SetValue or a binding.
        /// </summary>
        public static readonly DependencyProperty ParentProcessNameProperty = DependencyProperty.Register("ParentProcessName", typeof(string), typeof(ProgressDialog), new UIPropertyMetadata());
        
        public static readonly DependencyProperty PercentProperty = DependencyProperty.RegisterAttached("Percent", typeof(Double), typeof(ProgressDialog), new UIPropertyMetadata(Convert.ToDouble(0)));
        public Double Percent
        {
            set { this.SetValue(PercentProperty, value); }
            get { return Convert.ToDouble(GetValue(PercentProperty)); }
        }

        /// <summary>
        /// Keeps the default "Working..." until a refresh message carries a "message" attribute.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.RegisterAttached("Message", typeof(String), typeof(ProgressDialog), new UIPropertyMetadata("Working..."));
        public String Message
        {
            set { this.SetValue(MessageProperty, value); }
            get { return (String)GetValue(MessageProperty); }
        }

        /// <summary>
        /// Becomes Collapsed when a refresh message has hasprogress="false" and Visible when it has
        /// "true".
        /// </summary>
        public static readonly DependencyProperty ProgressVisibilityProperty = DependencyProperty.RegisterAttached("ProgressVisibility", typeof(Visibility), typeof(ProgressDialog), new UIPropertyMetadata(Visibility.Visible));
        public Visibility ProgressVisibility
        {
            set { this.SetValue(ProgressVisibilityProperty, value); }
            get { return (Visibility)GetValue(ProgressVisibilityProperty); }
        }

        ProgressDialogServer m_server;

        public ProgressDialog()
        {
            InitializeComponent();
            // The server is created together with the window, so messages can arrive before the
            // window has ever been shown.
            m_server = new ProgressDialogServer(this,"vseprogress:command");
        }

        private void CancelClick(Object sender, RoutedEventArgs e)
        {
            cancel = true;
        }
    }

    /// <summary>
    /// Receives XML messages on the communication point and applies them to the one ProgressDialog
    /// it was built with.
    /// </summary>
    public class ProgressDialogServer : FrameWork.Communication3.CLR.CommunicationsServerInterface
    {
        ProgressDialog m_dialog;
        FrameWork.Communication3.CLR.Server m_server;

        public ProgressDialogServer(ProgressDialog pd, String frameCommPoint)
        {
            m_dialog = pd;
            m_server = new FrameWork.Communication3.CLR.Server(frameCommPoint, this);
        }

        public override void ProcessXml(FrameWork.Communication3.CLR.Xml p_msg)
        {
            // Handles one message at a time. Each Dispatcher.Invoke below blocks until the UI
            // thread has run its delegate, so the lock is held until the whole update has been
            // applied.
            lock (this)
            {
                //This class is a bridge between C++ and xaml. All messages here must be passed as xml strings.
                //Each of the attributes of the 'refresh' XElement is used to update the properties of this dialog.
                //
                //To close this dialog, simply pass 'exit' with the attribute 'true'
                //To show this dialog, simply pass 'show' with the attribute 'true', passing 'false' will hide the dialog


                XElement messageElement = XElement.Parse(p_msg.GetDataString());
                // XElement.Parse throws out of this method on malformed XML, and well-formed
                // elements with any other name are ignored. Attributes are applied in a fixed
                // order: value, title, message, hasprogress, hascancel, show, exit. For example,
                // <refresh value="40" show="true" exit="true"/> sets Percent to 40, shows the
                // window and then closes it, all in one message.
                if (messageElement.Name == "refresh")
                {
                    if (messageElement.Attribute("value") != null)
                    {
                        double tempdub;
                        // TryParse uses the current culture, so whether "12.5" or "12,5" parses
                        // depends on the machine. A value that fails to parse, such as "abc",
                        // leaves Percent unchanged and raises nothing.
                        if (double.TryParse(messageElement.Attribute("value").Value.ToString(), out tempdub))
                        {
                            m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                                {
                                    m_dialog.Percent = tempdub;
                                }));
                        }
                    }
                    if (messageElement.Attribute("title") != null)
                    {
                        m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                // The attribute is read again inside the delegate, on the UI
                                // thread, from the captured element.
                                m_dialog.Title = messageElement.Attribute("title").Value.ToString();
                            }));
                    }
                    if (messageElement.Attribute("message") != null)
                    {
                        m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                        {
                            m_dialog.Message = messageElement.Attribute("message").Value.ToString();
                        }));
                    }
                    if (messageElement.Attribute("hasprogress") != null)
                    {
                        bool tempbool;
                        // bool.TryParse accepts only "true" or "false", in any letter case; any
                        // other text skips this attribute without error.
                        if (bool.TryParse(messageElement.Attribute("hasprogress").Value.ToString(), out tempbool))
                        {
                            m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                m_dialog.ProgressVisibility = tempbool ? Visibility.Visible : Visibility.Collapsed;
                            }));
                        }
                    }
                    if (messageElement.Attribute("hascancel") != null)
                    {
                        bool tempbool;
                        if (bool.TryParse(messageElement.Attribute("hascancel").Value.ToString(), out tempbool))
                        {
                            m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                // Hiding or showing the button does not change the cancel flag.
                                m_dialog.CancelButton.Visibility = tempbool ? Visibility.Visible : Visibility.Collapsed;
                            }));
                        }
                    }
                    if (messageElement.Attribute("show") != null)
                    {
                        bool tempbool;
                        if (bool.TryParse(messageElement.Attribute("show").Value.ToString(), out tempbool))
                        {
                            m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                if (tempbool)
                                {
                                    // Exceptions from Show, such as the one WPF raises after the
                                    // window has been closed, are swallowed so that a late show
                                    // request cannot break message handling.
                                    try
                                    {
                                        // ShowActivated makes the window take focus when Show
                                        // makes it appear.
                                        m_dialog.ShowActivated = true;
                                        m_dialog.Show();
                                    }
                                    catch { }
                                }
                                else
                                {
                                    try
                                    {
                                        // Hiding keeps the window alive, so a later show="true"
                                        // brings it back with its current values.
                                        m_dialog.Hide();
                                    }
                                    catch { }
                                }
                            }));
                        }
                    }

                    if (messageElement.Attribute("exit") != null)
                    {
                        bool tempbool;
                        if (bool.TryParse(messageElement.Attribute("exit").Value.ToString(), out tempbool))
                        {
                            m_dialog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                // exit="false" parses but does nothing. After Close, later show
                                // requests fail inside the try blocks above, so the window stays
                                // closed.
                                if (tempbool)
                                    m_dialog.Close();
                            }));
                        }
                    }
                }
            }
        }
    }
}
