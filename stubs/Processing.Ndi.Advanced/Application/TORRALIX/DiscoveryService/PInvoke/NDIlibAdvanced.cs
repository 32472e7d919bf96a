// Stand-in for the NDI Advanced SDK's P/Invoke class NDIlibAdvanced: the native NDI runtime is not here.
using System;

namespace Application.TORRALIX.DiscoveryService.PInvoke
{
    /// <summary>
    /// Finds nothing: every finder and listener create gives IntPtr.Zero, no listener is ever
    /// connected, and the source, receiver and event queries give no array. Connects and
    /// subscriptions are dropped. The structures hold the fields that the callers read and write.
    /// </summary>
    public static class NDIlibAdvanced
    {
        public struct NDIlib_find_create_t
        {
            public bool show_local_sources;
            public nint p_groups;
            public nint p_extra_ips;
        }

        public struct NDIlib_source_v2_t
        {
            public nint p_ndi_name;
            public nint p_url_address;
        }

        public struct NDIlib_send_listener_create_t
        {
            public nint p_url_address;
        }

        public struct NDIlib_sender_t
        {
            public nint p_uuid;
            public nint p_name;
            public nint p_address;
            public bool events_subscribed;
        }

        public struct NDIlib_recv_listener_create_t
        {
            public nint p_url_address;
        }

        public enum NDIlib_receiver_command_e
        {
            NDIlib_receiver_command_none = 0,
            NDIlib_receiver_command_connect = 1
        }

        public struct NDIlib_receiver_t
        {
            public nint p_uuid;
            public nint p_name;
            public nint p_input_uuid;
            public nint p_input_name;
            public nint p_address;
            public nint p_commands;
            public uint num_commands;
            public bool events_subscribed;
        }

        public struct NDIlib_listener_event
        {
            public nint p_uuid;
            public nint p_name;
            public nint p_value;
        }

        public static nint FindCreate(ref NDIlib_find_create_t settings, nint configuration) => IntPtr.Zero;

        public static void FindDestroy(nint finder)
        {
        }

        public static nint FindGetCurrentSources(nint finder, ref uint count)
        {
            count = 0;
            return IntPtr.Zero;
        }

        public static nint SenderListenerCreate(ref NDIlib_send_listener_create_t settings, nint configuration) => IntPtr.Zero;

        public static void SenderListenerDestroy(nint listener)
        {
        }

        public static bool SenderListenerIsConnected(nint listener) => false;

        public static nint SenderListenerGetCurrentSources(nint listener, ref uint count)
        {
            count = 0;
            return IntPtr.Zero;
        }

        public static void SendListenerSubscribeEvents(nint listener, nint senderUuid)
        {
        }

        public static void SendListenerUnsubscribeEvents(nint listener, nint senderUuid)
        {
        }

        public static nint SendListenerGetEvents(nint listener, ref uint count, uint timeoutMs)
        {
            count = 0;
            return IntPtr.Zero;
        }

        public static void SendListenerFreeEvents(nint listener, nint events)
        {
        }

        public static nint ReceiverListenerCreate(ref NDIlib_recv_listener_create_t settings, nint configuration) => IntPtr.Zero;

        public static void ReceiverListenerDestroy(nint listener)
        {
        }

        public static bool ReceiverListenerIsConnected(nint listener) => false;

        public static nint ReceiverListenerGetServerUrl(nint listener) => IntPtr.Zero;

        public static nint ReceiverListenerGetReceivers(nint listener, ref uint count)
        {
            count = 0;
            return IntPtr.Zero;
        }

        public static void ReceiverListenerSubscribeEvents(nint listener, nint receiverUuid)
        {
        }

        public static void ReceiverListenerUnsubscribeEvents(nint listener, nint receiverUuid)
        {
        }

        public static nint ReceiverListenerGetEvents(nint listener, ref uint count, uint timeoutMs)
        {
            count = 0;
            return IntPtr.Zero;
        }

        public static void ReceiverListenerFreeEvents(nint listener, nint events)
        {
        }

        public static void ReceiverListenerSendConnect(nint listener, nint receiverUuid, nint sourceName)
        {
        }
    }
}
