/*
 * Tracks the genlock frame-lock state of up to two I/O cards from XML notifications, and forwards
 * those notifications to the UI notification system. The constructor registers this object with an
 * XmlCommunicationServer on a response channel. It then reads the card count and the per-card
 * output counts from the local machine registry. ReceiveXml filters each incoming "notification"
 * element, posts its message depending on Can_notify and the priority, and updates per-card lock
 * flags. Those flags decide IsGenlockFrameLocked and raise ExtIOGenlockFrameLockedChanged. Dispose
 * releases the server.
 */
using System;
using Microsoft.Win32;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using Components.UI.VideoControls;
using Components.UI.Config;

using Modules2.Replay.WPF;
namespace Components.UI.Ext
{
    public class ExtIONotificationServer : IXmlMessageReceiver, IDisposable
    {
        /// <summary>
        /// Raised by ReceiveXml every time it assigns IsGenlockFrameLocked, even when the new value
        /// equals the old one, so handlers should read the property rather than assume a
        /// transition.
        /// </summary>
        public event EventHandler ExtIOGenlockFrameLockedChanged;

        /// <summary>
        /// When false, only ERROR-level notifications are posted; genlock tracking in ReceiveXml
        /// runs regardless of this flag.
        /// </summary>
        public bool Can_notify = false;

        private XmlCommunicationServer _XmlServer = null;
        private bool _Disposed = false;
        /// <summary>
        /// Card count from the registry; 0 means ReceiveXml skips all genlock handling.
        /// </summary>
        private int m_num_matrox_cards = 0;
        /// <summary>
        /// Output counts per card; a card with zero outputs never becomes locked, since the WARNING
        /// branch checks these before setting a lock flag.
        /// </summary>
        private int m_num_outputs_card_a = 0, m_num_outputs_card_b = 0;
        private bool m_matrox_card_a_locked = false, m_matrox_card_b_locked = false;
        private bool _IsGenlockFrameLocked = false;

        public ExtIONotificationServer()
        {
            // Passing this as the receiver is what routes incoming messages to ReceiveXml.
            _XmlServer = new XmlCommunicationServer(this, "UI|ext_io:response", false);

            try
            {
                // Opened read-only; if the key is absent, every count stays 0 and no card is
                // tracked.
                RegistryKey mx_key = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version\\", false);
                if (mx_key != null)
                {
                    // GetValue returns object, and "as int?" turns a missing or non-integer value
                    // into null, which then falls back to 0.
                    m_num_matrox_cards = (mx_key.GetValue("no_io_cards_mat", 0) as int? ?? 0);
                    // With no stored count, a connect product number containing the checked marker
                    // text implies a single card.
                    if (m_num_matrox_cards == 0)
                    {
                        string conn1_prod = (mx_key.GetValue("product_number_zennonia_connect1") as string);
                        if (!string.IsNullOrEmpty(conn1_prod) && conn1_prod.Contains("TETRA"))
                        {
                            m_num_matrox_cards = 1;
                        }
                    }
                    if (m_num_matrox_cards > 0)
                    {
                        // Output counts are read only for cards that exist: card A when there is
                        // at least one card, card B only when there are two or more.
                        m_num_outputs_card_a = (mx_key.GetValue("num_outputs_card_0") as int? ?? 0);
                    }
                    if (m_num_matrox_cards > 1)
                    {
                        m_num_outputs_card_b = (mx_key.GetValue("num_outputs_card_1") as int? ?? 0);
                    }
                }
            }
            catch { }
        }

        ~ExtIONotificationServer()
        {
            // The finalizer passes false, so the managed server is not touched from the finalizer
            // thread.
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (_XmlServer != null)
                    {
                        _XmlServer.Dispose();
                        _XmlServer = null;
                    }
                }

                _Disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// The setter raises no event; ReceiveXml raises ExtIOGenlockFrameLockedChanged itself
        /// after assigning.
        /// </summary>
        public bool IsGenlockFrameLocked
        {
            get { return _IsGenlockFrameLocked; }
            set
            {
                _IsGenlockFrameLocked = value;
            }
        }

