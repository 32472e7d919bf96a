using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.Models;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;
using static Application.TORRALIX.DiscoveryService.UI.Models.Utils;
using Components.UI.Controls;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.DiscoveryService.UI.Services;

/// <summary>
/// A singleton service that provides the NDI Finder and Sender Listener logic
/// </summary>
public sealed class FinderService : ReactiveObjectBase, ISingletonService
{
    private readonly ObservableCollection<EventModel> _events = [];
    private nint _addressPointer = 0;
    private nint _ndiConfigPointer = 0;
    private nint _ndiSenderListenerConfigPointer = 0;
    private nint _ndiSenderListener = 0;
    private nint _ndiFinder = 0;
    private DispatcherTimer _timer;
    
    private bool _findLegacySources = true;
    private bool _needsVisibilityUpdate = true;

    /// <summary>
    /// The devices found on the network
    /// </summary>
    public ObservableCollection<DeviceViewModel> Devices { get; set; } = [];

    /// <summary>
    /// The sources found on the network
    /// </summary>
    public List<SourceViewModel> Sources { get; set; } = [];

    /// <summary>
    /// List of the filtered sources
    /// </summary>
    public ObservableCollection<SourceViewModel> SearchSources { get; set; } = [];

    /// <summary>
    /// Connection with the Discovery Server is valid and connected
    /// </summary>
    [Reactive] public bool IsConnected { get; set; }
    
    /// <summary>
    /// A new source is found
    /// </summary>
    public event EventHandler NewSource;

