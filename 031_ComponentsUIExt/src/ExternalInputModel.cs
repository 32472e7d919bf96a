/*
 * Wraps an external Input as a selectable source and mirrors its name and manufacturer into the
 * base display properties. Assigning ExtInput moves the name and manufacturer change subscriptions
 * to the new input, refreshes the manufacturer flags, rebuilds names through CheckRegionCapture
 * and SetDisplayNames, and raises ExtInputChanged. The input's own change events repeat that
 * rebuild. Thumbnails come from a static manufacturer-to-image table, with the hardware icon as
 * the fallback.
 */
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video.External;
using Framework.UI.Video.RegionCapture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Components.UI.Ext;

public class ExternalInputModel : ExternalSourceModel
{
    private Input? m_ExtInput;
    private int m_InputNum;
    public event EventHandler? ExtInputChanged;

    /// <summary>
    /// The ExtInput assignment already rebuilds names from a non-null input. The Name and
    /// DisplayItemLabel assignments below then overwrite those with the passed name. The
    /// InputSourceType and DisplayCategory assignments each rerun the base teleconferencing check,
    /// which can act only once both are set.
    /// </summary>
    public ExternalInputModel(int inputNo, string? name, bool isVideo, Input? input)
    {
        InputNum = inputNo;
        ExtInput = input;
        Name = name;
        if (isVideo)
        {
            CurrentVideoInput = input;
        }
        else
        {
            CurrentAudioInput = input;
        }

        InputSourceType = InputSourceType.ExtSource;
        DisplayItemLabel = Name;
        DisplayCategory = LocalizedString.GetStringResource("Local");
    }

    /// <summary>
    /// As in the other constructor, Name ends up as the passed name. When displayName is null or
    /// empty, both region capture and the labels use the input's name instead. SetDisplayNames then
    /// dereferences the input, so a null input throws in that case.
    /// </summary>
    public ExternalInputModel(string? name, string? displayName, bool isVideo, Input? input)
    {
        ExtInput = input;
        Name = name;
        if (isVideo)
        {
            CurrentVideoInput = input;
        }
        else
        {
            CurrentAudioInput = input;
        }

        InputSourceType = InputSourceType.ExtSource;
        DisplayCategory = LocalizedString.GetStringResource("Local");

        CheckManufacturer();
        CheckRegionCapture(string.IsNullOrEmpty(displayName) ? ExtInput?.Name ?? "" : displayName);

        SetDisplayNames(displayName!);
    }

