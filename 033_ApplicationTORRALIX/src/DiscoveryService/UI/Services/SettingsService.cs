/*
 * Saves the whole DiscoveryServiceSettings through ApplicationSettingsService each time a property
 * changes on it or on its nested DiscoverySettingsModel. Both subscriptions are made in the
 * constructor and share one handler, so every single property change triggers a full save.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Data;
using System.ComponentModel;

namespace Application.TORRALIX.DiscoveryService.UI.Services
{
    /// <summary>
    /// Service that saves the discovery service settings whenever they change.
    /// </summary>
    public sealed class SettingsService : ISingletonService
    {
        private readonly DiscoveryServiceSettings m_serviceSettings;
        private readonly ApplicationSettingsService m_applicationSettingsService;

        public SettingsService(ApplicationSettingsService applicationSettingsService, DiscoveryServiceSettings serviceSettings)
        {
            m_serviceSettings = serviceSettings;
            m_applicationSettingsService = applicationSettingsService;
            m_serviceSettings.PropertyChanged += DiscoveryServiceSettings_PropertyChanged;
            // The nested model raises its own change events, so edits made on it are saved through
            // this second subscription.
            m_serviceSettings.DiscoverySettingsModel.PropertyChanged += DiscoveryServiceSettings_PropertyChanged;
        }

        private void DiscoveryServiceSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            m_applicationSettingsService.Save<DiscoveryServiceSettings>();
        }
    }
}
