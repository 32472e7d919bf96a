/*
 * Relays licensing objects between processes and within this process through one lazily created
 * singleton. Send serializes a LicenseObject to XML, posts it to every local subscription and
 * copies it with WM_COPYDATA to each known external window. WndProc, hooked in by Init, does the
 * reverse: it collects peer window handles from the registered WINDOW_HANDLE_MSG and posts
 * deserialized WM_COPYDATA payloads to subscribers. Named kernel events carry simple cross-process
 * flags that are set, polled or waited on. Init must run with a window handle before any incoming
 * message is seen, and Dispose closes the event handles gathered along the way.
 */
using Framework.Licensing.Data;

using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Framework.Licensing
{
	public sealed class LicensingCommunicationServer : IDisposable
	{
		/// <summary>
		/// Lazy builds the instance once, thread-safely, on first access through Instance, so every
		/// static member shares the same lists, subscriptions and hook.
		/// </summary>
		private static readonly Lazy<LicensingCommunicationServer> _lazy = new(() =>
		{
			return new LicensingCommunicationServer();
		});

		private const string READY_EVENT_NAME = "76b7faa9-3827-438a-900b-200300d56dd5";
		private const string WATERMARK_EVENT_NAME = "c16d6bc7-231c-4df8-a956-b83d679636c8";
		private const string CONTROLLER_EVENT_NAME = "d5c4574f-06f0-4dbf-b502-6ac57d2362b2";
		private const string REGISTRATION_CHECK_EVENT_NAME = "f55c37ed-d736-4230-aeb8-8396d0a210ad";

		private const uint WM_COPYDATA = 0x004A;
		private const ulong SYNCHRONIZE = 0x00100000L;
		private const ulong EVENT_MODIFY_STATE = 0x00000002;
		private static LicensingCommunicationServer Instance => _lazy.Value;

		private nint m_hWnd = IntPtr.Zero;
		/// <summary>
		/// Every process that registers the same string gets the same message id, which lets peers
		/// recognise each other's handle announcements.
		/// </summary>
		private readonly uint m_wMsg;
		private HwndSource m_hwndSource;

		/// <summary>
		/// Each handle returned by GetEventHandle is kept here so Dispose can close it; every call
		/// adds another entry, even for the same name.
		/// </summary>
		private readonly List<nint> m_eventHandles = [];
		/// <summary>
		/// Targets for outgoing WM_COPYDATA, filled by RegisterExternalHandle and by announcements
		/// in WndProc; both check for duplicates before adding.
		/// </summary>
		private readonly List<nint> m_externalWindowHandles = [];
		private readonly ConcurrentDictionary<Guid, ISubscription> m_subscriptions = [];

		private LicensingCommunicationServer()
		{
			m_wMsg = RegisterWindowMessage("WINDOW_HANDLE_MSG");
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint RegisterWindowMessage(string lpString);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
		private static extern uint SendMessage(nint hWnd, uint Msg, nint wParam, nint lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
		private static extern uint SendMessage(nint hWnd, uint wMsg, nint wParam, ref COPYDATASTRUCT lParam);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
		private static extern bool CloseHandle(nint handle);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern nint CreateEvent(
			nint lpEventAttributes,
			[MarshalAs(UnmanagedType.Bool)] bool bManualReset,
			[MarshalAs(UnmanagedType.Bool)] bool bInitialState,
			string lpName);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool SetEvent(nint hEvent);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern nint OpenEvent(
			ulong desiredAccess,
			[MarshalAs(UnmanagedType.Bool)] bool inheritHandle,
			string lpName);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint WaitForSingleObject(
			nint hHandle,
			uint dwMilliseconds);

		/// <summary>
		/// Opens the event if another process already made it, otherwise creates it as manual-reset
		/// and unset, so once set it stays signaled for every waiter until reset.
		/// </summary>
		static private nint GetEventHandle(string eventName, ulong access)
		{
			nint hEvent = OpenEvent(access, true, eventName);

			if (hEvent == IntPtr.Zero)
			{
				hEvent = CreateEvent(IntPtr.Zero, true, false, eventName);
			}

			Instance.m_eventHandles.Add(hEvent);
			return hEvent;
		}

		static public void SetReadyEvent()
		{
			// Each setter logs through Send first, so subscribers and external windows see the
			// message before the event is signaled.
			Send(new LicenseMessage() { Message = "Ready event set." });
			_ = SetEvent(GetEventHandle(READY_EVENT_NAME, EVENT_MODIFY_STATE));
		}

		static public void SetWatermarkEvent()
		{
			Send(new LicenseMessage() { Message = "Watermark event set." });
			_ = SetEvent(GetEventHandle(WATERMARK_EVENT_NAME, EVENT_MODIFY_STATE));
		}

		static public void SetRegistrationCheckEvent()
		{
			Send(new LicenseMessage() { Message = "Registration check event set." });
			_ = SetEvent(GetEventHandle(REGISTRATION_CHECK_EVENT_NAME, EVENT_MODIFY_STATE));
		}

		static public void SetControllerEvent()
		{
			Send(new LicenseMessage() { Message = "Controller event set." });
			_ = SetEvent(GetEventHandle(CONTROLLER_EVENT_NAME, EVENT_MODIFY_STATE));
		}

		static public void SetNamedEvent(string name)
		{
			Send(new LicenseMessage() { Message = $"{name} event set." });
			_ = SetEvent(GetEventHandle(name, EVENT_MODIFY_STATE));
		}

		static public bool CheckWatermarkEvent()
		{
			Send(new LicenseMessage() { Message = "Checking watermark event..." });
			// A zero timeout makes this a poll: WaitForSingleObject returns 0 only when the event
			// is already signaled, and because the event is manual-reset the check leaves it set.
			bool result = WaitForSingleObject(GetEventHandle(WATERMARK_EVENT_NAME, SYNCHRONIZE), 0) == 0;
			Send(new LicenseMessage() { Message = $"Watermark event set: {result}." });
			return result;
		}

		/// <summary>
		/// Reports whether the named event exists without keeping it open: an opened handle means
		/// true; otherwise a temporary auto-reset event is created, the last Win32 error decides
		/// the result, and the handle is closed at once.
		/// </summary>
		public static bool EventAlreadyExist(string eventName)
		{
			Send(new LicenseMessage() { Message = $"Checking {eventName} event handle..." });
			nint eventHandle = OpenEvent(SYNCHRONIZE, false, eventName);
			if (eventHandle == IntPtr.Zero)
			{
				eventHandle = CreateEvent(IntPtr.Zero, false, false, eventName);
				var result = Marshal.GetLastWin32Error() == 2;
				CloseHandle(eventHandle);
				return result;
			}
			CloseHandle(eventHandle);
			return true;
		}

		static public bool CheckRegistrationCheckEvent()
		{
			Send(new LicenseMessage() { Message = "Checking registration check event..." });
			bool result = WaitForSingleObject(GetEventHandle(REGISTRATION_CHECK_EVENT_NAME, SYNCHRONIZE), 0) == 0;
			Send(new LicenseMessage() { Message = $"Registration check event set: {result}." });
			return result;
		}

		static public bool CheckControllerEvent()
		{
			Send(new LicenseMessage() { Message = "Checking controller event..." });
			bool result = WaitForSingleObject(GetEventHandle(CONTROLLER_EVENT_NAME, SYNCHRONIZE), 0) == 0;
			Send(new LicenseMessage() { Message = $"Controller event set: {result}." });
			return result;
		}

		static public void WaitForReadyEvent()
		{
			Send(new LicenseMessage() { Message = $"Waiting for ready event..." });
			// Blocks the calling thread until another process sets the ready event; if this is the
			// window's thread, WndProc cannot run meanwhile.
			_ = WaitForSingleObject(GetEventHandle(READY_EVENT_NAME, SYNCHRONIZE),
				(uint)TimeSpan.MaxValue.TotalMilliseconds
			);
			Send(new LicenseMessage() { Message = "Ready event set." });
		}

		static public LicensingCommunicationServer Init(nint hWnd)
		{
			// Only the first non-zero handle is taken; later calls return the instance unchanged,
			// and the hook is added once, so WndProc runs once per message.
			if (Instance.m_hWnd != IntPtr.Zero)
			{
				return Instance;
			}
			Send(new LicenseMessage() { Message = $"Licensing communication server initialized {hWnd}." });
			Instance.m_hWnd = hWnd;
			if (Instance.m_hwndSource == null)
			{
				Instance.m_hwndSource = HwndSource.FromHwnd(Instance.m_hWnd);
				Instance.m_hwndSource.AddHook(Instance.WndProc);
			}
			return Instance;
		}

		/// <summary>
		/// Returns false if any step throws, and whatever comes after the failing step is skipped;
		/// SendMessage results are ignored.
		/// </summary>
		static public bool Send<T>(T obj) where T : LicenseObject
		{
			try
			{
				foreach (var subscription in Instance.m_subscriptions.Values)
				{
					subscription.Post(obj);
				}

				var stringData = XmlUtil.Serialize(obj);
				// The length is the character count plus one, for example 100 characters give 101,
				// and the same value goes into both dwData and cbData.
				var length = stringData.Length + 1;

				var cds = new COPYDATASTRUCT
				{
					dwData = length,
					cbData = length,
					lpData = stringData
				};

				Instance.m_externalWindowHandles.ForEach(x =>
				{
					// SendMessage returns only after the receiving window has processed the
					// message, so cds stays valid for the whole exchange.
					_ = SendMessage(x, WM_COPYDATA, IntPtr.Zero, ref cds);
				});
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds a peer directly, without the announcement that WndProc otherwise relies on.
		/// </summary>
		static public void RegisterExternalHandle(nint destWindowHandle)
		{
			if (!Instance.m_externalWindowHandles.Contains(destWindowHandle))
			{
				Instance.m_externalWindowHandles.Add(destWindowHandle);
			}
		}

		static public void SendHandle(nint destWindowHandle, nint myWindowHandle)
		{
			Send(new LicenseMessage() { Message = $"Send handle {myWindowHandle} / {destWindowHandle}." });
			// The handle travels in wParam, which the peer's WndProc reads and stores as a target
			// for its own Send.
			SendMessage(destWindowHandle, Instance.m_wMsg, myWindowHandle, IntPtr.Zero);
		}

		internal void Unsubscribe(Guid id)
		{
			_ = m_subscriptions.TryRemove(id, out var _);
		}
		/// <summary>
		/// Subscriptions are keyed by SubscriptionId; Unsubscribe removes an entry by that same id.
		/// </summary>
		static public ISubscription Subscribe<T>(Action<T> callback, Dispatcher dispatcher = null) where T : LicenseObject
		{
			var subscription = new Subscription<T>(Instance, callback, dispatcher);
			_ = Instance.m_subscriptions.TryAdd(subscription.SubscriptionId, subscription);
			return subscription;
		}

		private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
		{
			if (msg == m_wMsg)
			{
				// Known handles are ignored, so a repeated announcement neither logs nor adds a
				// duplicate.
				if (m_externalWindowHandles.Contains(wParam))
				{
					return IntPtr.Zero;
				}

				Send(new LicenseMessage() { Message = $"External handle received {wParam}." });
				m_externalWindowHandles.Add(wParam);
			}

			if (msg == WM_COPYDATA)
			{
				// lParam points to the sender's COPYDATASTRUCT, whose lpData is marshalled back
				// into the XML string.
				var copyDataStruct = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
				if (!XmlUtil.TryDeserialize(copyDataStruct.lpData, out LicenseObject obj))
				{
					Send(new LicenseMessage() { Message = $"WM_COPYDATA Deserialization failed!" });
					return IntPtr.Zero;
				}
				// Incoming objects go only to local subscribers, not back out through Send, so a
				// message does not echo between processes.
				foreach (var subscription in Instance.m_subscriptions.Values)
				{
					subscription.Post(obj);
				}
				// Only a WM_COPYDATA that was successfully posted is marked handled; announcements
				// and failed payloads pass on to other hooks.
				handled = true;
			}

			return IntPtr.Zero;
		}

		public void Dispose()
		{
			// Only the event handles are closed; the WndProc hook and the subscriptions stay in
			// place.
			m_eventHandles.ForEach(x => CloseHandle(x));
		}
	}
}