    /// <summary>
    /// Throws if ExtInput is null; the ExtInput setter calls this only when the new value is not
    /// null. Names are rebuilt from the input, replacing any name passed to a constructor.
    /// </summary>
    public void UpdateNames()
    {
        // Cleared first because SetDisplayNames sets it only for full-screen capture names.
        // Without this, a later, different name would keep an earlier disabled flag.
        IsDisabled = false;

        Name = ExtInput!.Name;
        CheckRegionCapture(Name!);
        SetDisplayNames(Name!);

        ExtInputChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Applies only to capture-app names that begin with "Region Capture (Region". The ??= keeps an
    /// existing settings object across name updates instead of reloading it. Any other name drops
    /// it, and the base getters then fall back to the stored labels and flag.
    /// </summary>
    private void CheckRegionCapture(string displayName)
    {
        if (IsCaptureApp && displayName.StartsWith("Region Capture (Region"))
        {
            RegionCaptureSettings ??= new RegionCaptureSettings("AppDesktop.RegionCapture.settings");
        }
        else
        {
            RegionCaptureSettings = null;
        }
    }

    /// <summary>
    /// A null input leaves all three flags as they were. The last comparison is exact and
    /// case-sensitive, unlike the first two. The base class name check may later overwrite
    /// IsTeleconferencingApp.
    /// </summary>
    private void CheckManufacturer()
    {
        if (ExtInput is null)
            return;

        IsCaptureApp = !string.IsNullOrEmpty(ExtInput.Manufacturer) && string.Equals(ExtInput.Manufacturer, "CaptureApp", StringComparison.OrdinalIgnoreCase);
        IsIpCameraSource = !string.IsNullOrEmpty(ExtInput.Manufacturer) && string.Equals(ExtInput.Manufacturer, "IPCamera", StringComparison.OrdinalIgnoreCase);
        IsTeleconferencingApp = ExtInput.Manufacturer == "Teleconferencing";
    }

    private void SetDisplayNames(string displayName = "")
    {
        if (string.IsNullOrEmpty(displayName))
            displayName = ExtInput!.Name!;

        // Matches a bracketed, double-quoted, single-quoted or parenthesised span. Each .* is
        // greedy, so "A (b) c (d)" gives one match, "(b) c (d)".
        const string regEx = @"(\[.*\])|("".*"")|('.*')|(\(.*\))";
        // The category is the name with every span removed, and the item is the first span with
        // brackets and parentheses stripped (quotes stay). So "Fullscreen Capture (Screen 2)"
        // gives category "Fullscreen Capture" and item "Screen 2". A name with no span, or one
        // that is all a single span, keeps the whole name as the label and gets no sub-category.
        var categoryName = Regex.Replace(displayName, regEx, "").Trim();
        var itemName = Regex.Match(displayName, regEx).Value.Replace("[", "").Replace("]", "").Replace("(", "").Replace(")", "");
        if (!string.IsNullOrEmpty(itemName) && !string.IsNullOrEmpty(categoryName))
        {
            if (IsCaptureApp && displayName.StartsWith("Fullscreen Capture (Screen "))
            {
                IsDisabled = true;
                // "Screen " is seven characters, so the slice of "Screen 2" parses to 2. The item
                // is enabled and shown as "Screen 2: <friendly name>" only if an active display
                // has that MultiviewIndex; otherwise it stays disabled.
                if (itemName.Length > 7 && int.TryParse(itemName.AsSpan()[7..], out var screenNum))
                {
                    var screen = DisplayManager.GetActiveDisplays.FirstOrDefault(x => x.MultiviewIndex == screenNum);
                    if (screen is not null)
                    {
                        itemName = $"{itemName}: {screen.FriendlyName}";
                        IsDisabled = false;
                    }
                }
            }

            SubDisplayCategory = categoryName;
            DisplayItemLabel = itemName;
        }
        else
        {
            SubDisplayCategory = null;
            DisplayItemLabel = displayName;
        }
    }

    public int InputNum
    {
        get => m_InputNum;
        set
        {
            if (m_InputNum == value)
                return;

            m_InputNum = value;
            NotifyPropertyChanged("InputNum");
        }
    }

    public Input? ExtInput
    {
        get => m_ExtInput;
        set
        {
            if (m_ExtInput == value)
                return;

            // HandleEvents must run before the field changes, because it unsubscribes the input
            // still held in m_ExtInput. Manufacturer flags are refreshed before UpdateNames so
            // that region capture sees the new IsCaptureApp. A null value only unsubscribes and
            // leaves names and flags unchanged.
            HandleEvents(value);

            m_ExtInput = value;

            CheckManufacturer();
            if (m_ExtInput is not null)
                UpdateNames();

            NotifyPropertyChanged("ExtInput");
        }
    }

    private void HandleEvents(Input? newInput)
    {
        if (m_ExtInput is not null)
        {
            m_ExtInput.NameChanged -= OnExtInputNameChanged;
            m_ExtInput.ManufacturerChanged -= OnExtInputManufacturerChanged;
        }

        if (newInput is not null)
        {
            newInput.NameChanged += OnExtInputNameChanged;
            newInput.ManufacturerChanged += OnExtInputManufacturerChanged;
        }
    }

    /// <summary>
    /// Flags are refreshed first for the same reason as in the ExtInput setter. Both handlers are
    /// attached only to the current non-null input, which UpdateNames requires.
    /// </summary>
    private void OnExtInputManufacturerChanged(object? sender, EventArgs e)
    {
        CheckManufacturer();
        UpdateNames();
    }

    private void OnExtInputNameChanged(object? sender, EventArgs e)
    {
        UpdateNames();
    }

    public override ImageSource Thumbnail => GetExternalThumbnailSource() ?? HardwareThumbnail;

    /// <summary>
    /// Returns null, so Thumbnail uses the hardware icon, when there is no input or manufacturer,
    /// when the case-sensitive key lookup misses, or when the lookup throws.
    /// </summary>
    private ImageSource? GetExternalThumbnailSource()
    {
        if (m_ExtInput is null)
            return null;

        try
        {
            if (!string.IsNullOrEmpty(ExtInput!.Manufacturer) && m_ExtSourceToThumbnailMapping.TryGetValue(ExtInput.Manufacturer, out var imageSouce))
                return imageSouce;
            else
                return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Built once for the type and shared by every instance.
    /// </summary>
    private static Dictionary<string, ImageSource?> m_ExtSourceToThumbnailMapping = new Dictionary<string, ImageSource?> {
        { "Blackmagic Design", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_BlackMagic.png", UriKind.Absolute)) },
        { "Magewell", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Magewell.png", UriKind.Absolute)) },
        { "Matrox", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Matrox.png", UriKind.Absolute)) },
        { "AJA", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_AJA.png", UriKind.Absolute)) },
        { "ASPEN", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_ASPEN.png", UriKind.Absolute)) },
        { "BlueFish444", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_BlueFish444.png", UriKind.Absolute)) },
        { "DELTACAST", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_ZennoNia.png", UriKind.Absolute)) },
        { "JVC", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_JVC.png", UriKind.Absolute)) },
        { "Lorvolin", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Lorvolin.png", UriKind.Absolute)) },
        { "Sony", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Sony.png", UriKind.Absolute)) },
        { "Vaddio", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Vaddio.png", UriKind.Absolute)) },
        { "PTZOptics", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_PTZOptics.png", UriKind.Absolute)) },
        { "DirectShow", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Hardware_Icon.png", UriKind.Absolute)) },
        { "Apple", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Apple.png", UriKind.Absolute)) },
        { "ZennoNia", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_ZennoNia.png", UriKind.Absolute)) },
        { "Microsoft", new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Components.UI.RemoteCapture;component/Images/NDI_Skype.png", UriKind.Absolute)) }
    };
}
