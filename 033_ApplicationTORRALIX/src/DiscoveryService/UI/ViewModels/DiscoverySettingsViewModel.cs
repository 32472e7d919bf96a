/*
 * Holds the discovery-server connection settings and state for the UI, and drives connecting and
 * disconnecting. Initialize, run by the constructor, builds ConnectCommand, which runs Connect on
 * a background task, and maps the listener's IsConnected flag and ConnectionState onto status
 * text. Connect picks the target address from the access-manager settings, localhost or the typed
 * text, validates it, and hands it to ListenerService and then FinderService.
 * CheckIfDiscoveryAvailability reads the shared settings and watches that file, so later edits
 * refresh the stored addresses and may re-run ConnectCommand.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Data;
using Application.TORRALIX.DiscoveryService.UI.Services;
using Microsoft.Extensions.DependencyInjection;
using TORRALIX.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public sealed class DiscoverySettingsViewModel : BaseViewModel, IDiscoverySettingsData
{
    /// <summary>
    /// Created by CheckIfDiscoveryAvailability only when the settings file exists; disposed in
    /// Dispose before the base class.
    /// </summary>
    private FileSystemWatcher _fileWatcher;

    /// <summary>
    /// The first field holds the first entry of the configured DiscoveryServer value, and the
    /// second holds the whole comma-separated value.
    /// </summary>
    private string _accessDiscoverySettingsIp,
                   _accessDiscoverySettingsFullIPs;

    [Reactive] public string IPAddressString { get; set; }
    [Reactive] public bool IsValidIpAddress { get; set; }
    [Reactive] public EConnectionState ConnectionState { get; set; }
    [Reactive] public bool DiscoveryServerAvailability { get; set; }
    [Reactive] public bool UseAccessManagerSettings { get; set; }
    [Reactive] public bool UseLocalHost { get; set; }
    [Reactive] public bool ShowSenderAdvertiserOnly { get; set; }
    [Reactive] public string StatusMessage { get; set; }
    
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ConnectCommand { get; set; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> DisconnectCommand { get; set; }

    public DiscoverySettingsViewModel()
    {
        Initialize();
    }

    public override void Dispose()
    {
        _fileWatcher?.Dispose();
        base.Dispose();
    }

    public void Connect(ListenerService listenerService, FinderService finderService)
    {
        // Returns quietly when either service is missing, leaving all state unchanged.
        if (listenerService == null || finderService == null)
        {
            return;
        }
        
        listenerService.IsConnected = false;
        
        // Address priority: the access-manager setting first, then localhost, then the user's
        // text.
        if (UseAccessManagerSettings)
        {
            IPAddressString = _accessDiscoverySettingsIp;
        }
        else if (UseLocalHost)
        {
            IPAddressString = "127.0.0.1";
        }
        else
        {
            if (IPAddressString != null && IPAddressString.Contains(' '))
            {
                IPAddressString = new string(IPAddressString.Where(c => !char.IsWhiteSpace(c)).ToArray());
            }
        }

        ConnectionState = EConnectionState.Disconnected;

        CheckIfValidAddress(IPAddressString);

        // Invalid input stops here with ConnectionState left at Disconnected.
        if (!IsValidIpAddress)
        {
            return;
        }
        
        // FinderService is connected only when the listener accepts the address; with
        // access-manager settings it gets the full comma-separated list, while the listener gets
        // only the first entry.
        if (listenerService.Connect(IPAddressString))
        {
            finderService.Connect(UseAccessManagerSettings ? _accessDiscoverySettingsFullIPs : IPAddressString,
                                  ShowSenderAdvertiserOnly);
        }

        // Set whether or not the listener connected; this change produces the "Attempting to
        // connect" status text.
        ConnectionState = EConnectionState.Connecting;
    }
    
    public void CheckIfDiscoveryAvailability()
    {
        // With no settings registered in the host, the server is reported unavailable and no
        // watcher is started.
        var torralixSettings = NDIApplication._Host.Services.GetService<TORRALIXSettings>();

        if (torralixSettings == null)
        {
            DiscoveryServerAvailability = false;
            return;
        }

        var filePath = torralixSettings.GetSettingsFileName();
        var directoryName = Path.GetDirectoryName(filePath);
        var fileName = Path.GetFileName(filePath);
        
        if (File.Exists(filePath) &&
            !string.IsNullOrEmpty(directoryName) &&
            !string.IsNullOrEmpty(fileName))
        {
            // Watches only last-write changes to this one file; FileOnChanged then reloads it.
            _fileWatcher = new FileSystemWatcher
            {
                NotifyFilter = NotifyFilters.LastWrite,
                Path = directoryName,
                Filter = fileName
            };

            _fileWatcher.Changed += FileOnChanged;
            _fileWatcher.EnableRaisingEvents = true;
        }
        
        _accessDiscoverySettingsIp = ParseIp(torralixSettings.TORRALIXRoot.Networks?.DiscoveryServer);
        _accessDiscoverySettingsFullIPs = torralixSettings.TORRALIXRoot.Networks?.DiscoveryServer;
        DiscoveryServerAvailability = !string.IsNullOrEmpty(_accessDiscoverySettingsIp);

        // With no usable address the access-manager option is switched off, so Connect falls back
        // to localhost or the typed text.
        if (!DiscoveryServerAvailability)
        {
            UseAccessManagerSettings = false;
        }
    }

    public void CheckIfValidAddress(string newIp)
    {
        if (string.IsNullOrEmpty(newIp))
        {
            IsValidIpAddress = false;
            return;
        }

        if (IPAddress.TryParse(newIp, out _) && newIp.Split('.').Length == 4)
        {
            IsValidIpAddress = true;
        }
        else if (Uri.CheckHostName(newIp) == UriHostNameType.Dns)
        {
            IsValidIpAddress = true;
        }
        else
        {
            IsValidIpAddress = false;
        }
    }

    /// <summary>
    /// Runs on the watcher's thread. Any read or parse failure, such as the file still being
    /// written, is swallowed and the previous values stay.
    /// </summary>
    private void FileOnChanged(object source, FileSystemEventArgs e)
    {
        try
        {
            var discoveryValue = File.ReadAllText(e.FullPath);

            if (string.IsNullOrEmpty(discoveryValue))
            {
                return;
            }

            var result = JsonSerializer.Deserialize<TORRALIXSettings>(discoveryValue);
            
            if (result == null)
            {
                return;
            }

            // Kept to tell whether the first address actually changed.
            var lastValue = _accessDiscoverySettingsIp;
            
            _accessDiscoverySettingsIp = ParseIp(result.TORRALIXRoot.Networks?.DiscoveryServer);
            _accessDiscoverySettingsFullIPs = result.TORRALIXRoot.Networks?.DiscoveryServer;
            DiscoveryServerAvailability = !string.IsNullOrEmpty(_accessDiscoverySettingsIp);

            if (!DiscoveryServerAvailability)
            {
                UseAccessManagerSettings = false;
            }

            if (UseAccessManagerSettings && lastValue != _accessDiscoverySettingsIp &&
                ConnectionState == EConnectionState.Connecting && ConnectCommand != null &&
                ((ICommand)ConnectCommand).CanExecute(null))
            {
                // Subscribing is what starts the command's execution.
                ConnectCommand.Execute().Subscribe();
            }
        }
        catch
        {
            // ignored
        }
    }

    public void Initialize()
    {
        // Either service is null when the host is not built; ConnectCommand then does nothing.
        var listenerService = NDIApplication._Host?.Services.GetService<ListenerService>();
        var finderService = NDIApplication._Host?.Services.GetService<FinderService>();

        ConnectCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Run the connect command on a background thread to prevent UI lockup in bad scenarios.
            if (listenerService != null && finderService != null)
            {
                // Connect's property changes are therefore raised off the UI thread.
                await Task.Run(() => Connect(listenerService, finderService));
            }
        });
        
        ConnectCommand.AddToDisposables(this);
        
        DisconnectCommand.Subscribe(_ =>
        {
            listenerService?.Disconnect();
            finderService?.Disconnect();
            ConnectionState = EConnectionState.Disconnected;
        })
        .AddToDisposables(this);

        // Every change of the listener's IsConnected becomes Connected or Disconnected through
        // BoolToEnum.
        listenerService
           ?.WhenAnyValue(x => x.IsConnected)
           .Subscribe(BoolToEnum);

        // Only the Connecting and Connected states write StatusMessage; Disconnected leaves the
        // previous text in place.
        this.WhenAnyValue(x => x.ConnectionState)
           .Where(x => x == EConnectionState.Connecting)
           .Select(x => $"Attempting to connect at {IPAddressString}...")
           .BindTo(this, x => x.StatusMessage)
           .AddToDisposables(this);
        
        this.WhenAnyValue(x => x.ConnectionState)
           .Where(x => x == EConnectionState.Connected)
           .Select(x => $"Connected to Discovery Server at {IPAddressString}")
           .BindTo(this, x => x.StatusMessage)
           .AddToDisposables(this);
    }
    
    private void BoolToEnum(bool value)
    {
        ConnectionState = value ? EConnectionState.Connected : EConnectionState.Disconnected;
    }

    private static string ParseIp(string discoveryServerIp)
    {
        if (!string.IsNullOrEmpty(discoveryServerIp) && discoveryServerIp.Contains(','))
        {
            return discoveryServerIp.Split(',')[0];
        }
    
        return discoveryServerIp;
    }
}
