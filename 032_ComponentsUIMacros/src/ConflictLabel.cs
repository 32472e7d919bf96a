using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Components.UI.Macros;

/// <summary>
/// Label for controls.
/// </summary>
public partial class ConflictLabel
{
    #region Properties

    public ClickMode ClickMode
    {
        get
        {
            return (ClickMode)this.GetValue(ClickModeProperty);
        }
        set
        {
            this.SetValue(ClickModeProperty, value);
        }
    }

    public Brush Fill
    {
        get
        {
            return (Brush)this.GetValue(FillProperty);
        }
        set
        {
            this.SetValue(FillProperty, value);
        }
    }

    #endregion

    #region Variables

    private bool IsInDesignerMode = false;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs a new item.
    /// </summary>
    public ConflictLabel()
    {
        // Design mode is read once at construction; the mouse overrides use the cached value to
        // keep Click from firing in a designer.
        this.IsInDesignerMode = DesignerProperties.GetIsInDesignMode(this);
        this.InitializeComponent();
    }
    #endregion

    #region Dependency Objects

    public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register(
        nameof(ClickMode),
        typeof(ClickMode),
        typeof(ConflictLabel),
        new UIPropertyMetadata(ClickMode.Press));

    public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
        nameof(Fill),
        typeof(Brush),
        typeof(ConflictLabel),
        new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 144, 41, 11))));

    #endregion

    #region Delegates

    public event MouseButtonEventHandler Click;

    #endregion

    #region Methods

    /// <summary>
    /// Override for OnMouseEnter, passes the event up to the handler when not in design mode and the click mode is hover.
    /// </summary>
    /// <param name="e">MouseEventArgs containing needed information.</param>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
        // Hover mode raises Click on mouse enter; the synthetic args report the middle button
        // whatever the real input.
        if (!this.IsInDesignerMode && this.Click != null && (this.ClickMode == ClickMode.Hover))
        {
            MouseButtonEventArgs newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Middle);
            this.Click(this, newEvent);
            // A handler that marks the synthetic event handled also marks the original, stopping
            // further routing.
            e.Handled = newEvent.Handled;
        }
        base.OnMouseEnter(e);
    }

    /// <summary>
    /// Override for OnPreviewMouseLeftButtonDown, passes the event up to the handler when not in design mode and the click mode is press.
    /// </summary>
    /// <param name="e">MouseButtonEventArgs containing needed information.</param>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // Press mode raises Click on the tunnelling left-button-down, before child elements see
        // it.
        if (!this.IsInDesignerMode && this.Click != null && (this.ClickMode == ClickMode.Press))
        {
            MouseButtonEventArgs newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Middle);
            this.Click(this, newEvent);
            e.Handled = newEvent.Handled;
        }
        base.OnPreviewMouseLeftButtonDown(e);
    }

    /// <summary>
    /// Override for OnPreviewMouseLeftButtonUp, passes the event up to the handler when not in design mode and the click mode is release.
    /// </summary>
    /// <param name="e">MouseButtonEventArgs containing needed information.</param>
    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        // Release mode raises Click on the tunnelling left-button-up.
        if (!this.IsInDesignerMode && this.Click != null && (this.ClickMode == ClickMode.Release))
        {
            MouseButtonEventArgs newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Middle);
            this.Click(this, newEvent);
            e.Handled = newEvent.Handled;
        }
        base.OnPreviewMouseLeftButtonUp(e);
    }

    #endregion
}