    /// <summary>
    /// Connects this instance.
    /// </summary>
    public void Connect(string address, bool showSendAdvOnly)
    {
        try
        {
            _findLegacySources = !showSendAdvOnly;
            
            // Calling Connect again tears down the previous finder, listener, timer and lists
            // first, so a reconnect always starts from empty collections.
            if (_ndiSenderListener != 0 || _ndiFinder != 0)
                Disconnect();

            // Create the find instance
            NDIlibAdvanced.NDIlib_find_create_t findCreate = new ()
            {
                show_local_sources = true,
                p_groups = 0,
                p_extra_ips = 0
            };

            // The doubled braces are escapes in the interpolated string, so this produces a JSON
            // configuration object whose only setting is the discovery server address.
            string configuration1 = $"{{\r\n    \"ndi\": {{\r\n        \"networks\": {{\r\n            \"discovery\": \"{address}\"\r\n        }}\r\n    }}\r\n}} ";
            string configuration2 = $"{{\r\n    \"ndi\": {{\r\n        \"vendor\": {{\r\n            \"name\": \"Selroto NDI AB\",\r\n            \"id\": \"{GetId()}\"\r\n        }}\r\n    }}\r\n}} ";
            // These three UTF-8 buffers are unmanaged memory that the finder and listener are
            // created with. Disconnect frees them only after both native instances are destroyed.
            _ndiConfigPointer = Marshal.StringToCoTaskMemUTF8(configuration1);
            _ndiSenderListenerConfigPointer = Marshal.StringToCoTaskMemUTF8(configuration2);
            _addressPointer = Marshal.StringToCoTaskMemUTF8(address);
            
            _ndiFinder = NDIlibAdvanced.FindCreate(ref findCreate, _ndiConfigPointer);
            
            // Create the sender Listener
            NDIlibAdvanced.NDIlib_send_listener_create_t sendListenerCreate = new ()
            {
                p_url_address = _addressPointer
            };

            _ndiSenderListener = NDIlibAdvanced.SenderListenerCreate(ref sendListenerCreate, _ndiSenderListenerConfigPointer);
            
            // The connection state is read here first and refreshed on each poll tick.
            IsConnected = NDIlibAdvanced.SenderListenerIsConnected(_ndiSenderListener);

            // Each tick polls every second on the UI dispatcher, so the collections bound to the
            // UI are only changed on that thread.
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += UpdateSourceList;
            _timer.Start();

            // Forces a visibility pass on the first tick so the current filter is applied to
            // whatever is found.
            _needsVisibilityUpdate = true;
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Disconnects this instance.
    /// </summary>
    public void Disconnect()
    {
        // The timer is stopped and cleared before the handles are destroyed. A tick that is
        // already queued then sees a null timer and returns instead of using the freed handles.
        _timer?.Stop();
        _timer = null;
        
        if (_ndiFinder != 0)
        {
            NDIlibAdvanced.FindDestroy(_ndiFinder);
            _ndiFinder = 0;
        }
        
        if (_ndiSenderListener != 0)
        {
            NDIlibAdvanced.SenderListenerDestroy(_ndiSenderListener);
            _ndiSenderListener = 0;
        }

        ClearServiceLists();
        
        Marshal.FreeCoTaskMem(_ndiConfigPointer);
        Marshal.FreeCoTaskMem(_ndiSenderListenerConfigPointer);
        Marshal.FreeCoTaskMem(_addressPointer);
        _ndiConfigPointer = 0;
        _ndiSenderListenerConfigPointer = 0;
        _addressPointer = 0;
    }

    /// <summary>
    /// Updates the source list.
    /// </summary>
    public void UpdateSourceList(object sender, EventArgs e)
    {
        // Guards against a tick that arrives after Disconnect.
        if (_timer == null) return;
        
        if (_ndiSenderListener != 0)
            IsConnected = NDIlibAdvanced.SenderListenerIsConnected(_ndiSenderListener);
        
        // Update all the sources
        UpdateSources();
        
        // Update the devices' and sources' visibility
        if (_needsVisibilityUpdate)
        {
            UpdateDevicesAndSourcesVisibility();
            _needsVisibilityUpdate = false;
        }
        
        // Update events
        UpdateEvents();
        // Events are parsed after the sources are updated, so events for sources added on this
        // tick can be matched to them.
        ProcessEvents();
    }

    /// <summary>
    /// Updates the show property of the legacy sources to show or not
    /// </summary>
    public void UpdateShownSources(bool? showSendAdvOnly)
    {
        // A null value leaves the current filter unchanged.
        if (!showSendAdvOnly.HasValue)
            return;
        
        _findLegacySources = !showSendAdvOnly.Value;
        UpdateDevicesAndSourcesVisibility();
    }
    
    /// <summary>
    /// Adds a network source to the list
    /// </summary>
    private void AddSource(SourceViewModel sourceToAdd)
    {
        // Try to add it to an existing device
        DeviceViewModel foundDevice = Devices.FirstOrDefault(x => x.MachineName == sourceToAdd.MachineName);
        if (foundDevice != null)
        {
            foundDevice.Sources.Add(sourceToAdd);
        }
        // Create a new device and add it
        else
        {
            foundDevice = new DeviceViewModel(sourceToAdd);
            Devices.Add(foundDevice);
        }
        
        // Check if any source from the devices has advertisers
        foundDevice.HasSenderAdvertisers = foundDevice.Sources.Any(x => x.IsAdvertiser);
        
        // The event is raised with a null sender and no details, once for each newly added source.
        NewSource?.Invoke(null, EventArgs.Empty);
        
        // Request visibility update for devices and sources
        _needsVisibilityUpdate = true;
    }
    
    /// <summary>
    /// Clears the services' lists.
    /// </summary>
    private void ClearServiceLists()
    {
        Devices.Clear();
        Sources.Clear();
    }

    /// <summary>
    /// Gets the sources by querying the find method
    /// </summary>
    private unsafe List<SourceViewModel> GetSources(List<SourceViewModel> curFoundSources)
    {
        // When the finder is gone, the given list is returned unchanged, and it may be null.
        if (_ndiFinder == 0 || _timer == null)
            return curFoundSources;
        
        curFoundSources ??= [];

        uint noSources = 0u; // The number of sources visible in the network
        nint ndiSources = NDIlibAdvanced.FindGetCurrentSources(_ndiFinder, ref noSources);
        if (ndiSources == 0)
            return curFoundSources;

        // The span points into memory owned by the finder and is read only within this call. The
        // unsigned count is cast to int for the span length.
        Span<NDIlibAdvanced.NDIlib_source_v2_t> sources = new (ndiSources.ToPointer(), (int)noSources);

        List<SourceViewModel> updatedSources = [];
        foreach (ref var source in sources)
        {
            string name = Marshal.PtrToStringUTF8(source.p_ndi_name);
            // Reusing the listener's view model when the name matches keeps the advertiser data.
            // Only sources that the finder reports end up in the result, so an advertiser that the
            // finder does not list is not returned.
            SourceViewModel updatedSource = curFoundSources.FirstOrDefault(x => x.FullName == name);
            // New finder-only sources start visible only when legacy sources are shown.
            updatedSource ??= new SourceViewModel(source)
            {
                Show = _findLegacySources
            };
            
            updatedSources.Add(updatedSource);
        }

        return updatedSources;
    }
    
    /// <summary>
    /// Gets the sources the sender listener and makes them sender advertisers
    /// </summary>
    private unsafe List<SourceViewModel> GetSourcesFromListener()
    {
        if (_ndiSenderListener == 0 || _timer == null) return null;

        uint noSources = 0u; // The number of sources visible in the network
        nint ndiSources = NDIlibAdvanced.SenderListenerGetCurrentSources(_ndiSenderListener, ref noSources);
        if (ndiSources == 0) return null;

        Span<NDIlibAdvanced.NDIlib_sender_t> sources = new (ndiSources.ToPointer(), (int)noSources);
        
        List<SourceViewModel> updatedSources = [];
        foreach (ref var source in sources)
        {
            SourceViewModel nextSource = new (source);
            // The subscription is made only for senders that report they are not yet subscribed,
            // so it is not repeated every second.
            if (!source.events_subscribed)
                NDIlibAdvanced.SendListenerSubscribeEvents(_ndiSenderListener,source.p_uuid);

            string name = Marshal.PtrToStringUTF8(source.p_name);
            // If the same name appears twice in one poll, the first sender wins.
            bool isContained = updatedSources.Any(x => x.FullName == name);
            if (!isContained)
            {
                nextSource.Show = true;
                updatedSources.Add(nextSource);
            }
        }
        
        return updatedSources;
    }
    
    /// <summary>
    /// Updates all the sources.
    /// </summary>
    private void UpdateSources()
    {
        // The advertisers are passed into GetSources so that matching finder entries keep their
        // advertiser view models. If the listener returns null, GetSources starts from an empty
        // list.
        List<SourceViewModel> advertisers = GetSourcesFromListener(); // Get all the advertisers
        List<SourceViewModel> updatedSources = GetSources(advertisers); // Get all the legacy sources and add the advertisers properties to them as well
        // Null happens only when the finder is gone and no advertisers were found. The master list
        // is then left untouched, and no missing counts are increased.
        if (updatedSources == null) return;
        
        // First remove the sources that don't exist anymore
        foreach (SourceViewModel curSource in Sources)
        {
            SourceViewModel matchingSource = updatedSources.FirstOrDefault(x => x.FullName == curSource.FullName);
            if (matchingSource is not null)
            {
                // Update reports whether the advertiser state changed. Only then are the device
                // flag and visibility recomputed.
                bool changedAdvertiser = curSource.Update(matchingSource);
                
                // Update the corresponding device
                DeviceViewModel foundDevice = Devices.FirstOrDefault(x => x.MachineName == curSource.MachineName);
                if (foundDevice != null)
                {
                    // Update the device's ip address
                    if (foundDevice.IpAddress != curSource.IpAddress)
                        foundDevice.IpAddress = curSource.IpAddress;
                    
                    // Update the device's advertiser flag
                    if (changedAdvertiser)
                    {
                        foundDevice.HasSenderAdvertisers = foundDevice.Sources.Any(x => x.IsAdvertiser);
                        
                        // A device is visible when legacy sources are shown, or when it has at
                        // least one advertiser.
                        foundDevice.Show = _findLegacySources || foundDevice.HasSenderAdvertisers;
                    }
                }
            }
            // Increase the missing count
            else
            {
                // A source that is missing from one poll is not removed at once. It only counts
                // the misses.
                curSource.MissingCount += 1;
            }
        }
        
        // Then add the ones that were not in the master list
        foreach (SourceViewModel curNewSource in updatedSources)
        {
            // This reference check skips instances that are already in the master list. The name
            // check below catches new instances that use an existing name.
            if (Sources.Contains(curNewSource)) continue;
            
            bool isContained = Sources.Any(x => x.FullName == curNewSource.FullName);
            if (!isContained)
            {
                int indexOf = updatedSources.IndexOf(curNewSource);
                // The new source is inserted at its position in the poll result so the finder's
                // order is followed. When that position is past the end, it is appended instead.
                if (indexOf <= Sources.Count)
                {
                    try
                    {
                        Sources.Insert(indexOf, curNewSource);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                else
                {
                    Sources.Add(curNewSource);
                }
                
                // Resets the counter because the source may be a reused instance.
                curNewSource.MissingCount = 0;
                AddSource(curNewSource);
            }
        }

        // Check for sources that are missing 5 update cycles
        List<SourceViewModel> devicesToRemove = Sources.ToList().Where(curSource => curSource.MissingCount >= 5).ToList();
        
        // Remove the missing sources
        foreach (SourceViewModel curSource in devicesToRemove)
        {
            // Pinned sources are never removed here. They stay listed and are marked as going
            // offline.
            if (curSource.IsPinned)
            {
                curSource.GoingOffline();
            }
            else
            {
                RemoveSource(curSource);
            }
        }
    }

    /// <summary>
    /// Collects the pending events of the sender listener.
    /// </summary>
    private unsafe void UpdateEvents()
    {
        if (_ndiSenderListener == 0 || _timer == null) return;

        uint noEvents = 0u; // The number of pending events
        nint ndiEvents = NDIlibAdvanced.SendListenerGetEvents(_ndiSenderListener, ref noEvents, 20);
        if (ndiEvents == 0) return;

        // The events are copied into managed models before the native buffer is freed below.
        Span<NDIlibAdvanced.NDIlib_listener_event> events = new (ndiEvents.ToPointer(), (int)noEvents);
        foreach (ref NDIlibAdvanced.NDIlib_listener_event ndiEvent in events)
        {
            _events.Add(new EventModel(ndiEvent));
        }
        
        NDIlibAdvanced.SendListenerFreeEvents(_ndiSenderListener, ndiEvents);
    }
    
    /// <summary>
    /// Updates the devices and sources visibility.
    /// </summary>
    private void UpdateDevicesAndSourcesVisibility()
    {
        // Show or hide the legacy sources
        Sources.Where(curSource => !curSource.IsAdvertiser).ForEach(x => x.Show = _findLegacySources);
        
        // Show all the legacy sources
        if (_findLegacySources)
        {
            foreach (DeviceViewModel curDevice in Devices)
            {
                curDevice.Show = true;
                
                // Show the legacy sources
                curDevice.Sources.ForEach(x => x.Show = true);
            }
        }
        else
        {
            Devices.ForEach(x =>
            {
                // Check if the device has advertisers, if so show it, otherwise don't show it
                x.Show = x.Sources.Any(curSource => curSource.IsAdvertiser || (curSource is { IsPinned: true, Show: true }));
            });
        }
    }

    /// <summary>
    /// Process all raised events
    /// </summary>
    private void ProcessEvents()
    {
        // An event that no source parses stays in the queue and is tried again on later ticks.
        if (_events.Count == 0) return;
        
        foreach (SourceViewModel curSource in Sources)
        {
            // ToList takes a copy so that events can be removed from the queue while it is
            // iterated.
            foreach (EventModel curEvent in _events.Where(x => x.Id == curSource.Id).ToList())
            {
                if (curSource.Information.ParseEvent(curEvent))
                {
                    _events.Remove(curEvent);
                }
            }

            // Runs for every source on each tick that has pending events, even when none of the
            // events matched that source.
            curSource.Information.PostEventsProcess();
        }
    }
    
    /// <summary>
    /// Removes the source from the list
    /// </summary>
    private void RemoveSource(SourceViewModel sourceToRemove)
    {
        // The source is removed from the master list even when no device matches its machine name.
        // In that case the unsubscribe and the device and search updates below do not run.
        Sources.Remove(sourceToRemove);
        
        // Remove it from the devices
        DeviceViewModel foundDevice = Devices.FirstOrDefault(x => x.MachineName == sourceToRemove.MachineName);
        if (foundDevice == null) return;
        
        NDIlibAdvanced.SendListenerUnsubscribeEvents(_ndiSenderListener, Marshal.StringToCoTaskMemUTF8(sourceToRemove.Id));
        foundDevice.Sources.Remove(sourceToRemove);
        // A device is removed once its last source is gone.
        if (foundDevice.Sources.Count == 0)
            Devices.Remove(foundDevice);
        
        // Also remove it from the search list it is there
        SearchSources.Remove(sourceToRemove);
        
        // Request visibility update for devices and sources
        _needsVisibilityUpdate = true;
    }
}
