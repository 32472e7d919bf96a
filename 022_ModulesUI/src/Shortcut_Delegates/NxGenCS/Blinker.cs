/*
 * Drives the blinking of button colours and T-bar LEDs on every connected surface using two
 * dispatcher timers that run on NxGenCS.TheTCHDLive's dispatcher. StartTicker starts the button
 * timer, and starts the T-bar timer only when NxGenCS.SendTbarLed is set; StopTickingFoo stops
 * whichever timer is running. On each button tick the code flips a shared blink phase, then queues
 * rgb messages per surface under ProcessOutgoingMsgs.objLock and finishes them. On each T-bar tick
 * it flips TBarLEDs.IsBlinking, sends tbar messages and switches that timer's own interval between
 * a blink rate and a solid rate.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Components.UI.Controls.Utilities;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
	internal static class Blinker
	{
		private const double FlexButtonBlinkIntervalTimerInterval = 555.3;
		private const double FlexTbarLedsTimerBlinkInterval = 197.5;
		private const double FlexTbarLedsTimerSolidInterval = 97.5;

		private static DispatcherTimer dispatcherBtnBlinkTimer;
		private static DispatcherTimer dispatcherTbarLedsBlinkTimer;
		static Blinker() {
			dispatcherBtnBlinkTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(FlexButtonBlinkIntervalTimerInterval), DispatcherPriority.Normal, ButtonBlinkerTick, NxGenCS.TheTCHDLive.Dispatcher);
			// The T-bar timer runs at Send priority, above the button timer's Normal priority.
			dispatcherTbarLedsBlinkTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(FlexTbarLedsTimerBlinkInterval), DispatcherPriority.Send, FlexLedBlinkerTick, NxGenCS.TheTCHDLive.Dispatcher);

		}

		public static void StartTicker() {
			dispatcherBtnBlinkTimer.Start();
			if (NxGenCS.SendTbarLed)
			{
				dispatcherTbarLedsBlinkTimer.Start();
			}
		}

		public static void StopTickingFoo() {
			if (dispatcherBtnBlinkTimer.IsEnabled) {
				dispatcherBtnBlinkTimer.Stop();
			}
			if (dispatcherTbarLedsBlinkTimer.IsEnabled) {
				dispatcherTbarLedsBlinkTimer.Stop();
			}
		}

		private static void ButtonBlinkerTick(object sender, EventArgs e) {
			var sendButtonResponse = false;
			// Starting from Blink false and SlowBlinking null, four ticks give null→true,
			// true→false, false (no case matches), then false→null. So SlowBlinking is true for
			// one tick in four, about every 2.2 s at 555.3 ms.
			ButtonCS.Blink = !ButtonCS.Blink;

			switch (ButtonCS.Blink) {
				case true when ButtonCS.SlowBlinking is null:
					ButtonCS.SlowBlinking = true;
					break;
				case false when ButtonCS.SlowBlinking == true:
					ButtonCS.SlowBlinking = false;
					break;
				case true when ButtonCS.SlowBlinking == true:
					ButtonCS.SlowBlinking = false;
					break;
				case false when ButtonCS.SlowBlinking == false:
					ButtonCS.SlowBlinking = null;
					break;
			}

			foreach (var flexKey in LazySingleton<NDItoSurfaceConnection>.Instance.FlexCSList.Keys) {
				lock (ProcessOutgoingMsgs.objLock) {
					// Only surfaces using the default colour scheme are driven here.
					if (flexKey.BtnColourScheme.IsSetupDefaultColours) {
						// Buttons that no longer should blink but are still marked blinking are
						// included so their colour can be restored.
						foreach (var btn in flexKey.GetButtonList.Where(Btn => Btn.ShouldBlink || Btn.IsBlinking)) {
							if (btn.ShouldBlink) {
								if (!btn.IsBlinking) {
									btn.IsBlinking = true;
								}
								var colour = string.Empty;
								// A slow-blinking button shows white only in the SlowBlinking-true
								// tick and its on colour otherwise.
								if (btn.SlowBlink) {
									switch (ButtonCS.SlowBlinking) {
										case true:
											colour = "0xFFFFFF";
											break;
										case false:
											colour = btn.ColourOn;
											break;
										case null:
											colour = btn.ColourOn;
											break;
									}
								}
								else if (ButtonCS.Blink) {
									// A fast-blinking button shows white in the Blink phase unless
									// it blinks with its own colours; it shows ColourOn in the
									// other phase.
									if (btn.ShouldBlinkUsingBtnColours) {
										colour = btn.ColourOn;
									}
									else {
										colour = "0xFFFFFF";
									}
								}
								else {
									colour = btn.ColourOn;
								}
								ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexKey, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, colour.AsSpan());
								sendButtonResponse = true;
							}
							else {
								if (btn.IsBlinking) {
									btn.IsBlinking = false;
									// Clears the blinking flag once and sends a single rgb message
									// through the overload that takes the button itself.
									ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexKey, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
									sendButtonResponse = true;
								}
							}
						}
						// One finish call per surface flushes all rgb messages queued for it.
						if (sendButtonResponse) {
							ProcessOutgoingMsgs.FinishProcessOutgoingMessage(flexKey, false);
						}
					}
				}

			}
		}

		private static void FlexLedBlinkerTick(object sender, EventArgs e) {
			TBarLEDs.IsBlinking = !TBarLEDs.IsBlinking;
			foreach (var flexKey in LazySingleton<NDItoSurfaceConnection>.Instance.FlexCSList.Keys) {

				// Only NxGenCS and FlexDual surfaces are handled, and a FlexDual lights the LEDs
				// of both stripe rows.
				switch (flexKey) {
					case NxGenCS:
						if (flexKey.TbarLeds is not null) {
							LightTbarLeds(flexKey, flexKey.TbarLeds);
						}
						break;

					case FlexPro.FlexDual dual:
						if (dual.StripeRowBot.TbarLeds is not null) {
							LightTbarLeds(flexKey, dual.StripeRowBot.TbarLeds);
						}
						if (dual.StripeRowTop.TbarLeds is not null) {
							LightTbarLeds(flexKey, dual.StripeRowTop.TbarLeds);
						}
						break;
				}
			}
		}

		private static void LightTbarLeds(IFlexCS flexCS, TBarLEDs tbarLeds) {
			lock (ProcessOutgoingMsgs.objLock) {
				// Because && binds tighter than ||, each surface type is gated by its own static
				// IsReadyToSendFullResponses flag.
				if (flexCS is NxGenCS && NxGenCS.IsReadyToSendFullResponses || flexCS is FlexPro.FlexDual && FlexPro.FlexDual.IsReadyToSendFullResponses) {
					bool needToFinishMsg = false;
					if (tbarLeds.FlexLEDState == TBarLEDs.FlexLedState.Blink) {
						if (TBarLEDs.IsSolid) {
							TBarLEDs.IsSolid = false;
						}
						// While blinking, each tick alternates between the LED hex and ZEROHex,
						// and the timer is held at 197.5 ms.
						ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexCS, ProcessOutgoingMsgs.MsgType.tbar, tbarLeds.ID, TBarLEDs.IsBlinking ? tbarLeds.SpanTbarLedHex : TBarLEDs.ZEROHex.AsSpan());
						if (dispatcherTbarLedsBlinkTimer.Interval != TimeSpan.FromMilliseconds(FlexTbarLedsTimerBlinkInterval)) {
							dispatcherTbarLedsBlinkTimer.Interval = TimeSpan.FromMilliseconds(FlexTbarLedsTimerBlinkInterval);
						}
						needToFinishMsg = true;
					}
					else if (tbarLeds.TbarLedHexLastSent != tbarLeds.SpanTbarLedHex.ToString() && tbarLeds.FlexLEDState == TBarLEDs.FlexLedState.Solid) {
						tbarLeds.TbarLedHexLastSent = tbarLeds.SpanTbarLedHex.ToString();
						TBarLEDs.IsSolid = true;
						// A StartUp or UiManualGrab source is cleared to None once a solid value
						// has been sent.
						if (tbarLeds.TBarActiveSource is TBarLEDs.TbarActiveSource.StartUp or TBarLEDs.TbarActiveSource.UiManualGrab) {
							tbarLeds.TBarActiveSource = TBarLEDs.TbarActiveSource.None;
						}

						ProcessOutgoingMsgs.BuildProcessOutgoingMessage(flexCS, ProcessOutgoingMsgs.MsgType.tbar, tbarLeds.ID, tbarLeds.SpanTbarLedHex);
						// The interval belongs to the single shared timer, so each surface's LED
						// state changes the tick rate for all surfaces.
						if (dispatcherTbarLedsBlinkTimer.Interval != TimeSpan.FromMilliseconds(FlexTbarLedsTimerSolidInterval)) {
							dispatcherTbarLedsBlinkTimer.Interval = TimeSpan.FromMilliseconds(FlexTbarLedsTimerSolidInterval);
						}
						needToFinishMsg = true;
					}

					if (needToFinishMsg) {
						ProcessOutgoingMsgs.FinishProcessOutgoingMessage(flexCS, false);
					}
				}
			}
		}
	}
}
