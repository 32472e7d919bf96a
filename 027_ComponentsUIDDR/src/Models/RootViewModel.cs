/*
 * Tracks open ChangeBlocks at the root of a view-model tree. Creating a block registers it with
 * its owner, and Dispose or ChangedAndSync unregisters it, so Changing is true while any block is
 * open. Every access to the block list locks on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Components.UI.DDR.Models
{
    public class RootViewModel : ViewModel
    {
        private List<ChangeBlock> _changeBlocks;

        public class ChangeBlock : IDisposable
        {
            public RootViewModel Owner { get; private set; }

            public ChangeBlock(RootViewModel owner)
            {
                Owner = owner;
                lock (Owner._changeBlocks)
                {
                    Owner._changeBlocks.Add(this);
                }
            }

            #region "IDisposable Support"

            public void Dispose()
            {
                lock (Owner._changeBlocks)
                {
                    if (Owner._changeBlocks.Contains(this))
                        Owner._changeBlocks.Remove(this);
                }
            }

            #endregion
        }

        public RootViewModel() : base(null, null)
        {
            // The root is its own Owner, so Changing, which reads Owner._changeBlocks, works on
            // the root and on any node sharing it.
            Owner = this;
            _changeBlocks = new List<ChangeBlock>();
        }

        /// <summary>
        /// Removing an unknown or already-disposed block is a no-op; the base always returns true.
        /// </summary>
        public virtual bool ChangedAndSync(RootViewModel.ChangeBlock block)
        {
            lock (_changeBlocks)
            {
                if (_changeBlocks.Contains(block))
                    _changeBlocks.Remove(block);
            }
            return true;
        }

        public bool Changing
        {
            get
            {
                lock (Owner._changeBlocks)
                {
                    return Owner._changeBlocks.Count > 0;
                }
            }
        }
    }
}
