/*
 * Turns requests for a control surface (LCD text, button colours, VU, T-bar and LED levels, file
 * transfer, heartbeat and product queries) into small <msg type="..."> XML elements and appends
 * them to that surface's ExpandingEthSurfaceXML container. ProcessOutgoingMessage builds one
 * request, then at once sends everything accumulated through the NDItoSurfaceConnection singleton
 * and clears it. The BuildProcessOutgoingMessage overloads only append, and
 * FinishProcessOutgoingMessage does the send later, holding back while BatchMode is set. Each
 * append and each send-and-clear runs under one static lock shared by all surfaces. Button colours
 * pass through the surface's brightness scheme and are cached per key in RGBState, so an unchanged
 * colour is normally not resent.
 */
#region Export(s)

global using DS = Modules.UI.Shortcut_Delegates.NxGenCS.ProcessOutgoingMsgs;

#endregion

#region Using Directives

using Components.UI.CG;
using Components.UI.Controls;
using FrameWork.Versions.Base.CLR;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

#endregion

namespace Modules.UI.Shortcut_Delegates.NxGenCS;

public class ProcessOutgoingMsgs : IDisposable
{

    #region Code

    #region Enumereations
    /// <summary>
    /// Kinds of outgoing request. Several branches write the member name itself, through
    /// ToString(), as the type attribute (lcd, position, clr, clrline, rgb, vu, tbar, led, audio),
    /// so renaming one of those members changes the text sent to the surface. The other members map
    /// to the string constants below.
    /// </summary>
    public enum MsgType
    {
        config,
        lcd,
        /// <summary>
        /// Sent as a "clr" message for the given index rather than under its own name.
        /// </summary>
        lcdclear,
        led,
        position,
        rgb,
        /// <summary>
        /// Sent as an "rgb" message that also carries a rate element of 4.
        /// </summary>
        pulse,
        tbar,
        vu,
        clr,
        keys,
        audio,
        /// <summary>
        /// prodName sends type "product" with the lowercased local product type as data;
        /// getProdName sends a bare "getproduct".
        /// </summary>
        prodName,
        getProdName,
        getanalog,
        /// <summary>
        /// Sent with the type attribute "shutdown".
        /// </summary>
        disconnect,
        backlight,
        /// <summary>
        /// lcdline1 to lcdline4 first position the cursor with "0,0" to "0,3" and then either write
        /// or clear that one line.
        /// </summary>
        lcdline1,
        lcdline2,
        lcdline3,
        lcdline4,
        /// <summary>
        /// Like position and clr, this member has no branch in ProcessOutgoingMessage, so passing
        /// it queues nothing and only triggers the final send. It is the type written for the
        /// message that clears a single LCD line.
        /// </summary>
        clrline,
        /// <summary>
        /// ack_enable, ack and ack_disable are all gated by NxGenCS.SendHeartTick, and all three
        /// use the type attribute "ack".
        /// </summary>
        ack_enable,
        ack,
        ack_disable,
        /// <summary>
        /// File transfer requests; getfile sends the name joined with the media handler's sector
        /// size, and getblock sends its value unchanged.
        /// </summary>
        getdir,
        getfile,
        getblock,
        closefile

    }

    /// <summary>
    /// The surface's LED indexes of the camera toggles: LED 0 auto focus, LED 1 auto iris (as
    /// StateUIChanges writes them).
    /// </summary>
    public enum SurfaceLComponentIDMap
    {
        AF = 0,
        AI = 1
    }
    #endregion

    #region Fields

    public static readonly string eth_surface = "eth_surface",
    surface_id = "surface_id";

    private static readonly string msg = "msg",
    type = "type",
    config = "config",
    keys = "keys",
    index = "index",
    data = "data",
    rate = "rate",
    zerozero = "0,0",
    zeroone = "0,1",
    zerotwo = "0,2",
    zerothree = "0,3",
    position = "position",
    product_name = "product",
    get_product_name = "getproduct",
    getanalog = "getanalog",
    disconnect = "shutdown",
    backlight = "backlight",
    getdir = "getdir",
    getfile = "getfile",
    getblock = "getblock",
    closefile = "closefile",
    ack = "ack",
    enable = "e",
    disable = "d",
    timeout = "timeout",
    hexLowerRange = "0x000000",
    hexUpperRange = "0xffffff", //Some colours are out of this range so "0xfeffff" may be required
    debugOnColour1 = "0x000500",
    debugOnColour3 = "0x000005",
    debugOnColour5 = "0x0000ff",
    debugOnColour7 = "0x00ff00"
    ;

    /// <summary>
    /// One static lock for all instances and all surfaces. It guards each append to an
    /// ExpandingEthSurfaceXML and each send-and-clear of one, so no message can be added between a
    /// send and the clear that follows it.
    /// </summary>
    private readonly static object _lock_ExpandingEthSurfaceXML = new();
    /// <summary>
    /// Single-slot semaphore, also static. AddXmlToMessageQueue takes it asynchronously around each
    /// append, before it enters the lock above.
    /// </summary>
    private static readonly SemaphoreSlim throttler = new(1, 1);

    /// <summary>
    /// Only Dispose(bool) reads and sets this flag.
    /// </summary>
    private bool isDisposed = false;

