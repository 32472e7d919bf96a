/*
 * Parses each XML text message from a control surface and applies it to the surface object that
 * the NDItoSurfaceConnection returns for its id. Init messages drive a handshake: surface_mapping
 * is held until setup and surface_config have both been seen, and surface_config is accepted at
 * most once per time window, followed by the held mapping, the configuration and a delayed
 * connected notice. Connect, button, analog, rotary and ack messages update connection state,
 * input and heartbeat time. File transfer messages go to a FlexDual's media handler. The
 * application's Exit event stops all further processing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using FrameWork.Win32Utilities;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using Framework.UI;
using System.Threading;
using System.Windows.Threading;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Per-surface state lives on the IFlexCS objects; this instance holds only the two deferred
    /// actions and the exit flag, shared by every surface it processes.
    /// </summary>
    public class ProcessIncomingMsgs : IDisposable
    {
        #region COMPONENTS
        // Elements
        private static readonly string msg = "msg";
        /// <summary>
        /// These names are compared with element and attribute names in incoming XML, so changing
        /// one changes which messages are recognised.
        /// </summary>
        private static readonly string type = "type";
        private static readonly string buttons = "buttons";

        // Attributes
        private static readonly string surface_id = "surface_id";

        private static readonly string surface_name = "surface_name";
        private static readonly string surface_type = "surface_type";
        private static readonly string surface_ip = "surface_ip";
        private static readonly string surface_version = "surface_version";

        private static readonly string surface_init = "surface_init";
        private static readonly string product_name = "product_name";
        private static readonly string name = "name";
        private static readonly string surface_mapping = "surface_mapping";
        private static readonly string surface_config = "surface_config";
        private static readonly string connect = "connect";
        private static readonly string connect_state = "connect_state";
        private static readonly string state = "state";
        private static readonly string button = "button";
        private static readonly string index = "index";
        private static readonly string pressed = "pressed";
        private static readonly string duration = "duration";
        private static readonly string analog = "analog";
        private static readonly string data = "data";
        private static readonly string rotary = "rotary";
        #endregion
        #region VARIABLES
        /// <summary>
        /// Delay in milliseconds before a connected state is shown; as an Int16 it cannot exceed
        /// 32767.
        /// </summary>
        private const Int16 _connectionStatusDelayTimer = 5555;
        /// <summary>
        /// Static, so the config time check is serialized across every instance and every surface.
        /// </summary>
        private static object lockCheckConfigTimeLimit = new Object();
        /// <summary>
        /// Compared with the seconds component of the elapsed time in
        /// CheckIfConfigSentAlreadyWithingTimeLimit, together with its minutes component.
        /// </summary>
        private const int _configcalledtimelimitInSeconds = 15;
        private bool isDisposed = false;
        /// <summary>
        /// Set from the application's Exit event; once true, every later message is dropped before
        /// parsing.
        /// </summary>
        private bool _exiting;
        #endregion
        #region OBJECTS
        private NDItoSurfaceConnection _ndiSurCon;
        /// <summary>
        /// Created once in the constructor and disposed in Dispose.
        /// </summary>
        private DeferAction<IFlexCS, bool> _throttleConnectionStatusNotification;
        /// <summary>
        /// Created lazily on the first flex_drives message from a FlexDual.
        /// </summary>
        private DeferAction<FlexDual, XElement> _throttleFlexMediaInfo;
        #endregion
        #region CLASS_CONSTRUCTORS
        public ProcessIncomingMsgs(NDItoSurfaceConnection ndiSurCon)
        {
            _ndiSurCon = ndiSurCon;

            // In this class only the connected case is passed to this action; a disconnect from a
            // connect message is shown directly instead.
            _throttleConnectionStatusNotification = new DeferAction<IFlexCS, bool>(
                (IncFlexCS, Connected) =>
                {
                    if (Connected)
                    {
                        IncFlexCS.ShowFlexSurfaceConnected();

                        if (IncFlexCS.SurfaceManuallyDisconnected)
                            IncFlexCS.SurfaceManuallyDisconnected = false; // done to cater for  an event that has happened during disconnection 
                    }
                    else
                    {
                        IncFlexCS.ShowFlexSurfaceDisConnected();
                    }
                }, DispatcherPriority.Normal, false);

            // Application.Current must exist when this object is constructed, or this line throws.
            Application.Current.Exit += Current_Exit;
        }
        #endregion
        #region FIELD CHANGED EVENT HANDLERS
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            _exiting = true;
        }
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Malformed input does not escape: parse errors, missing attributes and failed conversions
        /// are caught below and logged, and the rest of that message is skipped.
        /// </summary>
        public bool ProcessIncomingMessage(string message)
        {
            bool status = false;

            if (string.IsNullOrEmpty(message))
                return status; //Message is empty and should not be processed as it will throw an exception

            try
            {
                if (_exiting)
                    return false;
                XElement xeIncMsg = XElement.Parse(message);
                IFlexCS iflexcs = null;
                // The lookups short-circuit: if surface_name or surface_type is missing, the id is
                // passed with empty name and type, and if surface_id itself is missing, the id
                // passed is whatever the lookup left in Flexsurfaceid.
                if (xeIncMsg.TryGetValueFromAttribute(surface_id, out string Flexsurfaceid) && xeIncMsg.TryGetValueFromAttribute(surface_name,
                out string Flexsurfacename) && xeIncMsg.TryGetValueFromAttribute(surface_type, out string Flexsurfacetype))
                    iflexcs = _ndiSurCon.GetFlexCSByID(Flexsurfaceid, Flexsurfacename, Flexsurfacetype);
                else
                    iflexcs = _ndiSurCon.GetFlexCSByID(Flexsurfaceid, "", "");

                // Messages from surfaces the connection does not return are ignored.
                if (iflexcs == null)
                    return false;

                // Ip and version are written only when the message carries them and they differ,
                // so the debug log records changes only.
                if (xeIncMsg.TryGetValueFromAttribute(surface_ip, out string SurfIp) && iflexcs.SurfaceIp.FastNotEquals(SurfIp))
                {
                    iflexcs.SurfaceIp = SurfIp;

                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Ip"}:{iflexcs.SurfaceIp}", "FlexCS");
                }

                if (xeIncMsg.TryGetValueFromAttribute(surface_version, out string SurfVersion) && iflexcs.SurfaceVersion.FastNotEquals(SurfVersion))
                {
                    iflexcs.SurfaceVersion = SurfVersion;

                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Version"}:{iflexcs.SurfaceVersion}", "FlexCS");
                }

                // Runs before any message-specific handling, so the first message of any kind
                // prepares the surface; the surface_mapping branch below reads
                // HasPerformedSetupConfig to decide whether a mapping must wait.
                if (!iflexcs.HasTCFlexSetConfigPath)
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Preparing to set Config"}", "FlexCS");
                    iflexcs.SetupConfig(iflexcs); // prepare iflexcs for full dispatch to surface. It contains color data and fonts needed by flex
                    iflexcs.HasPerformedSetupConfig = true; // confirms to DelayConnectionNotification that it is safe to call Surface Config
                }

                Trace.WriteLineIf(NxGenCS.PrintIncMessages, xeIncMsg, "---> Incoming");

                // Children of surface_init are handled in document order, which matters: a
                // surface_mapping child that comes before surface_config is held, then applied
                // when surface_config is reached.
                if (xeIncMsg.Name.LocalName == surface_init)
                {
                    // extract sub elems
                    var subElems = xeIncMsg.Elements();
                    foreach (var ele in subElems)
                    {
                        if (ele.Name.LocalName == product_name)
                        {
                            // The product type is lowercased before comparison. SendProductToFlex
                            // set here makes SurfaceConfig send the product name and clear the
                            // flag. A missing name attribute throws, and the outer catch then
                            // skips the remaining children.
                            var productValue = FrameWork.Versions.CLR.Access.ProductType();
                            iflexcs.FlexCSConnectedTo = ele.Attribute(name).Value;
                            // check if app is different from Flex app
                            if (productValue.ToString().ToLower().FastNotEquals(ele.Attribute(name).Value, true))
                                iflexcs.SendProductToFlex = true;
                            else
                                iflexcs.SendProductToFlex = false;

                            //-// notify
                            Trace.WriteLine(iflexcs.FlexCSConnectedTo, "FlexCS connected to");

                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Product Name Received"}:{iflexcs.FlexCSConnectedTo}", "FlexCS");
                        }
                        else if (xeIncMsg.Name.LocalName == connect)
                        {
                            // no sub elements, skipping
                        }
                        else if (ele.Name.LocalName == surface_mapping)
                        {
                            iflexcs.HasReceivedSurfaceMapping = true;

                            // Example: on a first init message with mapping before config,
                            // HasReceivedSurfaceConfig is still false, so the mapping is copied
                            // into SurfaceMappingOnHold and applied later by the surface_config
                            // branch.
                            if (!iflexcs.HasPerformedSetupConfig || !iflexcs.HasReceivedSurfaceConfig)
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Mapping On Hold"}", "FlexCS");
                                // A copy is stored so the held element does not depend on this
                                // message's tree.
                                iflexcs.SurfaceMappingOnHold = new XElement(ele);
                            }
                            else
                            {
                                iflexcs.SurfaceMappingOnHold = null;
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Mapping Called"}", "FlexCS");
                                SurfaceMappings(iflexcs, ele);
                            }
                        }
                        else if (ele.Name.LocalName == surface_config)
                        {
                            iflexcs.HasReceivedSurfaceConfig = true;

                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Config Received"}", "FlexCS");

                            // Nothing below runs unless the time check allows the config; a repeat
                            // within the window only sets HasReceivedSurfaceConfig.
                            if (CheckIfConfigSentAlreadyWithingTimeLimit(xeIncMsg, iflexcs))
                            {
                                // A mapping held earlier is applied before SurfaceConfig runs; a
                                // mapping that was applied directly leaves nothing to apply here
                                // unless one was held before.
                                if (iflexcs.SurfaceMappingOnHold != null && iflexcs.SurfaceMappingOnHold.HasElements)
                                {
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Mapping Hold Called"}", "FlexCS");
                                    SurfaceMappings(iflexcs, iflexcs.SurfaceMappingOnHold);
                                }

                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Config Called"}", "FlexCS");
                                SurfaceConfig(iflexcs, ele);

                                // Connected state is shown through the deferred action, with a
                                // 5555 ms delay passed to Defer.
                                DelayConnectionNotification(iflexcs, true);
                            }
                        }
                    }
                }
                else if (xeIncMsg.Name.LocalName == connect)
                {
                    // A connect message without connect_state is ignored. The state attribute is
                    // read with the XAttribute bool conversion, which throws when the attribute is
                    // missing or not a boolean value.
                    var elecs = xeIncMsg.Element(connect_state);
                    if (elecs != null)
                    {
                        if ((bool)elecs.Attribute(state))
                        {
                            // Reconnecting after a manual disconnect also stamps the incoming
                            // heartbeat time.
                            if (iflexcs.SurfaceManuallyDisconnected)
                                SetIncHeartPulse(iflexcs);

                            iflexcs.SurfaceManuallyDisconnected = false;
                            DelayConnectionNotification(iflexcs, true);
                        }
                        else
                        {
                            // Disconnection is shown at once, unlike connection, and the flag
                            // makes the next connected state refresh the heartbeat time.
                            iflexcs.ShowFlexSurfaceDisConnected();
                            iflexcs.SurfaceManuallyDisconnected = true;
                        }
                    }
                }
                else if (xeIncMsg.Name.LocalName == surface_mapping)
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"Surface Mapping Received"}", "FlexCS");
                    // A standalone surface_mapping message is applied directly, without the hold
                    // check used inside surface_init.
                    SurfaceMappings(iflexcs, xeIncMsg);
                }
                else if (xeIncMsg.Name.LocalName == surface_config)
                {
                    // Should not appear here as its processed in surface_init section
                    AbstractFlex.DebuggerBreak();
                }
                else
                {
                    // For any other root, a buttons child is checked first. Only when it is absent
                    // is the root name compared with flex_drives and the transfer names, so any
                    // such root that carries buttons is treated as button input.
                    var buttons_el = xeIncMsg.Element(buttons);
                    if (buttons_el != null)
                    {
                        var msgs = buttons_el.Elements(msg);
                        foreach (var mesg in msgs)
                        {
                            // ----------- buttons
                            if (mesg.Attribute(type).Value == button)
                            {
                                // Index and pressed are required: a missing index element throws
                                // in the int cast. bool.Parse accepts only true or false in any
                                // letter case, so a value such as 1 throws, and the outer catch
                                // drops the rest of the message.
                                int ind = (int)mesg.Element(index);
                                bool prssd = bool.Parse(mesg.Element(pressed).Value);
                                // Example: a duration of 1,250.5 parses to 1250.5; text that fails
                                // to parse leaves 0.
                                double dur = 0;
                                if (mesg.Element(duration) != null)
                                {
                                    // Duration is optional and stays zero when absent or not
                                    // parseable; it is read with the invariant culture's number
                                    // format.
                                    Double.TryParse(mesg.Element(duration).Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dur);
                                }
                                iflexcs.ButtonCSChanged(ind, prssd, dur);
                            }
                        }
                    }

                    else if ((xeIncMsg.Name.LocalName == "flex_drives"))
                    {
                        var ipFlexDual = iflexcs as FlexDual;

                        if (ipFlexDual != null)
                        {
                            // Built on first use and then reused, so drive lists from every
                            // FlexDual go through one deferred action.
                            if(_throttleFlexMediaInfo == null)
                                _throttleFlexMediaInfo = new DeferAction<FlexDual, XElement>( (flexDual, xe) => {
                                    flexDual.TheMediaHandler.AttachedUSBsXML = xe;
                                }, DispatcherPriority.Normal, false);

                            // Each flex_drives message passes a copy of itself, to be stored in
                            // AttachedUSBsXML, through the deferred action with a 99.9 ms delay.
                            _throttleFlexMediaInfo.Defer(TimeSpan.FromMilliseconds(99.9), ipFlexDual, new XElement(xeIncMsg));
                        }                        
                    }
                    else if ((xeIncMsg.Name.LocalName == "transfer_start"))
                    {
                        var ipFlexDual = iflexcs as FlexDual;
                        if (ipFlexDual != null)
                        {
                            string filename = xeIncMsg.Attribute("name").Value;
                            // The size, blocks and block_size casts throw when an attribute is
                            // missing or not numeric, and the outer catch logs it.
                            long slotsize = (long)xeIncMsg.Attribute("size");
                            int blocks = (int)xeIncMsg.Attribute("blocks");
                            int blocksize = (int)xeIncMsg.Attribute("block_size");
                            Trace.WriteLine($"{filename}:{slotsize}:{blocks}:{blocksize}", "transfer_start");
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"GETFILE"}:{DateTime.Now}:{filename}:{slotsize}:{blocks}:{(blocksize).ToSize(ControlsHelper.SizeUnits.KB,"0")}:{DateTime.Now}", "FlexCS");
                            try
                            {
                                // The task is not awaited, so only an exception thrown as the call
                                // starts reaches the handlers below; a fault stored in the
                                // returned task does not.
                                MediaHandler.BuildFileBlockSequence(ipFlexDual, filename, slotsize, blocks, blocksize).ConfigureAwait(false); //we don't need to wait for task to finish
                            }
                            catch (OperationCanceledException ex) when (ex.CancellationToken == ipFlexDual.TheMediaHandler.Cts.Token)
                            {
                                // Reached only for cancellations tied to the media handler's own
                                // token; every other exception goes to the next handler, and both
                                // only trace the message.
                                Trace.WriteLine(ex.Message);
                            }
                            catch(Exception ex)
                            {
                                Trace.WriteLine(ex.Message);
                            }
                        }
                    }
                    else if ((xeIncMsg.Name.LocalName == "transfer_data"))
                    {
                        var ipFlexDual = iflexcs as FlexDual;
                        if (ipFlexDual != null)
                        {
                            int block = (int)xeIncMsg.Attribute("block");
                            string data = xeIncMsg.Attribute("data").Value;
                            // Each block is queued as a number and text pair in arrival order; no
                            // ordering or duplicate check happens here.
                            ipFlexDual.TheMediaHandler.XmlBlocks.Add((block, data));
                        }
                    }
                    else if ((xeIncMsg.Name.LocalName == "transfer_failed"))
                    {
                        // Failure notices are only logged, and only for FlexDual surfaces whose
                        // message has a message attribute.
                        if (iflexcs as FlexDual != null && xeIncMsg.IsXAttributeExistAndNotNull("message"))
                        {
                            string failMessage = xeIncMsg.Attribute("message").Value;
                            if (failMessage != null)
                            {
                                Trace.WriteLine($"{failMessage}", "transfer_failed");
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{failMessage}", "FlexCS");
                            }
                        }
                    }
                    else
                    {
                        // Analog, rotary and ack entries may be mixed in one message and are
                        // handled in document order. Other types are skipped, but an entry without
                        // a type attribute throws.
                        var msgs = xeIncMsg.Elements(msg);
                        foreach (var mesg in msgs)
                        {
                            // ----------- analog
                            if (mesg.Attribute(type).Value == analog)
                            {
                                int ind = (int)mesg.Element(index);
                                // Analog data is parsed with the invariant culture's number format.
                                var dat = Convert.ToDouble(mesg.Element(data).Value, CultureInfo.InvariantCulture);
                                iflexcs.AnalogChanged(ind, dat);
                            }

                            // ----------- rotary
                            else if (mesg.Attribute(type).Value == rotary)
                            {
                                int ind = (int)mesg.Element(index);
                                // Rotary data is hexadecimal: ff gives 255, and FFFFFFFF gives -1
                                // because base-16 Convert.ToInt32 reads all 32 bits as two's
                                // complement.
                                int dat = Convert.ToInt32(mesg.Element(data).Value, 16);

                                iflexcs.RotaryChanged(ind, dat);
                            }
                            // -------------acknowledgement
                            else if (mesg.Attribute("type").Value == "ack")
                            {
                                // An ack only refreshes the surface's incoming heartbeat time.
                                SetIncHeartPulse(iflexcs);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the inner message when there is one, and are not
                // rethrown.
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ProcessIncomingMessage: " + ex.Message, "FlexCS");
                Trace.WriteLine(ex.Message);

                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ProcessIncomingMessage:InnerException: " + ex.InnerException.Message, "FlexCS");
                    Trace.WriteLine(ex.InnerException.Message);
                }
            }
            return status;
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// Decides whether a surface_config may be applied. The first call for a surface records
        /// the time and allows it. A later call allows it when the elapsed seconds component is
        /// negative or above 15, or the minutes component is at least 1. Each call stores the
        /// current time, so configs arriving every 10 seconds keep being refused.
        /// </summary>
        private static bool CheckIfConfigSentAlreadyWithingTimeLimit(XElement xeIncMsg, IFlexCS iflexcs)
        {
            bool sendConfig = false;

            lock (lockCheckConfigTimeLimit)
            {
                if (ControlsHelper.IsEmpty(iflexcs.InitConnectionTime))
                {
                    iflexcs.InitConnectionTime = DateTime.Now;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"iflexcs.InitConnectionTime"}:{iflexcs.InitConnectionTime}", "FlexCS");

                    sendConfig = true;

                    // An allowed config also enables acknowledgements for the surface in the
                    // shared BackgroundHeartbeat.
                    LazySingleton<BackgroundHeartbeat>.Instance.EnableAckForFlexCs(iflexcs, true);
                }
                else
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"iflexcs.InitConnectionTime.before"}:{iflexcs.InitConnectionTime}", "FlexCS");

                    var InitConnectTime = DateTime.Now;
                    TimeSpan diffTime = InitConnectTime.Subtract(iflexcs.InitConnectionTime);

                    // Example: a config 20 s after the previous one gives Seconds 20 and is
                    // allowed; one 10 s later gives Seconds 10 and Minutes 0 and is refused.
                    if ((Math.Sign(diffTime.Seconds) == -1) || (diffTime.Minutes >= 1) ||diffTime.Seconds > _configcalledtimelimitInSeconds)
                    {
                        // An allowed repeat config clears both init flags on the surface.
                        iflexcs.InitedSurface = iflexcs.PostInitedSurface = false;

                        sendConfig = true;

                        LazySingleton<BackgroundHeartbeat>.Instance.EnableAckForFlexCs(iflexcs, true);
                    }
                    else
                        sendConfig = false; // skip sending config 

                    // Stored even when the config is refused, so the window is measured from the
                    // latest config, not the first.
                    iflexcs.InitConnectionTime = InitConnectTime;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"time diff"}:{diffTime}", "FlexCS");
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"iflexcs.InitConnectionTime.after"}:{iflexcs.InitConnectionTime}", "FlexCS");
                }
            }

            return sendConfig;
        }

        /// <summary>
        /// Only the connected case is passed in this class; a disconnect is shown directly.
        /// </summary>
        private void DelayConnectionNotification(IFlexCS IncFlexCS, bool Connected)
        {
            _throttleConnectionStatusNotification.Defer(TimeSpan.FromMilliseconds(_connectionStatusDelayTimer), IncFlexCS, Connected);
        }
        /// <summary>
        /// Runs the connect sequence for one surface. InsideSurfaceConfigMethod is true while it
        /// runs, and NumOfTimesConnected grows by one per allowed config.
        /// </summary>
        private void SurfaceConfig(IFlexCS iflexCS, XElement xeIncMsg)
        {
            iflexCS.InsideSurfaceConfigMethod = true;
            iflexCS.NumOfTimesConnected++;
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexCS.SurfaceID}:NumOfTimesConnected:{iflexCS.NumOfTimesConnected}", "FlexCS");

            // Static, so it holds the configuration of the last surface to connect, shared by
            // every surface.
            AbstractFlex.FlexSurfaceConfig = xeIncMsg;

            // confirm flex is connected
            iflexCS.IsConnected = true;

            // Reset GUI
            ResetItemsDuringConnection(iflexCS);

            // load deinitialized config
            iflexCS.ConfirmConfigIndexes(iflexCS, xeIncMsg);

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexCS.SurfaceID}:{"ConfirmConfigIndexes"}", "FlexCS");



            if (iflexCS.SendProductToFlex)
            {
                // flex and smart panel must be using the same app
                // send product name
                ProcessOutgoingMsgs.ProcessOutgoingMessage(iflexCS, ProcessOutgoingMsgs.MsgType.prodName);
                // Cleared so the product name is sent only for an init message that found a
                // different product.
                iflexCS.SendProductToFlex = false;
            }

            if (iflexCS is NxGenCS)
            {
                // ask analog here abecaus we needed to know if config hw announced analog controls 
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{"SurfaceConfig"}:{"getanalog"}", "FlexCS");
                // Only NxGenCS surfaces are asked for analog values; other surface types get no
                // request here.
                ProcessOutgoingMsgs.ProcessOutgoingMessage(iflexCS, ProcessOutgoingMsgs.MsgType.getanalog, 1);
            }
            else
            {
                // nodal for now
            }

            iflexCS.InsideSurfaceConfigMethod = false;
        }
        private void SurfaceMappings(IFlexCS iflexCS, XElement xeIncMsg)
        {
            // Layout and IsMappingSet change only when SetUserDefinedMappings reports that it
            // applied the mapping; otherwise the message has no effect.
            if (iflexCS.SwitcherRowMappings.SetUserDefinedMappings(iflexCS, xeIncMsg))
            {
                if (iflexCS is NxGenCS)
                {
                    // Set new button configurations
                    iflexCS.LcdDispMan.SetPrgPrvDskKeyButtonLayout(iflexCS);

                    // Update Resolve Buttons
                    iflexCS.LcdDispMan.UpdateSwitcherButtons(true);
                }
                else
                {
                    //NODAL
                }

                iflexCS.IsMappingSet = true;
            }
        }

        private void ResetItemsDuringConnection(IFlexCS iflexCS)
        {
            iflexCS.ResetItemsDuringConnection();
        }
        /// <summary>
        /// Records now as the surface's latest incoming heartbeat; it is called for ack messages
        /// and for a reconnect after a manual disconnect. The log time uses hh, a 12-hour clock.
        /// </summary>
        private static void SetIncHeartPulse(IFlexCS iflexcs)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{DateTime.Now.ToString("hh:mm:ss")}:{"inc.ack"}", "FlexCSHeartbeat");
            iflexcs.IncHeartTickTime = DateTime.Now;
        }
        #endregion
        #region DISPOSABLE
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // If disposing equals true, dispose all managed 
        // and unmanaged resources.
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (isDisposed)
                return;

            // The finalizer path, with disposing false, releases nothing.
            if (disposing)
            {
                if (_throttleConnectionStatusNotification != null)
                {
                    _throttleConnectionStatusNotification.Dispose();                   
                }
            }
            isDisposed = true;
        }

        // This destructor will run only if the Dispose method 
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~ProcessIncomingMsgs()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion
    }
}
