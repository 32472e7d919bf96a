/*
 * Two routing matrices connect NDI and Dante through native handles. The input matrix sends each
 * NDI source row's per-group selection to an NDI-to-Dante handle under a reusable receiver slot.
 * The output matrix creates eight fixed NDI senders and sends each output row's selection to a
 * Dante-to-NDI handle by row position. Both build the same per-group array, holding for each Dante
 * group the 1-based index of its first enabled mapping, or 0. Each native handle is created in the
 * constructor and released in the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace NdiToDante
{
    public class NdiInMatrixView : MatrixView
    {
        private const string Filename = "NdiInMatrix.xml";
        /// <summary>
        /// Native handle from ndi_to_dante_create; it is passed to every set_mapping call and
        /// destroyed in the finalizer.
        /// </summary>
        nint _NdiToDante;

        /// <summary>
        /// The saved matrix lives under the local application data folder, ending in
        /// ZennoNia\NDI\Routing\NdiInMatrix.xml.
        /// </summary>
        public override string SerializationPath
        {
            get
            {
                string localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return $"{localFolder}\\ZennoNia\\NDI\\Routing\\{Filename}";
            }
        }

        /// <summary>
        /// Receiver slot table: the list index is the rx_index sent to native code, and each entry
        /// holds the NDI source using that slot, or null when the slot is free.
        /// </summary>
        List<string> _NdiToDanteSlots = new List<string>();

        public NdiInMatrixView() : base()
        {
            _NdiToDante = DanteInterop.ndi_to_dante_create();
        }

        ~NdiInMatrixView()
        {
            DanteInterop.ndi_to_dante_destroy(_NdiToDante);
        }

        public override void HandleMappingsChange(Row row, AggregatedMapping aggregatedMapping)
        {
            // Rows not held by this matrix are ignored.
            if (Rows.Contains(row))
            {
                // Build groups for this row
                List<int> groups = new List<int>();
                for (int dg = 0; dg < Row.NumDanteGroups; dg++)
                {
                    groups.Add(0); // 1-based, so 0 is invalid
                    for (int i = 0; i < Row.NumMappingsPerChannel; i++)
                    {
                        // Only the lowest enabled mapping counts; e.g. if mappings 5 and 9 of
                        // group 2 are enabled, groups[2] becomes 6.
                        if (row.Mappings[dg, i].IsEnabled == true)
                        {
                            groups[dg] = i + 1;
                            break;
                        }
                    }
                }

                // See if any slot is assigned to this NDI source yet or see if
                // there is a free slot
                var rx_index = _NdiToDanteSlots.IndexOf(row.NdiSource);
                // A source keeps its slot across changes; a new source takes the first freed slot,
                // else the list grows by one.
                if (rx_index < 0)
                {
                    int slot_idx = _NdiToDanteSlots.IndexOf(null);

                    if (slot_idx >= 0)
                    {
                        _NdiToDanteSlots[slot_idx] = row.NdiSource;
                        rx_index = slot_idx;
                    }
                    else
                    {
                        rx_index = _NdiToDanteSlots.Count();
                        _NdiToDanteSlots.Add(row.NdiSource);
                    }
                }

                // Sent before the slot release below, so an emptied row still reaches native code
                // as an all-zero mapping under its old index.
                DanteInterop.ndi_to_dante_set_mapping(_NdiToDante, rx_index, row.NdiSource,
                    groups.Count(), groups.ToArray());

                // Clear the slot if this row is empty
                if (!groups.Any(map => map != 0))
                {
                    // Every group is 0, so the slot becomes reusable by the next new source.
                    _NdiToDanteSlots[rx_index] = null;
                }
            }
        }
    }

    public class NdiOutMatrixView : MatrixView
    {
        const int NumNdiOuts = 8;
        const string NdiOutName = "(OUT {0})";
        private const string Filename = "NdiOutMatrix.xml";
        nint _DanteToNdi;

        public override string SerializationPath
        {
            get
            {
                string localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return $"{localFolder}\\ZennoNia\\NDI\\Routing\\{Filename}";
            }
        }

        /// <summary>
        /// One sender pointer per output name, in creation order; they are destroyed in the
        /// finalizer.
        /// </summary>
        List<IntPtr> _ndiSendptrs = [];

        public NdiOutMatrixView() : base()
        {
            _DanteToNdi = DanteInterop.dante_to_ndi_create();

            List<string> ndiOutNames = new List<string>();
            for (int outputIndex = 0; outputIndex < NumNdiOuts; outputIndex++)
            {
                // Names are 1-based, e.g. outputIndex 0 gives "(OUT 1)".
                ndiOutNames.Add(string.Format(NdiOutName, outputIndex + 1));
            }

            UpdateRows(ndiOutNames);
            InitializeNdiOuts(ndiOutNames);
        }

        /// <summary>
        /// Releases the mapping handle, then every non-zero sender, and the NDI library itself
        /// last.
        /// </summary>
        ~NdiOutMatrixView()
        {
            DanteInterop.dante_to_ndi_destroy(_DanteToNdi);

            foreach (var ptr in _ndiSendptrs)
            {
                if (ptr != IntPtr.Zero)
                {
                    ZennoNia.NDIlib.send_destroy(ptr);
                }
            }
            ZennoNia.NDIlib.destroy();
        }

        public override void HandleMappingsChange(Row row, AggregatedMapping aggregatedMapping)
        {
            if (Rows.Contains(row))
            {
                // The row's position in Rows is the output index passed to native code.
                int index = Rows.IndexOf(row);

                // Build groups for this row
                List<int> groups = new List<int>();
                for (int dg = 0; dg < Row.NumDanteGroups; dg++)
                {
                    groups.Add(0); // 1-based, so 0 is invalid
                    for (int i = 0; i < Row.NumMappingsPerChannel; i++)
                    {
                        if (row.Mappings[dg, i].IsEnabled == true)
                        {
                            groups[dg] = i + 1;
                            break;
                        }
                    }
                }

                DanteInterop.dante_to_ndi_set_mapping(_DanteToNdi, index, groups.Count(), groups.ToArray());
            }
        }

        private void InitializeNdiOuts(IEnumerable<string> ndiOutputNames)
        {
            // A null name list creates no senders.
            if (ndiOutputNames == null)
            {
                return;
            }

            foreach (var name in ndiOutputNames)
            {
                IntPtr nameToPass = ZennoNia.NDI.UTF.StringToUtf8(name);

                // No groups and no video or audio clocking are requested for the sender.
                ZennoNia.NDIlib.send_create_t sendCreate = new ZennoNia.NDIlib.send_create_t
                {
                    p_ndi_name = nameToPass,
                    p_groups = IntPtr.Zero,
                    clock_video = false,
                    clock_audio = false
                };

                IntPtr sendPtr = ZennoNia.NDIlib.send_create(ref sendCreate);
                // The pointer is kept even if zero; the finalizer skips zero pointers.
                _ndiSendptrs.Add(sendPtr);

                // The UTF-8 name buffer is freed once send_create has returned.
                Marshal.FreeHGlobal(nameToPass);
            }
        }
    }
}