    /// <summary>
    /// Backing field of BatchMode. While it is true, FinishProcessOutgoingMessage leaves the
    /// accumulated XML unsent. ProcessOutgoingMessage does not check it.
    /// </summary>
    private static bool _batchMode;
    /// <summary>
    /// Connection used by FinishProcessOutgoingMessage and resolved once by the static constructor.
    /// ProcessOutgoingMessage fetches the singleton again into a local instead.
    /// </summary>
    private static NDItoSurfaceConnection _ndiSurCon;

    internal static object objLock = new();

    #endregion

    #region Properties
    /// <summary>
    /// Static switch shared by every surface. The setter writes only when the value changes.
    /// Turning it off sends nothing by itself, so pending XML goes out on the next
    /// FinishProcessOutgoingMessage call.
    /// </summary>
    public static bool BatchMode
    {
        get => _batchMode;
        set
        {
            if (_batchMode != value)
            {
                _batchMode = value;
            }
        }
    }
    #endregion

    #region Construction

    /// <summary>
    /// Runs once, before the first static member is used, and stores the connection singleton for
    /// FinishProcessOutgoingMessage.
    /// </summary>
    static ProcessOutgoingMsgs()
    {
        _ndiSurCon = Components.UI.Controls.Utilities.LazySingleton<NDItoSurfaceConnection>.Instance;
    }

    #endregion

