/*
 * Shows a numeric value as editable or read-only text and converts in both directions between the
 * two. TextSlider is a RangeBase whose templated TextBox is bound two-way to its Text property. A
 * change to Value reformats Text through the virtual GetUpdatedText, and a user edit of Text is
 * parsed back through the virtual GetUpdatedValue, clamped, and announced with ValueSetByUser.
 * Horizontal mouse drags step Value in SmallChange or LargeChange units while the cursor is hidden
 * and pinned. TimeCodeSlider, VolumeSlider and PercentageSlider override only the formatting and
 * parsing, while TimeCodeTextBox and TimeCodeTextBlock format a Seconds value as time code,
 * through TimeCodeUtilities, whenever one of their range or time properties changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;

using Framework.UI;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Minimum, Maximum, Value and DefaultValue default to double.MinValue or double.MaxValue,
	/// which IsValidValue treats as unset, so subclasses can show placeholder text until a real
	/// value arrives. If the template has no TextBox named PART_Text, Text is still kept but
	/// nothing is bound to it.
	/// </summary>
	[TemplatePart(Name=TextBlockTemplateName, Type=typeof(TextBox))]
	public class TextSlider : RangeBase
	{
		/// <summary>
		/// Restored by a Shift double-click, but only once it holds something other than
		/// double.MinValue or double.MaxValue; its default is double.MinValue.
		/// </summary>
		public static readonly DependencyProperty DefaultValueProperty;
		/// <summary>
		/// When false, a press records no drag origin and the resize cursor is not shown, so Value
		/// changes only through Text or code.
		/// </summary>
		public static readonly DependencyProperty AllowDraggingProperty;
		/// <summary>
		/// Horizontal pixels of drag per step; with the default 5, a 12-pixel move gives (int)(12 /
		/// 5) = 2 steps.
		/// </summary>
		public static readonly DependencyProperty PixelsPerChangeProperty;
		/// <summary>
		/// Its change callback parses the text back into Value unless UpdateText is the one writing
		/// it.
		/// </summary>
		public static readonly DependencyProperty TextProperty;

		/// <summary>
		/// Raised after a Shift double-click reset, once at the end of a drag, and after each Text
		/// change not made by UpdateText; the steps during a drag do not raise it.
		/// </summary>
		public event EventHandler ValueSetByUser;

		// Fields that manage how the value is set by dragging with the mouse.
		private bool m_IgnoreTextChanged;
		/// <summary>
		/// True only from crossing the horizontal drag threshold until StopMouseCapture; while true
		/// the mouse is captured and the cursor hidden.
		/// </summary>
		private bool m_IsDragging;
		/// <summary>
		/// Drag origin in control coordinates; it stays fixed for the whole drag because the cursor
		/// is moved back to it after each applied step.
		/// </summary>
		private Point m_MouseDownPoint;
		/// <summary>
		/// Set by a left press while dragging is allowed; mouse moves are ignored until it is set,
		/// and StopMouseCapture clears it.
		/// </summary>
		private bool m_MouseDownTriggered;
		/// <summary>
		/// Kept so its binding can be cleared when a new template is applied.
		/// </summary>
		private TextBox m_TextBlock;

		// Constant strings.
		private const string TextBlockTemplateName = "PART_Text";

		// --- Constructors --------------------------------------------------------------

		public TextSlider()
		{
			// The control itself takes no keyboard focus.
			Focusable = false;
			// Seeds Text from the starting Value through the virtual formatter, so a subclass
			// placeholder appears before any value is set.
			UpdateText();
		}

		static TextSlider()
		{
			// The full double range, with Value at double.MinValue, leaves the control in the
			// unset state that IsValidValue detects until a caller sets a real range and value.
			FrameworkPropertyMetadata minimumMetaData = new FrameworkPropertyMetadata(double.MinValue);
			MinimumProperty.OverrideMetadata(typeof(TextSlider), minimumMetaData);

			FrameworkPropertyMetadata maximumMetaData = new FrameworkPropertyMetadata(double.MaxValue);
			MaximumProperty.OverrideMetadata(typeof(TextSlider), maximumMetaData);

			FrameworkPropertyMetadata valueMetaData = new FrameworkPropertyMetadata(double.MinValue);
			ValueProperty.OverrideMetadata(typeof(TextSlider), valueMetaData);

			// Both steps default to 1; TimeCodeSlider replaces them with one frame's duration when
			// its FrameRate changes.
			FrameworkPropertyMetadata smallChangeMetaData = new FrameworkPropertyMetadata((double) 1);
			SmallChangeProperty.OverrideMetadata(typeof(TextSlider), smallChangeMetaData);

			FrameworkPropertyMetadata largeChangeMetaData = new FrameworkPropertyMetadata((double) 1);
			LargeChangeProperty.OverrideMetadata(typeof(TextSlider), largeChangeMetaData);

			PropertyMetadata defaultValueMetaData = new PropertyMetadata(double.MinValue);
			DefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(double), typeof(TextSlider), defaultValueMetaData);

			PropertyMetadata allowDraggingMetaData = new PropertyMetadata(true);
			AllowDraggingProperty = DependencyProperty.Register("AllowDragging", typeof(bool), typeof(TextSlider), allowDraggingMetaData);

			PropertyMetadata pixelsPerChangeMetaData = new PropertyMetadata(5.0);
			PixelsPerChangeProperty = DependencyProperty.Register("PixelsPerChange", typeof(double), typeof(TextSlider), pixelsPerChangeMetaData);

			// OnTextPropertyChanged is the path from typed text back into Value.
			PropertyMetadata textMetaData = new PropertyMetadata(string.Empty, OnTextPropertyChanged);
			TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextSlider), textMetaData);
		}

		// --- Public Properties ---------------------------------------------------------

		public double DefaultValue
		{
			get
			{
				return (double) GetValue(DefaultValueProperty);
			}

			set
			{
				SetValue(DefaultValueProperty, value);
			}
		}

		public bool AllowDragging
		{
			get
			{
				return (bool) GetValue(AllowDraggingProperty);
			}

			set
			{
				SetValue(AllowDraggingProperty, value);
			}
		}

		public double PixelsPerChange
		{
			get
			{
				return (double) GetValue(PixelsPerChangeProperty);
			}

			set
			{
				SetValue(PixelsPerChangeProperty, value);
			}
		}

		public string Text
		{
			get
			{
				return (string) GetValue(TextProperty);
			}

			set
			{
				SetValue(TextProperty, value);
			}
		}

		public bool IsDragging
		{
			get
			{
				return m_IsDragging;
			}
		}

		// --- Public Methods ------------------------------------------------------------

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaches the TextBox of a previous template so it no longer writes into Text.
			if (m_TextBlock != null)
			{
				BindingOperations.ClearBinding(m_TextBlock, TextBox.TextProperty);
			}

			m_TextBlock = GetTemplateChild(TextBlockTemplateName) as TextBox;

			if (m_TextBlock != null)
			{
				// TwoWay lets TextBox edits reach Text, and so OnTextPropertyChanged (by default
				// when the TextBox loses focus), and lets every UpdateText call show in the
				// TextBox.
				var textBinding = new Binding("Text");

				textBinding.Source = this;
				textBinding.Mode = BindingMode.TwoWay;

				m_TextBlock.SetBinding(TextBox.TextProperty, textBinding);
			}
		}

		// --- Event Handlers ------------------------------------------------------------

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// If DefaultValue is still unset, a Shift double-click falls through to the drag
			// branch like any other press.
			if (e.ClickCount > 1 && IsShiftPressed() && IsValidValue(DefaultValue))
			{
				// We got a double-click with the shift key pressed.  Set the value
				// to the default value.

				Value = DefaultValue;

				if (ValueSetByUser != null)
				{
					ValueSetByUser(this, new EventArgs());
				}
			}
			else if (AllowDragging == true)
			{
				// We got a normal click.  If mouse dragging is allowed, save the position
				// of the mouse click.  If the mouse gets dragged horizontally, we hide
				// the mouse and use all of the mouse motion to adjust the value.

				m_IsDragging = false;
				// Only the position is stored; dragging starts later, in OnPreviewMouseMove, after
				// enough horizontal movement, so a plain click still reaches the TextBox.
				m_MouseDownPoint = e.GetPosition(this);
				m_MouseDownTriggered = true;
			}

			// The press is never marked handled here and still reaches the templated parts.
			base.OnPreviewMouseLeftButtonDown(e);
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);

			// Moves count only while a press has armed dragging and the left button is still down.
			if (m_MouseDownTriggered == false || e.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}

			Point mousePosition = e.GetPosition(this);
			// Because the cursor is reset to the origin after each step, this offset is the motion
			// since the last applied step.
			Vector change = mousePosition - m_MouseDownPoint;

			// When the user moves the mouse when the left button is down, we
			// only want to start hiding the mouse and using all mouse motion
			// to set the value once the mouse has moved a certain distance.

			// If we haven't started hiding the mouse cursor, check to see
			// if the mouse cursor has moved a sufficient distance to start
			// hiding the cursor.  However, we don't want to hide the cursor
			// if the user is moving it up or down.  We want to wait until
			// the user tries to drag the value horizontally before we start
			// hiding the mouse cursor.

			if (m_IsDragging == false)
			{
				// Tiny or mostly vertical moves do not start a drag; once dragging, this threshold
				// is no longer checked.
				if (Math.Abs(change.X) <= SystemParameters.MinimumHorizontalDragDistance)
				{
					return;
				}

				// Saves undo state, captures the mouse and hides the cursor before the first step
				// is applied.
				StartMouseCapture();
			}

			// Change the value of this control based on how much the user has
			// dragged the mouse.  After updating the value, use native methods
			// to move the mouse cursor back to its original position.

			int valueChange = (int) (change.X / PixelsPerChange);

			// Truncation toward zero means moves shorter than PixelsPerChange give no step, and
			// returning without resetting the cursor lets them add up: 3 pixels and then 7 pixels
			// from the origin gives (int)(7 / 5) = 1 step.
			if (valueChange == 0)
			{
				return;
			}

			// Ctrl gives SmallChange steps, otherwise LargeChange; leftward drags give negative
			// steps. Three steps of 0.04 add 0.12, and RangeBase keeps the result within Minimum
			// and Maximum.
			Value = Value + valueChange * ((IsCtrlPressed()) ? SmallChange : LargeChange);

			// SetCursorPos takes screen coordinates, hence the conversion; pinning the hidden
			// cursor at the origin lets a drag go on without reaching the screen edge.
			mousePosition = PointToScreen(m_MouseDownPoint);
			NativeMethods.SetCursorPos((int) mousePosition.X, (int) mousePosition.Y);
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// After a real drag the release is marked handled, so it is not processed further as
			// an ordinary click.
			if (IsDragging == true)
			{
				e.Handled = true;
			}

			// Called on every release, so a press that never became a drag is disarmed too.
			StopMouseCapture();

			base.OnPreviewMouseLeftButtonUp(e);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			if (AllowDragging == true)
			{
				// Mouse.OverrideCursor applies to the whole application, which is why OnMouseLeave
				// clears it.
				Mouse.OverrideCursor = Cursors.SizeWE;
			}

			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			// Leaving the control ends any drag and disarms a pending press.
			StopMouseCapture();

			Mouse.OverrideCursor = null;
			base.OnMouseLeave(e);
		}

		protected override void OnValueChanged(double oldValue, double newValue)
		{
			// Runs for each drag step and each change made in code; UpdateText suppresses the Text
			// callback, so this does not loop back into Value.
			UpdateText();
			base.OnValueChanged(oldValue, newValue);
		}

		// --- Protected Methods ---------------------------------------------------------

		protected virtual string GetUpdatedText()
		{
			// Current-culture text of the raw double.
			return Value.ToString();
		}

		protected virtual double GetUpdatedValue()
		{
			// The base parser keeps the current Value, so on a plain TextSlider typed text is
			// replaced by UpdateValue's reformat.
			return Value;
		}

		// --- Private Methods -----------------------------------------------------------

		protected void UpdateText()
		{
			// Marks this Text write as coming from Value so OnTextPropertyChanged does not parse
			// it back and raise ValueSetByUser for a change the user did not make.
			m_IgnoreTextChanged = true;

			Text = GetUpdatedText();

			m_IgnoreTextChanged = false;
		}

		protected void UpdateValue()
		{
			double value = GetUpdatedValue();

			// Value is written only when parsing changed it, but Text is reformatted either way,
			// so rejected input is replaced; in a VolumeSlider at -6, typing "abc" restores "-6
			// dB".
			if (value != Value)
			{
				Value = value;
			}

			UpdateText();
		}

		protected virtual bool IsValidValue(double value)
		{
			// double.MinValue and double.MaxValue are the defaults of this file's range, value and
			// frame-rate properties, so either one counts as unset.
			return value != double.MaxValue && value != double.MinValue;
		}

		protected virtual bool IsValidText(string text)
		{
			// The base rule rejects only empty text; TimeCodeSlider narrows it and checks it in
			// GetUpdatedValue.
			return text.Length > 0;
		}

		protected bool IsShiftPressed()
		{
			return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
		}

		protected bool IsCtrlPressed()
		{
			return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
		}

		private void StartMouseCapture()
		{
			AddToUndoList();
			// SubTree capture keeps moves and the release coming to this control and its template
			// children after the cursor leaves it.
			Mouse.Capture(this, CaptureMode.SubTree);
			Mouse.OverrideCursor = Cursors.None;
			m_IsDragging = true;
		}

		private void StopMouseCapture()
		{
			// Only a real drag releases capture and raises ValueSetByUser; a plain click raises
			// nothing here.
			if (m_IsDragging == true)
			{
				if (Mouse.Captured == this)
				{
					Mouse.Capture(null);
				}

				Mouse.OverrideCursor = Cursors.SizeWE;

				Value = Value;

				if (ValueSetByUser != null)
				{
					ValueSetByUser(this, new EventArgs());
				}
			}

			// The press state is reset in every case so the next press starts fresh.
			m_MouseDownPoint = new Point();
			m_MouseDownTriggered = false;
			m_IsDragging = false;
		}

		private void AddToUndoList()
		{
			// Called once per drag, at its start; without a MainWindow of this type nothing is
			// saved.
			MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

			if (mainWindow != null)
			{
				mainWindow.SaveColumnInfoStates();
			}
		}

		// --- Static Methods ------------------------------------------------------------

		private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextSlider slider = d as TextSlider;

			// Writes made by UpdateText are ignored; only typed or external changes of Text are
			// parsed.
			if (slider == null || slider.m_IgnoreTextChanged == true)
			{
				return;
			}

			// UpdateValue parses, clamps, stores and reformats; the event follows even when the
			// parsed value equals the old one.
			slider.UpdateValue();

			if (slider.ValueSetByUser != null)
			{
				slider.ValueSetByUser(slider, new EventArgs());
			}
		}
	}

	/// <summary>
	/// Value is in seconds and is shown as time code at FrameRate; until both hold real values the
	/// text is the dashed placeholder, and typed text must pass the time-code character check.
	/// </summary>
	public class TimeCodeSlider : TextSlider
	{
		public static readonly DependencyProperty FrameRateProperty;
		public static readonly DependencyProperty ShowFullTimeCodeProperty;

		/// <summary>
		/// Shown while Value or FrameRate is unset, and also the default of Text for this type.
		/// </summary>
		private static readonly string ms_DefaultTimeCodeText;

		// --- Constructors --------------------------------------------------------------

		static TimeCodeSlider()
		{
			ms_DefaultTimeCodeText = "--:--:--:--";

			PropertyMetadata textProperty = new PropertyMetadata(ms_DefaultTimeCodeText);
			TextProperty.OverrideMetadata(typeof(TimeCodeSlider), textProperty);

			// Defaults to the double.MinValue sentinel, so no time code is formatted until a rate
			// is set.
			PropertyMetadata frameRateMetaData = new PropertyMetadata(double.MinValue, OnFrameRateChanged);
			FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(TimeCodeSlider), frameRateMetaData);

			// Defaults to true, so no digits are hidden unless a caller turns this off.
			PropertyMetadata showFullTimeCodeMetaData = new PropertyMetadata(true, OnShowFullTimeCodeChanged);
			ShowFullTimeCodeProperty = DependencyProperty.Register("ShowFullTimeCode", typeof(bool), typeof(TimeCodeSlider), showFullTimeCodeMetaData);
		}

		// --- Public Properties ---------------------------------------------------------

		public double FrameRate
		{
			get
			{
				return (double) GetValue(FrameRateProperty);
			}

			set
			{
				SetValue(FrameRateProperty, value);
			}
		}

		public bool ShowFullTimeCode
		{
			get
			{
				return (bool) GetValue(ShowFullTimeCodeProperty);
			}

			set
			{
				SetValue(ShowFullTimeCodeProperty, value);
			}
		}

		// --- Protected Methods ---------------------------------------------------------

		protected override string GetUpdatedText()
		{
			if (IsValidValue(Value) == false || IsValidValue(FrameRate) == false)
			{
				return ms_DefaultTimeCodeText;
			}

			var stringBuilder = new System.Text.StringBuilder(TimeCodeUtilities.ConvertSecondsToString(Value, FrameRate));
			int hoursAndMinutesCount = 0;

			// The hidden count comes from Maximum, not from the digits' values: under 60 seconds
			// the four hour and minute digits go, under an hour the two hour digits; a Maximum of
			// zero or less, or ShowFullTimeCode, keeps them all.
			if (Maximum < 60 && Maximum > 0 && ShowFullTimeCode == false)
			{
				hoursAndMinutesCount = 4;
			}
			else if (Maximum < 3600 && Maximum > 0 && ShowFullTimeCode == false)
			{
				hoursAndMinutesCount = 2;
			}

			// The TimeCodeSlider tries to hide digits that are 0 so that it can display
			// a time code value for short videos in a small space:
			//
			// 00:00:01:03 becomes 01:03
			// 00:10:05:09 becomes 10:05:09
			// 01:20:05:12 stays as 01:20:05:12

			while (hoursAndMinutesCount > 0)
			{
				// Each pass starts at the first digit and blanks it and the characters after it,
				// counting only digits. For 00:00:01:03 with a count of 4 it blanks "00:00", stops
				// at the next ':' with the count at 0 and blanks that colon, leaving "01:03" after
				// Trim.
				int index = 0;
				char digit = stringBuilder[index];

				while (digit < '0' || digit > '9')
				{
					index++;
					digit = stringBuilder[index];
				}

				while (true)
				{
					stringBuilder[index] = ' ';

					if (digit >= '0' && digit <= '9')
					{
						--hoursAndMinutesCount;
					}

					index++;
					digit = stringBuilder[index];

					// A character other than a digit, space, ':' or '.' ends the pass early; the
					// outer loop then starts another pass from the first digit still left.
					if (!((digit >= '0' && digit <= '9') || digit == ' ' || digit == ':' || digit == '.'))
					{
						break;
					}

					if (hoursAndMinutesCount == 0)
					{
						break;
					}
				}

				// The separator after the last hidden group is blanked so the result does not
				// begin with ':'.
				if (digit == ':' || digit == '.')
				{
					stringBuilder[index] = ' ';
				}
			}

			// Trim drops the blanked leading characters.
			return stringBuilder.ToString().Trim();
		}

		protected override double GetUpdatedValue()
		{
			// Invalid text leaves Value unchanged; UpdateValue then restores the formatted text.
			if (IsValidText(Text) == false)
			{
				return Value;
			}

			// The converter gets the rate and the current Value; its result is clamped, so with
			// Maximum 30 an entry worth 45 seconds becomes 30.
			double seconds = TimeCodeUtilities.ConvertStringToSeconds(Text, FrameRate, Value);

			if (seconds < Minimum)
			{
				seconds = Minimum;
			}
			else if (seconds > Maximum)
			{
				seconds = Maximum;
			}

			return seconds;
		}

		protected override bool IsValidText(string text)
		{
			if (base.IsValidText(text) == false)
			{
				return false;
			}

			for (int i = 0; i < text.Length; ++i)
			{
				// A sign may appear only as the first character; after that only digits, '.', ':',
				// ';' and spaces pass, so "-01:02" is accepted and "1m" rejected.
				bool isValid = (i == 0 && (text[i] == '+' || text[i] == '-')) ||
					char.IsDigit(text[i]) || text[i] == '.' || text[i] == ':' || text[i] == ' ' || text[i] == ';';

				if (isValid == false)
				{
					return false;
				}
			}

			return true;
		}

		// --- Static Methods ------------------------------------------------------------

		private static void OnFrameRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimeCodeSlider slider = d as TimeCodeSlider;

			if (slider == null)
			{
				return;
			}

			// A TimeCodeSlider is mapped to seconds.  But it would be nice if
			// the smallest granularity of the slider is the amount of time it
			// takes for a single frame to pass.  By setting the SmallChange and
			// LargeChange values to a single frame time, the user will have the
			// most granularity.

			slider.SmallChange = 1 / slider.FrameRate;
			// At 25 frames per second both steps are 0.04 seconds, so Ctrl makes no difference on
			// this slider.
			slider.LargeChange = 1 / slider.FrameRate;

			// Formatting depends on FrameRate, so the text is rebuilt now.
			slider.UpdateText();
		}

		private static void OnShowFullTimeCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimeCodeSlider slider = d as TimeCodeSlider;

			if (slider == null)
			{
				return;
			}

			// Digit hiding depends on this flag, so the text is rebuilt immediately.
			slider.UpdateText();
		}
	}

	/// <summary>
	/// Shows Value as whole decibels and reads back the number before the first space.
	/// </summary>
	public class VolumeSlider : TextSlider
	{
		protected override string GetUpdatedText()
		{
			if (IsValidValue(Value) == false)
			{
				return string.Empty;
			}

			// The cast truncates toward zero: -3.7 shows as "-3 dB" and 2.9 as "2 dB".
			return string.Format("{0} dB", (int) Value);
		}

		protected override double GetUpdatedValue()
		{
			double value = Value;
			// "-6 dB" splits into "-6" and "dB"; only the first token is parsed.
			string[] parts = Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			// Empty or all-space text gives no tokens, so value stays the current Value; an
			// unparsable first token also keeps Value. A null provider means current-culture
			// parsing.
			if (parts.Length > 0 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, null, out value) == false)
			{
				return Value;
			}

			// Typed values are clamped; with Maximum 6, "10 dB" becomes 6.
			if (value < Minimum)
			{
				value = Minimum;
			}
			else if (value > Maximum)
			{
				value = Maximum;
			}

			return value;
		}
	}

	/// <summary>
	/// Shows Value as a whole percentage and reads back the leading number.
	/// </summary>
	public class PercentageSlider : TextSlider
	{
		protected override string GetUpdatedText()
		{
			if (IsValidValue(Value) == false)
			{
				return string.Empty;
			}

			return string.Format("{0}%", (int) Value);
		}

		protected override double GetUpdatedValue()
		{
			double value = Value;
			// Splitting on '%' as well turns "50%", "50 %" and "50" into the same token "50".
			string[] parts = Text.Split(new char[] { ' ', '%' }, StringSplitOptions.RemoveEmptyEntries);

			if (parts.Length > 0 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, null, out value) == false)
			{
				return Value;
			}

			// Typed values are clamped, so "150%" with Maximum 100 becomes 100.
			if (value < Minimum)
			{
				value = Minimum;
			}
			else if (value > Maximum)
			{
				value = Maximum;
			}

			return value;
		}
	}

	/// <summary>
	/// Edits a time held in Seconds; changes to Seconds, FrameRate, Minimum or Maximum rewrite Text
	/// through UpdateDisplay, and callers read typed text back with UpdateSeconds.
	/// </summary>
	public class TimeCodeTextBox : TextBox
	{
		public static readonly DependencyProperty SecondsProperty;
		public static readonly DependencyProperty FrameRateProperty;
		public static readonly DependencyProperty MinimumProperty;
		public static readonly DependencyProperty MaximumProperty;
		/// <summary>
		/// Registered without a change callback, so toggling it takes effect only at the next
		/// UpdateDisplay.
		/// </summary>
		public static readonly DependencyProperty MinimizeDisplayedDigitsProperty;

		static TimeCodeTextBox()
		{
			PropertyMetadata secondsProperty = new FrameworkPropertyMetadata(0.0, PropertyChangedCallBack);
			SecondsProperty = DependencyProperty.Register("Seconds", typeof(double), typeof(TimeCodeTextBox), secondsProperty);

			PropertyMetadata frameRateProperty = new FrameworkPropertyMetadata(0.0, PropertyChangedCallBack);
			FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(TimeCodeTextBox), frameRateProperty);

			PropertyMetadata minimumProperty = new FrameworkPropertyMetadata(double.MinValue, PropertyChangedCallBack);
			MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(TimeCodeTextBox), minimumProperty);

			PropertyMetadata maximumProperty = new FrameworkPropertyMetadata(double.MaxValue, PropertyChangedCallBack);
			MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(TimeCodeTextBox), maximumProperty);

			PropertyMetadata minimizeDisplayedDigitsProperty = new FrameworkPropertyMetadata(false);
			MinimizeDisplayedDigitsProperty = DependencyProperty.Register("MinimizeDisplayedDigits", typeof(bool), typeof(TimeCodeTextBox),
				minimizeDisplayedDigitsProperty);
		}

		/// <summary>
		/// Raised on every UpdateSeconds call, whether or not Seconds changed.
		/// </summary>
		public event EventHandler TimeCodeUpdated;

		public double Seconds
		{
			get
			{
				return (double) GetValue(SecondsProperty);
			}

			set
			{
				SetValue(SecondsProperty, value);
			}
		}

		public double FrameRate
		{
			get
			{
				return (double) GetValue(FrameRateProperty);
			}

			set
			{
				SetValue(FrameRateProperty, value);
			}
		}

		public double Minimum
		{
			get
			{
				return (double) GetValue(MinimumProperty);
			}

			set
			{
				SetValue(MinimumProperty, value);
			}
		}

		public double Maximum
		{
			get
			{
				return (double) GetValue(MaximumProperty);
			}

			set
			{
				SetValue(MaximumProperty, value);
			}
		}

		public bool MinimizeDisplayedDigits
		{
			get
			{
				return (bool) GetValue(MinimizeDisplayedDigitsProperty);
			}

			set
			{
				SetValue(MinimizeDisplayedDigitsProperty, value);
			}
		}

		/// <summary>
		/// Updates the display with the latest values in the Seconds and FrameRate properties.
		/// </summary>
		public void UpdateDisplay()
		{
			// FrameRate defaults to 0, so Text is left untouched until a positive rate is set.
			if (FrameRate <= 0)
			{
				return;
			}

			if (MinimizeDisplayedDigits == false)
			{
				Text = TimeCodeUtilities.ConvertSecondsToString(Seconds, FrameRate);
				return;
			}

			var stringBuilder = new System.Text.StringBuilder(TimeCodeUtilities.ConvertSecondsToString(Seconds, FrameRate));
			int hoursAndMinutesToHideCount = 0;

			// Same count rule as TimeCodeSlider: four digits hidden under 60 seconds, two under an
			// hour, none otherwise.
			if (Maximum < 60 && Maximum > 0 && MinimizeDisplayedDigits == true)
			{
				hoursAndMinutesToHideCount = 4;
			}
			else if (Maximum < 3600 && Maximum > 0 && MinimizeDisplayedDigits == true)
			{
				hoursAndMinutesToHideCount = 2;
			}

			// The TimeCodeTextBox tries to hide digits that are 0 so that it can display
			// a time code value for short videos in a small space:
			//
			// 00:00:01:03 becomes 01:03
			// 00:10:05:09 becomes 10:05:09
			// 01:20:05:12 stays as 01:20:05:12

			while (hoursAndMinutesToHideCount > 0)
			{
				// Same blanking passes as in TimeCodeSlider.GetUpdatedText; 00:10:05:09 with a
				// count of 2 becomes 10:05:09.
				int index = 0;
				char digit = stringBuilder[index];

				while (digit < '0' || digit > '9')
				{
					index++;
					digit = stringBuilder[index];
				}

				while (true)
				{
					stringBuilder[index] = ' ';

					if (digit >= '0' && digit <= '9')
					{
						--hoursAndMinutesToHideCount;
					}

					index++;
					digit = stringBuilder[index];

					if (!((digit >= '0' && digit <= '9') || digit == ' ' || digit == ':' || digit == '.'))
					{
						break;
					}

					if (hoursAndMinutesToHideCount == 0)
					{
						break;
					}
				}

				if (digit == ':' || digit == '.')
				{
					stringBuilder[index] = ' ';
				}
			}

			Text = stringBuilder.ToString().Trim();
		}

		/// <summary>
		/// Updates the seconds with the latest information found in the Text property.
		/// </summary>
		public void UpdateSeconds()
		{
			// The result is clamped before storing; writing Seconds reformats Text through the
			// callback only when the value actually changes.
			double seconds = TimeCodeUtilities.ConvertStringToSeconds(Text, FrameRate, Seconds);

			if (seconds < Minimum)
			{
				seconds = Minimum;
			}
			else if (seconds > Maximum)
			{
				seconds = Maximum;
			}

			Seconds = seconds;

			if (TimeCodeUpdated != null)
			{
				TimeCodeUpdated(this, new EventArgs());
			}
		}

		/// <summary>
		/// Shared by Seconds, FrameRate, Minimum and Maximum.
		/// </summary>
		private static void PropertyChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			TimeCodeTextBox tctb = sender as TimeCodeTextBox;

			if (tctb == null)
			{
				return;
			}

			tctb.UpdateDisplay();
		}
	}

	/// <summary>
	/// Read-only counterpart of TimeCodeTextBox that shows the time code in parentheses.
	/// </summary>
	public class TimeCodeTextBlock : TextBlock
	{
		public static readonly DependencyProperty SecondsProperty;
		public static readonly DependencyProperty FrameRateProperty;
		public static readonly DependencyProperty MinimumProperty;
		public static readonly DependencyProperty MaximumProperty;
		public static readonly DependencyProperty MinimizeDisplayedDigitsProperty;

		static TimeCodeTextBlock()
		{
			PropertyMetadata secondsProperty = new FrameworkPropertyMetadata(0.0, PropertyChangedCallBack);
			SecondsProperty = DependencyProperty.Register("Seconds", typeof(double), typeof(TimeCodeTextBlock), secondsProperty);

			PropertyMetadata frameRateProperty = new FrameworkPropertyMetadata(0.0, PropertyChangedCallBack);
			FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(TimeCodeTextBlock), frameRateProperty);

			PropertyMetadata minimumProperty = new FrameworkPropertyMetadata(double.MinValue, PropertyChangedCallBack);
			MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(TimeCodeTextBlock), minimumProperty);

			PropertyMetadata maximumProperty = new FrameworkPropertyMetadata(double.MaxValue, PropertyChangedCallBack);
			MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(TimeCodeTextBlock), maximumProperty);

			PropertyMetadata minimizeDisplayedDigitsProperty = new FrameworkPropertyMetadata(false);
			MinimizeDisplayedDigitsProperty = DependencyProperty.Register("MinimizeDisplayedDigits", typeof(bool), typeof(TimeCodeTextBlock),
				minimizeDisplayedDigitsProperty);
		}

		public event EventHandler TimeCodeUpdated;

		public double Seconds
		{
			get
			{
				return (double) GetValue(SecondsProperty);
			}

			set
			{
				SetValue(SecondsProperty, value);
			}
		}

		public double FrameRate
		{
			get
			{
				return (double) GetValue(FrameRateProperty);
			}

			set
			{
				SetValue(FrameRateProperty, value);
			}
		}

		public double Minimum
		{
			get
			{
				return (double) GetValue(MinimumProperty);
			}

			set
			{
				SetValue(MinimumProperty, value);
			}
		}

		public double Maximum
		{
			get
			{
				return (double) GetValue(MaximumProperty);
			}

			set
			{
				SetValue(MaximumProperty, value);
			}
		}

		public bool MinimizeDisplayedDigits
		{
			get
			{
				return (bool) GetValue(MinimizeDisplayedDigitsProperty);
			}

			set
			{
				SetValue(MinimizeDisplayedDigitsProperty, value);
			}
		}

		/// <summary>
		/// Updates the display with the latest values in the Seconds and FrameRate properties.
		/// </summary>
		public void UpdateDisplay()
		{
			// As in TimeCodeTextBox, nothing is shown until FrameRate is positive, so no
			// parentheses appear either.
			if (FrameRate <= 0)
			{
				return;
			}

			if (MinimizeDisplayedDigits == false)
			{
				Text = TimeCodeUtilities.ConvertSecondsToString(Seconds, FrameRate).Trim();
			}
			else
			{
				var stringBuilder = new System.Text.StringBuilder(TimeCodeUtilities.ConvertSecondsToString(Seconds, FrameRate));
				int hoursAndMinutesToHideCount = 0;

				if (Maximum < 60 && Maximum > 0 && MinimizeDisplayedDigits == true)
				{
					hoursAndMinutesToHideCount = 4;
				}
				else if (Maximum < 3600 && Maximum > 0 && MinimizeDisplayedDigits == true)
				{
					hoursAndMinutesToHideCount = 2;
				}

				// The TimeCodeTextBlock tries to hide digits that are 0 so that it can display
				// a time code value for short videos in a small space:
				//
				// 00:00:01:03 becomes 01:03
				// 00:10:05:09 becomes 10:05:09
				// 01:20:05:12 stays as 01:20:05:12

				while (hoursAndMinutesToHideCount > 0)
				{
					// Same blanking passes as in TimeCodeTextBox.UpdateDisplay.
					int index = 0;
					char digit = stringBuilder[index];

					while (digit < '0' || digit > '9')
					{
						index++;
						digit = stringBuilder[index];
					}

					while (true)
					{
						stringBuilder[index] = ' ';

						if (digit >= '0' && digit <= '9')
						{
							--hoursAndMinutesToHideCount;
						}

						index++;
						digit = stringBuilder[index];

						if (!((digit >= '0' && digit <= '9') || digit == ' ' || digit == ':' || digit == '.'))
						{
							break;
						}

						if (hoursAndMinutesToHideCount == 0)
						{
							break;
						}
					}

					if (digit == ':' || digit == '.')
					{
						stringBuilder[index] = ' ';
					}
				}

				Text = stringBuilder.ToString().Trim();
			}

			// We use parentheses to display the time code.  Since this is a TextBlock,
			// the text will always wrap and require tall controls to show it.  Adding
			// parentheses ensures that it is shown on a single line.

			Text = "(" + Text + ")";
		}

		/// <summary>
		/// Updates the seconds with the latest information found in the Text property.
		/// </summary>
		public void UpdateSeconds()
		{
			// Same clamping and notification as TimeCodeTextBox.UpdateSeconds, but Text here is
			// whatever UpdateDisplay last wrote, parentheses included.
			double seconds = TimeCodeUtilities.ConvertStringToSeconds(Text, FrameRate, Seconds);

			if (seconds < Minimum)
			{
				seconds = Minimum;
			}
			else if (seconds > Maximum)
			{
				seconds = Maximum;
			}

			Seconds = seconds;

			if (TimeCodeUpdated != null)
			{
				TimeCodeUpdated(this, new EventArgs());
			}
		}

		/// <summary>
		/// Shared by Seconds, FrameRate, Minimum and Maximum.
		/// </summary>
		private static void PropertyChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			TimeCodeTextBlock tctb = sender as TimeCodeTextBlock;

			if (tctb == null)
			{
				return;
			}

			tctb.UpdateDisplay();
		}
	}
}
