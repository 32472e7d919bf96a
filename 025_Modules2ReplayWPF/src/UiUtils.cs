/*
 * Collects static WPF helpers for walking element trees, fitting sizes to an aspect ratio, tying
 * popups to toggle buttons, confining the cursor and centering windows on the primary display, and
 * synthesizing keyboard input. On the keyboard path, SendText or SendKeys first calls
 * EnsureKeyboardFocus so some window is active. They then build a list of down and up messages
 * through the two GetKeyStateMessage overloads and pass the whole list to NativeMethods.SendInput
 * in one call. The popup helpers pair a Popup's IsOpen with a ToggleButton's IsChecked, and clear
 * only bindings they recognize by source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Framework.UI;
using Framework.UI.Graphics;

namespace Modules2.Replay.WPF
{
	public static partial class UiUtils
	{
		/// <summary>
		/// These overloads forward to fuller overloads, passing null for the extra arguments.
		/// </summary>
		public static T GetLogicalParent<T>(DependencyObject current) where T : DependencyObject
		{
			return GetLogicalParent<T>(current, null);
		}

		public static T GetLogicalChild<T>(DependencyObject current) where T : DependencyObject
		{
			return GetLogicalChild<T>(current, null);
		}

		public static T GetVisualParent<T>(this DependencyObject current) where T : DependencyObject
		{
			return GetVisualParent<T>(current, null, null);
		}

		public static T GetVisualParent<T>(DependencyObject current, DependencyObject root) where T : DependencyObject
		{
			return GetVisualParent<T>(current, root, null);
		}

		public static T GetVisualChild<T>(this DependencyObject current) where T : DependencyObject
		{
			return GetVisualChild<T>(current, null);
		}

		public static T GetVisualParentFromPoint<T>(this UIElement reference, Point point) where T : Visual
		{
			// The point is relative to reference; nothing hit gives default(T), and a hit on
			// reference itself is returned cast to T without a search.
			DependencyObject dependencyObject = reference.InputHitTest(point) as DependencyObject;
			if (dependencyObject == null)
			{
				return default(T);
			}
			if (reference == dependencyObject)
			{
				return reference as T;
			}
			return GetVisualParent<T>(dependencyObject, reference);
		}

		public static void ClipToPrimary(bool enabled)
		{
			if (!DisplayManager.PrimaryDisplay.IsAttached)
				return;
			// Either the dev_only setting or the session's dev_mode attribute counts as a dev
			// machine, and there the clip is never applied.
			bool isDevMachine = FrameWork.Versions.CLR.Access.Setting("dev_only") == "true" || Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on";

			System.Drawing.Rectangle rectangle = System.Drawing.Rectangle.Empty;
			if (enabled && !isDevMachine)
			{
				rectangle = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;
			}
			// Rectangle.Empty is assigned when clipping is disabled or skipped, so the cursor is
			// left unconfined.
			System.Windows.Forms.Cursor.Clip = rectangle;
		}

		[Obsolete("UiUtils.CenterWindowOnPrimary is deprecated, please use Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay instead.")]
		public static void CenterWindowOnPrimary(Window window)
		{
			if (!DisplayManager.PrimaryDisplay.IsAttached)
				return;
			// A window with no owner, or one whose owner is borderless, is placed by hand; all
			// others are centered on their owner.
			if (window.Owner == null || window.Owner.WindowStyle == WindowStyle.None)
			{
				System.Drawing.Rectangle bounds = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;
				window.WindowStartupLocation = WindowStartupLocation.Manual;
				// The window's Width and Height must be set. For bounds 0,0,1920,1080 and an
				// 800x600 window, Top = 0 + 540 - 300 = 240 and Left = 0 + 960 - 400 = 560.
				window.Top = bounds.Top + bounds.Height / 2 - window.Height / 2.0;
				window.Left = bounds.Left + bounds.Width / 2 - window.Width / 2.0;
				return;
			}
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		public static Size ConstraintSize(Size size, bool constraintToSquare)
		{
			// Uses the switcher's ratio when its properties are set and positive; otherwise 16:9.
			// The square flag overrides both.
			double aspectRatio = (Components.UI.Config.SwitcherProperties.PropertiesSet) ? Components.UI.Config.SwitcherProperties.AspectRatioDouble : 0.0;
			if (aspectRatio <= 0.0)
			{
				aspectRatio = 1.7777777777777777;
			}
			if (constraintToSquare)
			{
				aspectRatio = 1.0;
			}
			Size result = size;
			// Shrinks only the side that is too long. With 16:9, 1920x1200 becomes 1920x1080,
			// 1000x500 becomes about 888.9x500, and an already matching size is returned
			// unchanged.
			if (result.Height > result.Width / aspectRatio)
			{
				result.Width = result.Width;
				result.Height = result.Width / aspectRatio;
			}
			else if (result.Width > result.Height * aspectRatio)
			{
				result.Height = result.Height;
				result.Width = result.Height * aspectRatio;
			}
			return result;
		}

		public static void CloseParentPopup<T>(this T element) where T : DependencyObject
		{
			if (element == null)
			{
				return;
			}
			// Searches logical ancestors, so a popup reached only through the visual tree is not
			// found; a null element or no Popup ancestor does nothing.
			Popup logicalParent = GetLogicalParent<Popup>(element);
			if (logicalParent == null)
			{
				return;
			}
			logicalParent.IsOpen = false;
		}

		public static void ActivatePopup(Popup popup)
		{
			// The HwndSource is read from popup.Child, so the child must already be presented,
			// that is, the popup open.
			NativeMethods.SetForegroundWindow(((HwndSource)PresentationSource.FromVisual(popup.Child)).Handle);
		}

		public static void BindPopupToToggleButton(this ToggleButton button, Popup popup)
		{
			if (button == null || popup == null)
			{
				return;
			}
			// An existing PlacementTarget is kept; the button becomes the target only if none is
			// set.
			if (popup.PlacementTarget == null)
			{
				popup.PlacementTarget = button;
			}
			Binding binding = BindingOperations.GetBinding(popup, Popup.IsOpenProperty);
			// IsOpen is bound two-way to IsChecked, so toggling the button opens the popup and
			// closing the popup unchecks the button. The binding is not replaced if it already
			// uses this button as its source.
			if (binding == null || binding.Source != button)
			{
				Binding isOpenBinding = new Binding("IsChecked");
				isOpenBinding.Source = button;
				isOpenBinding.Mode = BindingMode.TwoWay;
				popup.SetBinding(Popup.IsOpenProperty, isOpenBinding);
			}
			binding = BindingOperations.GetBinding(button, UIElement.IsHitTestVisibleProperty);
			if (binding == null || binding.Source != popup)
			{
				// Through NegationConverter, the button ignores hit testing while the popup is
				// open and takes clicks again once it closes.
				Binding hitTestBinding = new Binding("IsOpen");
				hitTestBinding.Source = popup;
				hitTestBinding.Mode = BindingMode.OneWay;
				hitTestBinding.Converter = new NegationConverter();
				button.SetBinding(UIElement.IsHitTestVisibleProperty, hitTestBinding);
			}
		}

		public static void UnbindPopupToToggleButton(ToggleButton button, Popup popup)
		{
			if (button == null || popup == null)
			{
				return;
			}
			// Each binding is cleared only if its source is the paired element, so unrelated
			// bindings survive; PlacementTarget is cleared in every case.
			Binding binding = BindingOperations.GetBinding(button, UIElement.IsHitTestVisibleProperty);
			if (binding != null && binding.Source == popup)
			{
				BindingOperations.ClearBinding(button, UIElement.IsHitTestVisibleProperty);
			}
			binding = BindingOperations.GetBinding(popup, Popup.IsOpenProperty);
			if (binding != null && binding.Source == button)
			{
				BindingOperations.ClearBinding(popup, Popup.IsOpenProperty);
			}
			popup.PlacementTarget = null;
		}

		public static void CancelBoundUntoggle(ToggleButton button)
		{
			if (button == null)
			{
				return;
			}
			BindingExpression bindingExpression = button.GetBindingExpression(ToggleButton.IsCheckedProperty);
			if (bindingExpression == null)
			{
				return;
			}
			// Pushes the bound source value back into IsChecked, overriding a toggle made locally;
			// an unbound button is left as is.
			bindingExpression.UpdateTarget();
		}

		public static T GetTemplateChild<T>(Control control, string name) where T : class
		{
			if (control.Template == null)
			{
				return default(T);
			}
			// Returns null when there is no template, when the name is absent, or when the found
			// element is not a T.
			return control.Template.FindName(name, control) as T;
		}

		public static bool EnsureKeyboardFocus()
		{
			// If no window is active, the loop walks Application.Current.Windows from last to
			// first and activates the first visible one whose type is not named AdornerWindow; an
			// exception on one window skips to the next.
			Window window = Application.Current.Windows.OfType<Window>().SingleOrDefault((Window w) => w.IsActive);
			if (window == null)
			{
				for (int i = Application.Current.Windows.Count; i > 0; i--)
				{
					try
					{
						if (Application.Current.Windows[i - 1].IsVisible && Application.Current.Windows[i - 1].GetType().Name != "AdornerWindow")
						{
							Application.Current.Windows[i - 1].Activate();
							break;
						}
					}
					catch
					{
					}
				}
			}
			// Reports whether any element has keyboard focus, not whether activation succeeded.
			return Keyboard.FocusedElement != null;
		}

		public static void SendText(string text)
		{
			// An empty string returns before focus is touched; each character becomes a down
			// message followed by an up message.
			if (text.Length == 0)
			{
				return;
			}
			EnsureKeyboardFocus();
			List<NativeMethods.INPUT> list = new List<NativeMethods.INPUT>();
			foreach (char ch in text)
			{
				list.Add(GetKeyStateMessage(ch, true));
				list.Add(GetKeyStateMessage(ch, false));
			}
			NativeMethods.SendInput(list);
		}

		public static void SendKeys(params Key[] keys)
		{
			SendKeys(ModifierKeys.None, keys);
		}

		public static void SendKeys(ModifierKeys modifiers, params Key[] keys)
		{
			if (keys.Length == 0)
			{
				return;
			}
			EnsureKeyboardFocus();
			// Modifiers already held are neither pressed nor released here. For example,
			// SendKeys(Control, Key.C) with nothing held sends CONTROL down, C down, C up, CONTROL
			// up, while with Control already held it sends only C down and C up.
			bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
			bool alt = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
			bool control = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
			List<NativeMethods.INPUT> list = new List<NativeMethods.INPUT>();
			if (modifiers != ModifierKeys.None)
			{
				if (!shift && (modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
				{
					list.Add(GetKeyStateMessage(NativeMethods.VK.SHIFT, true));
				}
				if (!alt && (modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
				{
					list.Add(GetKeyStateMessage(NativeMethods.VK.MENU, true));
				}
				if (!control && (modifiers & ModifierKeys.Control) == ModifierKeys.Control)
				{
					list.Add(GetKeyStateMessage(NativeMethods.VK.CONTROL, true));
				}
			}
			// Each WPF Key is mapped to a Win32 virtual key through KeyInterop before its down and
			// up messages are queued.
			foreach (NativeMethods.VK vk in from k in keys
											select (NativeMethods.VK)KeyInterop.VirtualKeyFromKey(k))
			{
				list.Add(GetKeyStateMessage(vk, true));
				list.Add(GetKeyStateMessage(vk, false));
			}
			if (modifiers != ModifierKeys.None)
			{
				if (!shift && (modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
				{
					list.Add(GetKeyStateMessage(NativeMethods.VK.SHIFT, false));
				}
				if (!alt && (modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
				{
					list.Add(GetKeyStateMessage(NativeMethods.VK.MENU, false));
				}
				if (!control && (modifiers & ModifierKeys.Control) == ModifierKeys.Control)
				{
					list.Add(GetKeyStateMessage(NativeMethods.VK.CONTROL, false));
				}
			}
			NativeMethods.SendInput(list);
		}

		private static NativeMethods.INPUT GetKeyStateMessage(NativeMethods.VK vk, bool isDown)
		{
			NativeMethods.INPUT result = default(NativeMethods.INPUT);
			// Every message built by either overload gets type 1 and an otherwise zeroed keyboard
			// record.
			result.type = 1u;
			result.data.ki = default(NativeMethods.KEYBDINPUT);
			result.data.ki.wVk = (ushort)vk;
			result.data.ki.wScan = 0;
			result.data.ki.dwFlags = 0u;
			result.data.ki.time = 0u;
			result.data.ki.dwExtraInfo = IntPtr.Zero;
			if (!isDown)
			{
				// Flag 2 is OR-ed in for release messages, so a down and up pair differs only in
				// this bit.
				result.data.ki.dwFlags |= 2u;
			}
			// wScan is always 0 in this overload, so the high-byte test never matches, and only
			// membership in ExtendedKeys adds flag 1.
			if ((result.data.ki.wScan & 65280) == 57344 || ExtendedKeys.Contains(vk))
			{
				result.data.ki.dwFlags |= 1u;
			}
			return result;
		}

		private static NativeMethods.INPUT GetKeyStateMessage(char ch, bool isDown)
		{
			NativeMethods.INPUT result = default(NativeMethods.INPUT);
			result.type = 1u;
			result.data.ki = default(NativeMethods.KEYBDINPUT);
			result.data.ki.wVk = 0;
			// The character code travels in wScan with wVk 0 and flag 4 set, so any UTF-16 unit
			// can be sent without a virtual-key mapping.
			result.data.ki.wScan = ch;
			result.data.ki.dwFlags = 4u;
			result.data.ki.time = 0u;
			result.data.ki.dwExtraInfo = IntPtr.Zero;
			if (!isDown)
			{
				result.data.ki.dwFlags |= 2u;
			}
			// Adds flag 1 for character codes from 0xE000 to 0xE0FF; for example, 0xE001 & 0xFF00
			// gives 0xE000.
			if ((result.data.ki.wScan & 65280) == 57344)
			{
				result.data.ki.dwFlags |= 1u;
			}
			return result;
		}

		/// <summary>
		/// Virtual keys that GetKeyStateMessage marks with flag 1, checked by a linear Contains on
		/// each message.
		/// </summary>
		private static readonly NativeMethods.VK[] ExtendedKeys = new NativeMethods.VK[]
		{
			NativeMethods.VK.RMENU,
			NativeMethods.VK.RCONTROL,
			NativeMethods.VK.INSERT,
			NativeMethods.VK.DELETE,
			NativeMethods.VK.HOME,
			NativeMethods.VK.END,
			NativeMethods.VK.PRIOR,
			NativeMethods.VK.NEXT,
			NativeMethods.VK.LEFT,
			NativeMethods.VK.UP,
			NativeMethods.VK.RIGHT,
			NativeMethods.VK.DOWN,
			NativeMethods.VK.NUMLOCK,
			NativeMethods.VK.CANCEL,
			NativeMethods.VK.PRINT,
			NativeMethods.VK.DIVIDE
		};
	}
}