    #region Delegated Methods - called from "ContainerComms"
    /// <summary>
    /// Builds the XML for one request, appends it to iflexcs.ExpandingEthSurfaceXML and, at the
    /// end, sends everything accumulated there and clears it, whatever BatchMode is. Branches that
    /// return early (a pulsing button, an unchanged colour) skip that final send, so anything
    /// already queued waits for a later flush. Appends call AddXmlToMessageQueue without awaiting
    /// it. When the semaphore is free, WaitAsync completes at once and the element is in place
    /// before the call returns.
    /// </summary>
    internal static void ProcessOutgoingMessage(IProcessMessages iflexcs, MsgType type, int index = 0, object? value = null)
    {
        NDItoSurfaceConnection ndiSurCon = Components.UI.Controls.Utilities.LazySingleton<NDItoSurfaceConnection>.Instance;
        // Passed to SendMetaData as the batch-complete flag; only the config and keys branches set
        // it.
        bool bSendBatchComplete = false;

        // config and keys each send a bare <msg type="config"/> or <msg type="keys"/>. The keys
        // test starts a new if chain, so a config request also runs through that chain but matches
        // none of its branches.
        if (type == MsgType.config)
        {
            XElement element = new(msg, new XAttribute(DS.type, DS.config));
            AddXmlToMessageQueue(iflexcs, element);
            bSendBatchComplete = true;
        }
        if (type == MsgType.keys)
        {
            XElement element = new(msg, new XAttribute(DS.type, DS.keys));
            AddXmlToMessageQueue(iflexcs, element);
            bSendBatchComplete = true;
        }
        else if (type == MsgType.lcd)
        {
            // Blank or whitespace text clears the whole display of this index with a single clr
            // message and sends no position. Any other value, including a non-string or null, is
            // written from position 0,0.
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                // init this case by loading invalid font file
                XElement element = new(msg, new XAttribute(DS.type, MsgType.clr.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                // Example: index 2 with "Cam 1" queues <msg
                // type="position"><index>2</index><data>0,0</data></msg>, followed by <msg
                // type="lcd"><index>2</index><data>Cam 1</data></msg>.
                XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, zerozero));
                AddXmlToMessageQueue(iflexcs, element);
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline1)
        {
            // Unlike lcd, a line request always sends its position first. It then clears just that
            // line with clrline when the text is blank or whitespace, and otherwise writes the
            // text.
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerozero));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline2)
        {
            // Same steps as lcdline1 but at position 0,1; lcdline3 and lcdline4 below use 0,2 and
            // 0,3.
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zeroone));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline3)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerotwo));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline4)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerothree));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdclear)
        {
            // The same clr message that the lcd branch sends for blank text.
            XElement element = new(msg, new XAttribute(DS.type, MsgType.clr.ToString()));
            element.Add(new XElement(DS.index, index));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.rgb)
        {
            // value must not be null, because ToString is called on it to form the lookup key. A
            // null result from the brightness lookup stops the request with nothing queued.
            string colour = iflexcs.BtnColourScheme.GetBtnBrightness(value.ToString()!)!;
            if (colour is not null)
            {
                // Casts the surface to IShortCutProcessing to find the button at this index. When
                // no button is found, the pulsing and blank checks are skipped.
                ButtonCS btncs = ((IShortCutProcessing)iflexcs).SurfaceCntrlLoader.GetBtnCS(index);

                string rgbValue = string.Empty;
                if (btncs is not null)
                {
                    // A pulsing button keeps its current colour unless the surface is in
                    // lock-button mode. The return also skips the final send.
                    if (!iflexcs.IsInLockBtnMode && btncs.IsPulsing)
                        return; // We are in the Pulsing state so just return
                }

                // The choice runs in this order: a blank button gets black, an empty brightness
                // result falls back to the raw value, and otherwise the scheme colour is used. For
                // example, a blank button is sent "0x000000" whatever value was passed.
                if (btncs is not null && btncs.IsBlank)
                    rgbValue = "0x000000";
                else if (string.IsNullOrEmpty(colour))
                    rgbValue = value.ToString()!;
                else
                {
                    rgbValue = colour;
                }

                // RGBState caches the last colour per key. A first colour or a changed one is
                // stored and sent, while an equal one returns at once, with no message and no
                // flush. The cache is written before the range check, so an out-of-range colour is
                // stored even though it is not sent.
                if (iflexcs.RGBState != null)
                {
                    if (string.IsNullOrEmpty(iflexcs.RGBState[index])) //First time we have set a colour.
                    {
                        UpdateRGBState(iflexcs, index, rgbValue);
                    }
                    else if (iflexcs.RGBState[index].FastEquals(rgbValue))
                        return; //No need to update. Lets send a message
                    else
                    {
                        UpdateRGBState(iflexcs, index, rgbValue);
                    }
                }

                // Colours outside 0x000000 to 0xffffff are not queued, and
                // AbstractFlex.DebuggerBreak is called instead. Text that is not hex makes
                // IsHexInRange throw rather than return false.
                if (IsHexInRange(rgbValue))
                {
                    XElement element = new(msg, new XAttribute(DS.type, MsgType.rgb.ToString()));
                    element.Add(new XElement(DS.index, index));
                    element.Add(new XElement(DS.data, rgbValue));
                    AddXmlToMessageQueue(iflexcs, element);
                }
                else
                {
                    AbstractFlex.DebuggerBreak();
                }

            }
        }
        else if (type == MsgType.pulse)
        {
            // A pulse is an rgb message with a rate element of 4. The colour in value is sent as
            // given, without the brightness scheme, the RGBState cache or the range check.
            XElement element = new(msg, new XAttribute(DS.type, MsgType.rgb.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, value));
            element.Add(new XElement(DS.rate, 4));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.vu)
        {
            // Sent only once the surface reports that it is ready for full VU, T-bar and LED
            // responses; before that, the value is dropped rather than held back.
            if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
            {
                XElement element = new(msg, new XAttribute(DS.type, MsgType.vu.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.tbar)
        {
            // Needs both the global NxGenCS.SendTbarLed switch and the surface's readiness. value
            // must not be null, because ToString is called on it, and a value that prints as empty
            // is dropped.
            if (NxGenCS.SendTbarLed)
            {
                if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
                {
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        XElement element = new(msg, new XAttribute(DS.type, MsgType.tbar.ToString()));
                        element.Add(new XElement(DS.index, index));
                        element.Add(new XElement(DS.data, value));
                        AddXmlToMessageQueue(iflexcs, element);
                    }
                }
            }
        }
        else if (type == MsgType.led)
        {
            // Same two gates as tbar but with no empty check, so a null value produces an empty
            // data element.
            if (NxGenCS.SendTbarLed)
                if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
                {
                    XElement element = new(msg, new XAttribute(DS.type, MsgType.led.ToString()));
                    element.Add(new XElement(DS.index, index));
                    element.Add(new XElement(DS.data, value));
                    AddXmlToMessageQueue(iflexcs, element);
                }
        }
        else if (type == MsgType.audio)
        {
            // Queued and also written to the FlexCS debug output in the form
            // surface:NDI.Audio:value.
            XElement element = new(msg, new XAttribute(DS.type, MsgType.audio.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, value));
            AddXmlToMessageQueue(iflexcs, element);

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}:{2}", iflexcs.SurfaceID, "NDI.Audio", value), "FlexCS");
        }
        else if (type == MsgType.prodName)
        {

            // The data is the local product type name in lower case; there is no index element.
            XElement element = new(msg, new XAttribute(DS.type, DS.product_name));
            ProductType productType = FrameWork.Versions.CLR.Access.ProductType();
            element.Add(new XElement(DS.data, productType.ToString().ToLower()));
            AddXmlToMessageQueue(iflexcs, element);

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}:{2}", iflexcs.SurfaceID, "Product Name Sent", productType), "FlexCS");
        }
        else if (type == MsgType.getanalog)
        {
            // Asks the surface for the analog reading at this index; the request carries no data.
            XElement element = new(msg, new XAttribute(DS.type, DS.getanalog));
            element.Add(new XElement(DS.index, index));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.getProdName)
        {
            XElement element = new(msg, new XAttribute(DS.type, DS.get_product_name));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.disconnect)
        {
            XElement element = new(msg, new XAttribute(DS.type, DS.disconnect));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.backlight)
        {
            XElement element = new(msg, new XAttribute(DS.type, DS.backlight));
            element.Add(new XElement(DS.data, value));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.ack_enable)
        {
            // Enabling the heartbeat carries data "e" and a timeout element of 30.
            if (NxGenCS.SendHeartTick)
            {
                XElement element = new(msg, new XAttribute(DS.type, DS.ack));
                element.Add(new XElement(DS.data, DS.enable));
                element.Add(new XElement(DS.timeout, 30));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.ack)
        {
            // A bare ack, logged to the FlexCSHeartbeat category with the local time in 12-hour
            // format.
            if (NxGenCS.SendHeartTick)
            {
                XElement element = new(msg, new XAttribute(DS.type, DS.ack));
                AddXmlToMessageQueue(iflexcs, element);

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                    string.Format("{0}:{1}:{2}", iflexcs.SurfaceID
                    , DateTime.Now.ToString("hh:mm:ss"), "out.ack"), "FlexCSHeartbeat");
            }
        }
        else if (type == MsgType.ack_disable)
        {
            if (NxGenCS.SendHeartTick)
            {
                XElement element = new(msg, new XAttribute(DS.type, DS.ack));
                AddXmlToMessageQueue(iflexcs, element);
                element.Add(new XElement(DS.data, DS.disable));
            }
        }
        else if (type == MsgType.getdir)
        {
            XElement element = new(msg, new XAttribute(DS.type, DS.getdir));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.getfile)
        {
            // Requires iflexcs to be a FlexDual, because the sector size comes from its media
            // handler; the cast throws for any other type. value must be a string or null. For
            // example, "clip.mov" with a sector size of 512 gives the data "clip.mov,512".
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                    string.Format("{0}:{1}:{2}:{3}", iflexcs.SurfaceID
                    , "GETFILE", value, ((FlexDual)iflexcs).TheMediaHandler.SectorSize), "FlexCS");
            System.Diagnostics.Trace.WriteLine(string.Format("{0}:{1}:{2}", iflexcs.SurfaceID, value
                , ((FlexDual)iflexcs).TheMediaHandler.SectorSize), "GETFILE");
            XElement element = new(msg, new XAttribute(DS.type, DS.getfile));
            element.Add(new XElement(DS.data, (string)value + "," + ((FlexDual)iflexcs).TheMediaHandler.SectorSize.ToString()));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.getblock)
        {
            // The block request is forwarded as given, with no index.
            XElement element = new(msg, new XAttribute(DS.type, DS.getblock));
            element.Add(new XElement(DS.data, value));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.closefile)
        {
            // Logged to both the FlexCS debug output and Trace before the closefile message is
            // queued.
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                    string.Format("{0}:{1}:{2}", iflexcs.SurfaceID
                    , "CLOSEFILE", DateTime.Now), "FlexCS");
            System.Diagnostics.Trace.WriteLine(DateTime.Now, "CLOSEFILE");
            XElement element = new(msg, new XAttribute(DS.type, DS.closefile));
            AddXmlToMessageQueue(iflexcs, element);
        }

        // Sends and clears under the same lock that the appends use, so no element can arrive
        // between SendMetaData being handed the container and the clear that empties it. Unlike
        // FinishProcessOutgoingMessage, this calls SendMetaData even when the container is empty
        // or BatchMode is on, and it passes the container itself rather than a copy.
        lock (_lock_ExpandingEthSurfaceXML)
        {
            ndiSurCon.SendMetaData((IFlexCS)iflexcs, iflexcs.ExpandingEthSurfaceXML, bSendBatchComplete);
            iflexcs.ClearExpandingEtherSurfaceXML();
        }
    }

    /// <summary>
    /// Returns the scheme's colour for selectedBtnColour when the scheme gives a non-empty one; a
    /// null or empty result falls back to selectedBtnColour unchanged. The result depends only on
    /// selectedBtnColour, so callers pick the on or off colour before calling.
    /// </summary>
    private static string SelectBtnColour(IProcessMessages iflexcs, bool btnOnOrOff, string selectedBtnColour, bool print = false)
    {
        string? brightColor = iflexcs.BtnColourScheme.GetBtnBrightness(selectedBtnColour);

        if (brightColor is not null)
        {
            string processedColor = brightColor;
            if (string.IsNullOrEmpty(processedColor))
            {
                return selectedBtnColour;
            }
            else
            {
                return processedColor;
            }
        }
        else
            return selectedBtnColour;
    }

    /// <summary>
    /// Overwrites the cached colour for one key. The caller must have checked that RGBState is not
    /// null, and keyIndex must be a valid key for it.
    /// </summary>
    private static void UpdateRGBState(IProcessMessages iflexcs, int keyIndex, string newValue)
    {
        iflexcs.RGBState![keyIndex] = newValue;
    }
    #endregion

    #region Delegated Methods - self - called from "MessageQueue"
    //Build Processout Going Message for Hardware
    //Delegated Methods dedicated to populating objects held in "this.ExpandingEthSurfaceXML" - this XML data can subsequently be serialized. 
    internal static bool BuildProcessOutgoingMessage<T>(IProcessMessages iflexcs, MsgType type, IHardware<T> ihw, bool isCSSelected = false)
        where T : struct
    {
        // Queues the rgb message for one button from its own on and off colours without sending
        // it; FinishProcessOutgoingMessage sends it later. It returns true once a colour has been
        // chosen, even one out of range that is not queued, or when the button is pulsing. It
        // returns false for other types, for hardware that is not a ButtonCS, and when no colour
        // can be chosen.
        int keyIndex = ihw.Index;
        NxGenCS.HWType hwType = ihw.HWMode;
        if (type == MsgType.rgb)
        {
            ButtonCS? btncs = ihw as ButtonCS;
            if (btncs is not null)
            {
                // A button that ignores colour, or whose name begins with WhereIsButton, gets no
                // colour message, and the method returns false.
                if (!btncs.IgnBtnColour && !btncs.Name!.StartsWith("WhereIsButton"))
                {
                    if (!string.IsNullOrEmpty(btncs.ColourOn) && !string.IsNullOrEmpty(btncs.ColourOff))
                    {
                        string rgbValue = string.Empty;

                        // In lock-button mode the colour shows only the lock state, with fixed
                        // values for locked and unlocked, and ignores the button's own colours and
                        // the pulsing check.
                        if (iflexcs.IsInLockBtnMode)
                        {
                            rgbValue = btncs.IsLocked ? "0x0017AA" : "0x050505";
                        }
                        else
                        {
                            // Returning true for a pulsing button leaves its pulse running. A
                            // blank button, and one whose on and off colours are both black, is
                            // sent black.
                            if (btncs.IsPulsing)
                                return true; // We are in the Pulsing state so just return
                            else if (btncs.IsBlank || (btncs.ColourOn.FastEquals("0x000000") && btncs.ColourOff.FastEquals("0x000000")))
                                rgbValue = "0x000000";
                            else if (hwType == NxGenCS.HWType.Button && btncs.TreatAsToggleButton is false || hwType is NxGenCS.HWType.Modifier || btncs.TreatAsButton is true)
                            {
                                // && binds tighter than ||, so this branch takes a plain Button
                                // not treated as a toggle, any Modifier, or anything marked
                                // TreatAsButton. It shows the pressed state, but when
                                // ShouldBlinkUsingBtnColours is set the toggled state overrides
                                // that first choice. Example: a pressed Button with ColourOn
                                // "0xff0000" gets the scheme colour for "0xff0000".
                                rgbValue = SelectBtnColour(iflexcs, btncs.IsBtnPressed, btncs.IsBtnPressed ? btncs.ColourOn! : btncs.ColourOff!);

                                if (btncs.ShouldBlinkUsingBtnColours)
                                {
                                    rgbValue = SelectBtnColour(iflexcs, btncs.IsToggled, btncs.IsToggled ? btncs.ColourOn! : btncs.ColourOff!);
                                }
                            }
                            else if (hwType == NxGenCS.HWType.ToggleButton || btncs.TreatAsToggleButton is true)
                            {
                                // Toggle buttons, and buttons treated as toggles, show the toggled
                                // state. A hardware type matched by none of these branches leaves
                                // rgbValue empty.
                                rgbValue = SelectBtnColour(iflexcs, btncs.IsToggled, btncs.IsToggled ? btncs.ColourOn! : btncs.ColourOff!);
                            }
                        }

                        // An empty colour stops the request with false after Debugger.Break.
                        if (string.IsNullOrEmpty(rgbValue))
                        {
                            Debugger.Break();
                            return false;
                        }

                        // Same per-key cache as ProcessOutgoingMessage: first and changed colours
                        // are stored, and the cache is written before the range check.
                        if (iflexcs.RGBState != null)
                        {
                            if(string.IsNullOrEmpty(iflexcs.RGBState[keyIndex]))
                            {
                                UpdateRGBState(iflexcs, keyIndex, rgbValue);
                            }
                            else
                            {
                                if (iflexcs.RGBState[keyIndex].FastEquals(rgbValue))
                                {
                                    // isCSSelected forces an update: an unchanged colour is resent, for example to
                                    // repaint a surface whose state is unknown.
                                    if(isCSSelected == false)
                                        return true; //No need to update. Lets send a message
                                }
                                else
                                    UpdateRGBState(iflexcs, keyIndex, rgbValue);
                            }
                        }

                        // Only an in-range colour is queued, but true is returned either way.
                        if (IsHexInRange(rgbValue))
                        {
                            XElement element = new(msg, new XAttribute(DS.type, MsgType.rgb.ToString()));
                            element.Add(new XElement(DS.index, keyIndex));
                            element.Add(new XElement(DS.data, rgbValue));
                            AddXmlToMessageQueue(iflexcs, element);
                        }
                        else
                        {
                            AbstractFlex.DebuggerBreak();
                        }

                        return true;
                    }
                    else if (ButtonColourMappings.SetBtnColours(btncs))
                    {
                        // recursively recall after updating button colours
                        if (BuildProcessOutgoingMessage(iflexcs, type, ihw))
                            return true;
                    }

                    // Reached when a colour is missing and ButtonColourMappings.SetBtnColours
                    // either fails, or fills the colours but the retry returns false. The retry
                    // runs with isCSSelected at its default of false, so on that path an unchanged
                    // colour is not forced out.
                    AbstractFlex.DebuggerBreak();
                }
            }
        }

        // Also the result for non-rgb types and for hardware that is not a ButtonCS.
        return false;
    }

    /// <summary>
    /// Appends one element to the surface's container. The semaphore lets appenders wait
    /// asynchronously, one at a time, and the lock keeps out the send-and-clear steps, which take
    /// only the lock. When the semaphore is busy, the append happens after the un-awaited caller
    /// has already moved on.
    /// </summary>
    public static async Task AddXmlToMessageQueue(IProcessMessages iflexcs, XElement xeMsg)
    {
        await throttler.WaitAsync();
        try
        {
            lock (_lock_ExpandingEthSurfaceXML)
            {
                iflexcs.ExpandingEthSurfaceXML.Add(xeMsg);
            }
        }
        finally
        {
            // Released in finally, so a failing append cannot leave the single slot taken and
            // block every later message.
            throttler.Release();
        }
    }

    //Build Processout Going Message for Control Hardware - typically undefined custom hardware  
    internal static void BuildProcessOutgoingMessage<T>(IProcessMessages iflexcs, MsgType type, IHardware<T> ihw, NxGenCS.HWType hWType, string ColourOn, string ColourOff)
        where T : struct
    {
        // Variant for custom hardware: the caller supplies ColourOn, ColourOff and the hWType used
        // to choose between them. The element is only queued here, not sent.
        int keyIndex = ihw.Index;
        NxGenCS.HWType hwType = ihw.HWMode;
        if (type == MsgType.rgb)
        {
            ButtonCS? btncs = ihw as ButtonCS;
            if (btncs is not null)
            {
                if (!string.IsNullOrEmpty(ColourOn) && !string.IsNullOrEmpty(ColourOff))
                {
                    string rgbValue = string.Empty;

                    // Lock-button mode shows ColourOn for a locked button and ColourOff otherwise;
                    // lock-all mode shows ColourOff for every button. Both skip the pulsing check.
                    if (iflexcs.IsInLockBtnMode)
                    {
                        rgbValue = btncs.IsLocked ? ColourOn : ColourOff;
                    }
                    else if (iflexcs.IsInLockAllMode)
                    {
                        rgbValue = ColourOff;
                    }
                    else
                    {
                        // The blank test reads the button's own colours, not the ColourOn and
                        // ColourOff parameters. Only Button and ToggleButton choose a colour here;
                        // any other type leaves rgbValue empty.
                        if (btncs.IsPulsing)
                            return; // We are in the Pulsing state so just return
                        else if (btncs.IsBlank || (btncs.ColourOn.FastEquals("0x000000") && btncs.ColourOff.FastEquals("0x000000")))
                            rgbValue = "0x000000";
                        else if (hWType == NxGenCS.HWType.Button)
                        {
                            rgbValue = SelectBtnColour(iflexcs, btncs.IsBtnPressed, btncs.IsBtnPressed ? ColourOn : ColourOff);
                        }
                        else if (hWType == NxGenCS.HWType.ToggleButton)
                        {
                            rgbValue = SelectBtnColour(iflexcs, btncs.IsToggled, btncs.IsToggled ? ColourOn : ColourOff);
                        }
                    }
                    if (string.IsNullOrEmpty(rgbValue))
                    {
                        AbstractFlex.DebuggerBreak();
                        return;
                    }

                    // Unlike the overload above, an unchanged colour is resent while the surface
                    // is in lock-button mode.
                    if (iflexcs.RGBState != null)
                    {
                        if (string.IsNullOrEmpty(iflexcs.RGBState[keyIndex]))
                        {
                            UpdateRGBState(iflexcs, keyIndex, rgbValue);
                        }
                        else
                        {
                            if (iflexcs.RGBState[keyIndex].FastEquals(rgbValue))
                            {
                                if (!iflexcs.IsInLockBtnMode)
                                    return; //No need to update. Lets send a message
                            }
                            else
                            {
                                UpdateRGBState(iflexcs, keyIndex, rgbValue);
                            }
                        }
                    }

                    if (IsHexInRange(rgbValue))
                    {
                        XElement element = new(msg, new XAttribute(DS.type, MsgType.rgb.ToString()));
                        element.Add(new XElement(DS.index, keyIndex));
                        element.Add(new XElement(DS.data, rgbValue));
                        AddXmlToMessageQueue(iflexcs, element);
                    }
                    else
                    {
                        AbstractFlex.DebuggerBreak();
                    }

                    return;
                }
            }
        }

        // Reached when the type is not rgb, the hardware is not a ButtonCS, or either supplied
        // colour is empty.
        AbstractFlex.DebuggerBreak();
    }

    //Build Processout Going Message for misc output (lcd, vu and led) - where T : int
    internal static void BuildProcessOutgoingMessage<T>(IProcessMessages iflexcs, MsgType type, int index, T value = default)
    {
        // Generic-value form of ProcessOutgoingMessage for displays, colours and levels. It builds
        // the same elements but never sends them, leaving that to FinishProcessOutgoingMessage.
        // Unlike ProcessOutgoingMessage, its lcd branch writes the value from 0,0 even when the
        // value is blank.
        if (type == MsgType.lcd)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerozero));
            AddXmlToMessageQueue(iflexcs, element);
            element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, value));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.lcdline1)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerozero));
            AddXmlToMessageQueue(iflexcs, element);
            // The cast goes through object because T has no constraint. The test matches only when
            // T is string, so any other value is written as text.
            if (value is string && string.IsNullOrWhiteSpace((string)(object)value!))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline2)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zeroone));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)(object)value!))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline3)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerotwo));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)(object)value!))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.lcdline4)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerothree));
            AddXmlToMessageQueue(iflexcs, element);
            if (value is string && string.IsNullOrWhiteSpace((string)(object)value!))
            {
                // init this case by loading invalid font file
                element = new XElement(msg, new XAttribute(DS.type, MsgType.clrline.ToString()));
                element.Add(new XElement(DS.index, index));
                AddXmlToMessageQueue(iflexcs, element);
            }
            else
            {
                element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.rgb)
        {
            // value.ToString() is the lookup key and the fallback colour, so a null reference
            // value throws here. The rest follows the rgb branch of ProcessOutgoingMessage,
            // including returning without queuing for a pulsing button or an unchanged colour.
            string colour = iflexcs.BtnColourScheme.GetBtnBrightness(value.ToString()!)!;
            if (colour is not null)
            {
                ButtonCS btncs = ((IShortCutProcessing)iflexcs).SurfaceCntrlLoader.GetBtnCS(index);

                string rgbValue = string.Empty;
                if (btncs is not null)
                {
                    if (!iflexcs.IsInLockBtnMode && btncs.IsPulsing)
                        return; // We are in the Pulsing state so just return
                }

                if (btncs is not null && btncs.IsBlank)
                    rgbValue = "0x000000";
                else if (string.IsNullOrEmpty(colour))
                    rgbValue = value.ToString()!;
                else
                {
                    rgbValue = colour;
                }

                if (iflexcs.RGBState != null)
                {
                    if (String.IsNullOrEmpty(iflexcs.RGBState[index])) //First time we have set a colour.
                    {
                        UpdateRGBState(iflexcs, index, rgbValue);
                    }
                    else if (iflexcs.RGBState[index].FastEquals(rgbValue))
                        return; //No need to update. Lets send a message
                    else
                    {
                        UpdateRGBState(iflexcs, index, rgbValue);
                    }
                }

                if (IsHexInRange(rgbValue))
                {
                    XElement element = new(msg, new XAttribute(DS.type, MsgType.rgb.ToString()));
                    element.Add(new XElement(DS.index, index));
                    element.Add(new XElement(DS.data, rgbValue));
                    AddXmlToMessageQueue(iflexcs, element);
                }
                else
                {
                    AbstractFlex.DebuggerBreak();
                }

            }
        }
        else if (type == MsgType.vu)
        {
            if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
            {
                XElement element = new(msg, new XAttribute(DS.type, MsgType.vu.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.tbar)
        {
            // tbar and led both need SendTbarLed, the surface's readiness and a value that prints
            // as non-empty.
            if (NxGenCS.SendTbarLed)
                if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        XElement element = new(msg, new XAttribute(DS.type, MsgType.tbar.ToString()));
                        element.Add(new XElement(DS.index, index));
                        element.Add(new XElement(DS.data, value));
                        AddXmlToMessageQueue(iflexcs, element);
                    }
        }
        else if (type == MsgType.led)
        {
            if (NxGenCS.SendTbarLed)
                if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        XElement element = new(msg, new XAttribute(DS.type, MsgType.led.ToString()));
                        element.Add(new XElement(DS.index, index));
                        element.Add(new XElement(DS.data, value));
                        AddXmlToMessageQueue(iflexcs, element);
                    }
        }
        else if (type == MsgType.getanalog)
        {
            // Asks the surface for the analog reading at this index.
            XElement element = new(msg, new XAttribute(DS.type, DS.getanalog));
            element.Add(new XElement(DS.index, index));
            AddXmlToMessageQueue(iflexcs, element);
        }
    }

    /// <summary>
    /// Span form for text values; each use copies the span into a new string with ToString(). It
    /// covers lcd, rgb, vu, tbar and led, queues without sending, and its lcd branch does no
    /// blank-text clearing.
    /// </summary>
    internal static void BuildProcessOutgoingMessage(IProcessMessages iflexcs, MsgType type, int index, ReadOnlySpan<char> value)
    {
        if (type == MsgType.lcd)
        {
            XElement element = new(msg, new XAttribute(DS.type, MsgType.position.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, zerozero));
            AddXmlToMessageQueue(iflexcs, element);
            element = new XElement(msg, new XAttribute(DS.type, MsgType.lcd.ToString()));
            element.Add(new XElement(DS.index, index));
            element.Add(new XElement(DS.data, value.ToString()));
            AddXmlToMessageQueue(iflexcs, element);
        }
        else if (type == MsgType.rgb)
        {
            // Same colour choice and RGBState cache as the other rgb branches; the span's text is
            // both the brightness lookup key and the fallback colour.
            string colour = iflexcs.BtnColourScheme.GetBtnBrightness(value.ToString())!;
            if (colour is not null)
            {
                ButtonCS btncs = ((IShortCutProcessing)iflexcs).SurfaceCntrlLoader.GetBtnCS(index);

                string rgbValue = string.Empty;
                if (btncs is not null)
                {
                    if (!iflexcs.IsInLockBtnMode && btncs.IsPulsing)
                        return; // We are in the Pulsing state so just return
                }

                if (btncs is not null && btncs.IsBlank)
                    rgbValue = "0x000000";
                else if (string.IsNullOrEmpty(colour))
                    rgbValue = value.ToString()!;
                else
                {
                    rgbValue = colour;
                }

                if (iflexcs.RGBState != null)
                {
                    if (String.IsNullOrEmpty(iflexcs.RGBState[index])) //First time we have set a colour.
                    {
                        UpdateRGBState(iflexcs, index, rgbValue);
                    }
                    else if (iflexcs.RGBState[index].FastEquals(rgbValue))
                        return; //No need to update. Lets send a message
                    else
                    {
                        UpdateRGBState(iflexcs, index, rgbValue);
                    }
                }

                if (IsHexInRange(rgbValue))
                {
                    XElement element = new(msg, new XAttribute(DS.type, MsgType.rgb.ToString()));
                    element.Add(new XElement(DS.index, index));
                    element.Add(new XElement(DS.data, rgbValue));
                    AddXmlToMessageQueue(iflexcs, element);
                }
                else
                {
                    AbstractFlex.DebuggerBreak();
                }

            }
        }
        else if (type == MsgType.vu)
        {
            if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
            {
                XElement element = new(msg, new XAttribute(DS.type, MsgType.vu.ToString()));
                element.Add(new XElement(DS.index, index));
                element.Add(new XElement(DS.data, value.ToString()));
                AddXmlToMessageQueue(iflexcs, element);
            }
        }
        else if (type == MsgType.tbar)
        {
            if (NxGenCS.SendTbarLed)
                if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
                    if (!string.IsNullOrEmpty(value.ToString()))
                    {
                        XElement element = new(msg, new XAttribute(DS.type, MsgType.tbar.ToString()));
                        element.Add(new XElement(DS.index, index));
                        element.Add(new XElement(DS.data, value.ToString()));
                        AddXmlToMessageQueue(iflexcs, element);
                    }
        }
        else if (type == MsgType.led)
        {
            // led has no empty check here, so an empty span is queued as an empty data element.
            if (NxGenCS.SendTbarLed)
                if (iflexcs.IsReadyToSendFullVUAndTBarLEDResponses)
                {
                    XElement element = new(msg, new XAttribute(DS.type, MsgType.led.ToString()));
                    element.Add(new XElement(DS.index, index));
                    element.Add(new XElement(DS.data, value.ToString()));
                    AddXmlToMessageQueue(iflexcs, element);
                }
        }
    }
    #endregion

    #region Delegated Methods - self - called from "ContainerComms"
    /// <summary>
    /// Sends what the BuildProcessOutgoingMessage overloads have queued for one surface, unless
    /// BatchMode is on. Under the shared lock it copies the container, sends the copy only if it
    /// has child elements, and then clears the original, so an empty container is neither sent nor
    /// cleared. DebugOut is passed on to SendMetaData, and IgnoreIsConnected is false here.
    /// </summary>
    internal static void FinishProcessOutgoingMessage(IProcessMessages iflexcs, bool DebugOut = false)
    {
        if (_batchMode is false)
        {
            lock (_lock_ExpandingEthSurfaceXML)
            {
                // The XElement copy constructor makes a deep copy, so clearing the original
                // afterwards does not change what SendMetaData was given.
                XElement metaSurfaceMsg = new(iflexcs.ExpandingEthSurfaceXML);
                if (metaSurfaceMsg is not null && metaSurfaceMsg.HasElements)
                {
                    _ndiSurCon.SendMetaData((IFlexCS)iflexcs, metaSurfaceMsg!, IgnoreIsConnected: false, DebugOut: DebugOut);
                    // The clear happens only on the path that sent something, still inside the
                    // lock.
                    iflexcs.ClearExpandingEtherSurfaceXML();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Parses hex with Convert.ToInt32(..., 16) when it starts with 0x, and otherwise as a bare hex
    /// number. It compares the result with the bounds, parsed the same way, 0 and 16777215.
    /// Example: "0x0017AA" is 6058 and passes; "0x1000000" is 16777216 and fails. Eight-digit
    /// values above 0x7fffffff parse as negative and fail. Null or non-hex text throws.
    /// </summary>
    public static bool IsHexInRange(string hex)
    {
        int hexVal = hex.StartsWith("0x") ? Convert.ToInt32(hex, 16) : Int32.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        // The bounds are joined with '-' and split again on each call, so neither bound may
        // contain '-'.
        var hexStrArr = (hexLowerRange + "-" + hexUpperRange).Split('-');
        int[] hexIntArr = hexStrArr.Select(x => x.StartsWith("0x") ? Convert.ToInt32(x, 16) : Int32.Parse(x, System.Globalization.NumberStyles.HexNumber)).ToArray();
        if (hexIntArr[0] <= hexVal && hexVal <= hexIntArr[1])
            return true;
        return false;
    }

    #region IDisposable Support
    /// <summary>
    /// Only marks the instance as disposed. All working state of the class is static, so this does
    /// not touch the lock, the semaphore, the connection or any surface's queued XML.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this.isDisposed)
        {
            this.isDisposed = true;
        }
    }

    /// <summary>
    /// Finalizer path with disposing false; it only sets the same flag.
    /// </summary>
    ~ProcessOutgoingMsgs()
    {
        Dispose(false);
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        // Keeps the finalizer from running after an explicit Dispose.
        GC.SuppressFinalize(this);
    }
    #endregion

    #endregion

}
