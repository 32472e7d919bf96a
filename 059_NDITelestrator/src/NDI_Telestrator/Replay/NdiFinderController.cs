/*
 * Keeps a list of NDI source names found on the network. The constructor creates a native find
 * instance and fills SourceNames at once. UpdateFindList rebuilds that list and a name-to-source
 * map from what the finder currently reports. GetIpAddress runs a fresh query for one name.
 * DestroyNDIFind releases the instance and sets the handle to zero, and later queries pass that
 * zero handle.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using ZennoNia;
using ZennoNia.NDI;

namespace NDI_Telestrator.Replay
{
    public class NdiFinderController
    {
        private IntPtr _findInstancePtr = IntPtr.Zero;

        private ObservableCollection<string> _sourceNames;

        public ObservableCollection<string> SourceNames => _sourceNames;

        private Dictionary<string, NDIlib.source_t> _sources = new Dictionary<string, NDIlib.source_t>();

        public NdiFinderController()
        {
            if (_sourceNames == null)
            {
                _sourceNames = new ObservableCollection<string>();
            }

            InitFind();
        }

        private void InitFind()
        {
            NDIlib.find_create_t NDIFindCreateDesc = new NDIlib.find_create_t();

            NDIFindCreateDesc.p_groups = IntPtr.Zero;
            // Local sources are included, so sources on this machine are listed too.
            NDIFindCreateDesc.show_local_sources = true;

            _findInstancePtr = NDIlib.find_create_v2(ref NDIFindCreateDesc);
            UpdateFindList();
        }

        public void DestroyNDIFind()
        {
            if (_findInstancePtr != IntPtr.Zero)
            {
                NDIlib.find_destroy(_findInstancePtr);
                _findInstancePtr = IntPtr.Zero;
            }
        }

        public void UpdateFindList(string getName = null)
        {
            uint sourceCount = 0;
            IntPtr p = NDIlib.find_get_current_sources(_findInstancePtr, ref sourceCount);

            // Both collections are rebuilt from scratch, and "None" is always the first entry, so
            // SourceNames holds one more item than the number of reported sources.
            _sourceNames.Clear();
            _sources.Clear();

            _sourceNames.Add("None");

            int sizeOfNDISource = Marshal.SizeOf(typeof(NDIlib.source_t));
            for (int i = 0; i < sourceCount; i++)
            {
                // The sources arrive as a contiguous native array of source_t. Element i sits at p
                // + i * size, so the third source (i = 2) starts at p + 2 * size.
                var ptrSource = IntPtr.Add(p, i * sizeOfNDISource);
                NDIlib.source_t source = (NDIlib.source_t)Marshal.PtrToStructure(ptrSource, typeof(NDIlib.source_t));

                string sourceFullName = UTF.Utf8ToString(source.p_ndi_name);
                // Dictionary.Add throws if two reported sources share the same full name.
                _sources.Add(sourceFullName, source);

                _sourceNames.Add(sourceFullName);
            }
        }

        public string GetIpAddress(string ndiName)
        {
            uint sourceCount = 0;
            IntPtr p = NDIlib.find_get_current_sources(_findInstancePtr, ref sourceCount);
            int sizeOfNDISource = Marshal.SizeOf(typeof(NDIlib.source_t));
            
            // An empty string is returned when no source name matches exactly.
            string ipAddress = string.Empty;
            for (int i = 0; i < sourceCount; i++)
            {
                var ptrSource = IntPtr.Add(p, i * sizeOfNDISource);
                NDIlib.source_t source = (NDIlib.source_t)Marshal.PtrToStructure(ptrSource, typeof(NDIlib.source_t));

                if (UTF.Utf8ToString(source.p_ndi_name).Equals(ndiName))
                {
                    ipAddress = UTF.Utf8ToString(source.p_url_address);
                    break;
                }
            }

            return ipAddress;
        }
    }
}