        /// <summary>
        /// Ignores null elements, elements not named "notification", and messages that are empty;
        /// any exception while handling is swallowed.
        /// </summary>
        public void ReceiveXml(XElement xml)
        {
            try
            {
                if (xml != null)
                {
                    if (xml.Name == "notification")
                    {
                        // handle notification - set some flag, and if it's unlocked, send notification message
                        string msg = (string)xml.Attribute("message");

                        if (string.IsNullOrEmpty(msg))
                        {
                            return;
                        }

                        PriorityLevel pri;
                        // The level attribute is parsed case-insensitively; a missing or unknown
                        // level becomes WARNING, which the genlock logic below treats as a lock.
                        if (!(Enum.TryParse((string)xml.Attribute("level") ?? "", true, out pri)))
                        {
                            pri = PriorityLevel.WARNING;
                        }

                        // Card B is detected by a case-sensitive substring; every other message is
                        // attributed to card A.
                        bool matrox_card_b = msg.Contains("card B");
                        // True only when there are two or more cards and both have outputs; this
                        // chooses between the both-locked and any-locked rules below.
                        bool two_matrox_cards = (m_num_matrox_cards > 1 && m_num_outputs_card_a > 0 && m_num_outputs_card_b > 0);

                        // for matrox b errors on systems with only one card, don't send notifications - this is a way to clear out error states on those servers
                        if (!matrox_card_b || m_num_matrox_cards > 1)
                        {
                            // Example: with Can_notify false, a WARNING is dropped but an ERROR is
                            // still posted.
                            if (Can_notify || pri == PriorityLevel.ERROR)
                            {
                                NotificationSystem.Instance.AddMessage(msg, pri);
                            }
                        }

                        // Only messages mentioning Genlock on a machine with at least one card
                        // change lock state.
                        if (msg.Contains("Genlock") && m_num_matrox_cards > 0)
                        {
                            // Genlock state
                            if (pri == PriorityLevel.INFORMATIONAL || pri == PriorityLevel.ERROR)
                            {
                                // unlocked only on two matrox cards when the unlock is on card a or on other servers
                                // when the lock is on card a only and we receive an unlock on card b
                                if (m_num_matrox_cards == 2 || !matrox_card_b)
                                {
                                    // Example: on a one-card machine, an ERROR for card B skips
                                    // this and only clears the card B flag, so the overall state
                                    // stays locked.
                                    IsGenlockFrameLocked = false;
                                    if (ExtIOGenlockFrameLockedChanged != null)
                                    {
                                        ExtIOGenlockFrameLockedChanged(this, EventArgs.Empty);
                                    }
                                }

                                // set card unlocked
                                if (matrox_card_b)
                                {
                                    m_matrox_card_b_locked = false;
                                }
                                else
                                {
                                    m_matrox_card_a_locked = false;
                                }
                            }
                            else if (pri == PriorityLevel.WARNING)
                            {
                                // set card locked
                                if (matrox_card_b && m_num_outputs_card_b > 0 && m_num_matrox_cards > 1)
                                {
                                    m_matrox_card_b_locked = true;
                                }
                                else if (m_num_outputs_card_a > 0)
                                {
                                    m_matrox_card_a_locked = true;
                                }

                                // locked with 2 cards when both cards are locked
                                if (two_matrox_cards)
                                {
                                    // Example: WARNING for A, then WARNING for B; the event fires
                                    // only on the second, once both flags are true.
                                    if (m_matrox_card_a_locked && m_matrox_card_b_locked)
                                    {
                                        IsGenlockFrameLocked = true;
                                        if (ExtIOGenlockFrameLockedChanged != null)
                                        {
                                            ExtIOGenlockFrameLockedChanged(this, EventArgs.Empty);
                                        }
                                    }
                                }
                                else   // otherwise locked when any card is locked
                                {
                                    // On single-card setups, or when one card has no outputs,
                                    // either flag suffices.
                                    if (m_matrox_card_a_locked || m_matrox_card_b_locked)
                                    {
                                        IsGenlockFrameLocked = true;
                                        if (ExtIOGenlockFrameLockedChanged != null)
                                        {
                                            ExtIOGenlockFrameLockedChanged(this, EventArgs.Empty);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
