/*
 * Plugin entry for user-defined stream targets, with a fixed name and identifier, multi-channel
 * selection allowed and an empty item collection.
 */
using System;
using System.Collections.ObjectModel;

using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming.Plugins
{
    /// <summary>
    /// A Custom Plugin.
    /// </summary>
    public sealed class CustomPlugin : Plugin
    {
        public override string Name => "Custom";
        public override bool AllowMultiChannelSelections => true;
        /// <summary>
        /// A new Guid is built on each read, but from the same fixed text, so every read yields an
        /// equal value.
        /// </summary>
        public override Guid Identifier => new Guid("2E8DCDD2-8CEF-4440-BF7A-7D317F9DE4D2");

        public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

        public CustomPlugin()
        {
            try
            {
                SelectableItemCollection = new ObservableCollection<SelectableItem>();
            }
            catch
            {
                //Ignore
            }
        }
    }
}
