/*
 * Tracks the health of AI plugins and decides which user notifications to raise about them. It
 * keeps shared static validity flags for the core, gaze and green-room features.
 * ValidateAllPlugins checks plugin folders on disk and collects the messages to show.
 * ProcessSwitcherAIMessage applies one runtime error report, posts a notification at once and
 * saves the plugin states to the session. Both keep two registry flags under the HKLM Version key
 * in step with whether any plugin is failing. VizAIPlugins must be assigned before either of them
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Config;
using Framework.UI.Localization;
using Microsoft.Win32;

namespace Modules.UI
{
	public class VizAIPluginChecker
	{
		/// <summary>
		/// Cached result of the last registry read in WasVizAIPluginEverInstalled; it is left
		/// unchanged when the registry key is absent or the read throws.
		/// </summary>
		public static bool WasAnyVizAIPluginEverInstalled { get; set; } = false;
		/// <summary>
		/// The three validity flags are shared by ValidateAllPlugins and ProcessSwitcherAIMessage,
		/// so a per-feature update in one builds on what the other last set.
		/// </summary>
		public static bool IsCorePluginValid { get; set; } = true;
		public static bool IsGazePluginValid { get; set; } = true;
		public static bool IsGreenRoomPluginValid { get; set; } = true;
		/// <summary>
		/// Starts as null; every method that loops over or searches this list assumes it has been
		/// filled, and plugin names are expected to be unique.
		/// </summary>
		public static List<VizAIPlugin> VizAIPlugins { get; set; } = null;

		/// <summary>
		/// Picks the localized text by plugin and by source: a runtime switcher error or a missing
		/// install. Any other plugin name yields an empty string.
		/// </summary>
		public static string GetPluginNotificationMessage( VizAIPluginName pluginName, bool switcherError )
		{
			if ( pluginName == VizAIPluginName.VizAiCorePlugin )
			{
				if ( switcherError )
				{
					return Strings.SwitcherErrorVizAiCorePlugin;
				}

				return Strings.MissingVizAiCorePlugin;
			}

			else if ( pluginName == VizAIPluginName.VizAiPoseTrackerPlugin )
			{
				if ( switcherError )
				{
					return Strings.SwitcherErrorVizAiPoseTrackerPlugin;
				}

				return Strings.MissingVizAiPoseTrackerPlugin;
			}

			else if ( pluginName == VizAIPluginName.VizAiNvVFXPlugin )
			{
				if ( switcherError )
				{
					return Strings.SwitcherErrorVizAiNvVFXPlugin;
				}

				return Strings.MissingVizAiNvVFXPlugin;
			}

			return string.Empty;
		}

		/// <summary>
		/// Alias that forwards to WasVizAIPluginEverInstalled with no extra logic.
		/// </summary>
		public static bool WasGalvavikAIPluginEverInstalled() => WasVizAIPluginEverInstalled();

		public static bool WasVizAIPluginEverInstalled()
		{
			bool wasEverInstalled = false;

			string reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZennoNia\Version";
			string key = "VizAIPluginInstallationDate";

			try
			{
				// Registry.GetValue returns null when the key itself is missing and the "" default
				// when only the value is missing, so both cases end up as false.
				var regValue = Registry.GetValue( reg_key, key, "" );
				if ( regValue != null )
				{
					// Any non-empty installation date counts as installed; the value's content is
					// not checked.
					WasAnyVizAIPluginEverInstalled = !string.IsNullOrEmpty( regValue.ToString() );
					wasEverInstalled = WasAnyVizAIPluginEverInstalled;
				}
			}
			catch
			{ }

			return wasEverInstalled;
		}

		public static bool VizAIPluginInstallerCompletedSuccessfully()
		{
			string reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZennoNia\Version";
			string key = "VizAIEnablePluginsInstallation";

			try
			{
				// The same registry value is read three ways: "1" means installation enabled, and
				// "2" means the installer finished. A missing value falls back to "0".
				var regValue = Registry.GetValue( reg_key, key, "0" );
				if ( regValue != null )
				{
					return ( regValue.ToString() == "2" );
				}
			}
			catch
			{ }

			return false;
		}

		public static bool IsVizAIPluginInstallationEnabled()
		{
			string reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZennoNia\Version";
			string key = "VizAIEnablePluginsInstallation";

			try
			{
				var regValue = Registry.GetValue( reg_key, key, "0" );
				if ( regValue != null )
				{
					string value = regValue.ToString();
					if ( !string.IsNullOrEmpty( value ) )
					{
						if ( value == "1" )
						{
							return true;
						}
					}
				}
			}
			catch
			{ }

			return false;
		}

		public static void SetRegisterEnablePluginsInstallation( bool enableInstallation )
		{
			string reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZennoNia\Version";
			string key = "VizAIEnablePluginsInstallation";

			try
			{
				// Writes are best effort: a failure, such as lacking rights to write under HKLM,
				// is swallowed, so the flag can stay stale.
				Registry.SetValue( reg_key, key, enableInstallation ? "1" : "0" );
			}
			catch
			{ }
		}

		public static bool IsVizAIInstallationDueToMissingPluginsEnabled()
		{
			string reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZennoNia\Version";
			string key = "VizAIInstallationDueToMissingPlugins";

			try
			{
				var regValue = Registry.GetValue( reg_key, key, "0" );
				if ( regValue != null )
				{
					string value = regValue.ToString();
					if ( !string.IsNullOrEmpty( value ) )
					{
						if ( value == "1" )
						{
							return true;
						}
					}
				}
			}
			catch
			{ }

			return false;
		}

		public static void SetRegisterInstallationDueToMissingPlugins( bool arePluginsMissing )
		{
			string reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\ZennoNia\Version";
			string key = "VizAIInstallationDueToMissingPlugins";

			try
			{
				Registry.SetValue( reg_key, key, arePluginsMissing ? "1" : "0" );
			}
			catch
			{ }
		}

		/// <summary>
		/// Returns the messages to show keyed by plugin, plus a flag that is true when any plugin
		/// moved between failing and healthy. It also updates each plugin's missing state and the
		/// shared validity flags.
		/// </summary>
		public static Tuple<Dictionary<VizAIPluginName, string>, bool> ValidateAllPlugins()
		{
			Dictionary<VizAIPluginName, string> pluginsToShow = new Dictionary<VizAIPluginName, string>();

			bool wasDetectedAnAIPluginError = IsVizAIPluginInstallationEnabled();
			bool installationDueToMissingPlugins = IsVizAIInstallationDueToMissingPluginsEnabled();

			bool anyAiPluginReportedError = false;
			bool aPluginStateWasRestored = false;

			VizAIPlugin pluginToPost = null;

			// Flags are reset first so only failures found in this pass clear them; a plugin that
			// recovers restores its feature here.
			IsCorePluginValid = true;
			IsGazePluginValid = true;
			IsGreenRoomPluginValid = true;

			foreach ( var plugin in VizAIPlugins )
			{
				plugin.IsPluginMissing = !Directory.Exists( plugin.PluginPath );
				// A plugin counts as failing if its folder is gone or the switcher last reported
				// an error for it, even when the folder exists.
				anyAiPluginReportedError |= ( plugin.SwitcherReportedError || plugin.IsPluginMissing );

				if ( plugin.IsPluginMissing || plugin.SwitcherReportedError )
				{
					// A plugin that starts failing while it was not previously marked missing also
					// counts as a state change.
					if ( !plugin.IsPluginPreviousStateMissing )
					{
						aPluginStateWasRestored = true;
					}

					// A failure of an All-scope plugin disables every feature and makes that
					// plugin the anchor for notification bookkeeping below.
					if ( plugin.AIFeatureAffected == VizAIFeatureAffected.All )
					{
						pluginToPost = plugin;

						IsCorePluginValid = false;
						IsGazePluginValid = false;
						IsGreenRoomPluginValid = false;
					}

					else if ( plugin.AIFeatureAffected == VizAIFeatureAffected.GazeRedirect )
					{
						IsGazePluginValid = false;
					}

					else if ( plugin.AIFeatureAffected == VizAIFeatureAffected.GreenRoom )
					{
						IsGreenRoomPluginValid = false;
					}

					if ( !plugin.IsNotificationPosted )
					{
						// Plugins that already posted a notice are skipped. Add throws if two
						// plugins share a name.
						pluginsToShow.Add( plugin.PluginName, GetPluginNotificationMessage( plugin.PluginName, false ) );
					}
				}

				else if ( plugin.IsPluginPreviousStateMissing )
				{
					plugin.IsPluginPreviousStateMissing = false;
					plugin.IsNotificationPosted = false;
					plugin.IsShowingNotification = false;

					aPluginStateWasRestored = true;
				}
			}

			if ( pluginsToShow.Count > 0 )
			{
				if ( pluginToPost == null )
				{
					// With no All-scope failure, the core plugin entry anchors the check. It must
					// exist in VizAIPlugins.
					pluginToPost = GetPluginByName( VizAIPluginName.VizAiCorePlugin );
				}

				bool wasCorePluginPosted = pluginsToShow.ContainsKey( VizAIPluginName.VizAiCorePlugin );
				// Example: if core and pose tracker both fail in this pass, the pose tracker
				// message is dropped and only the core message remains. If the anchor already
				// posted, both sub-plugin messages are dropped.
				bool wasCorePluginAlreadyPosted = ( pluginToPost.IsNotificationPosted || ( wasCorePluginPosted && pluginsToShow.ContainsKey( VizAIPluginName.VizAiPoseTrackerPlugin ) ) );
				bool wasNvVFXPlugnPosted = ( pluginToPost.IsNotificationPosted || ( wasCorePluginPosted && pluginsToShow.ContainsKey( VizAIPluginName.VizAiNvVFXPlugin ) ) );

				if ( wasCorePluginAlreadyPosted )
				{
					pluginsToShow.Remove( VizAIPluginName.VizAiPoseTrackerPlugin );
				}

				if ( wasNvVFXPlugnPosted )
				{
					pluginsToShow.Remove( VizAIPluginName.VizAiNvVFXPlugin );
				}

				// When both sub-plugins still need messages, or both gaze and green room are
				// invalid, a single core message replaces them. Both sub-plugins are then marked
				// posted so they stay quiet on later passes; both must be present in the list.
				if ( ( pluginsToShow.ContainsKey( VizAIPluginName.VizAiPoseTrackerPlugin ) && pluginsToShow.ContainsKey( VizAIPluginName.VizAiNvVFXPlugin ) ) || ( !IsGazePluginValid && !IsGreenRoomPluginValid ) )
				{
					if ( pluginsToShow.ContainsKey( VizAIPluginName.VizAiPoseTrackerPlugin ) )
					{
						pluginsToShow.Remove( VizAIPluginName.VizAiPoseTrackerPlugin );
					}

					if ( pluginsToShow.ContainsKey( VizAIPluginName.VizAiNvVFXPlugin ) )
					{
						pluginsToShow.Remove( VizAIPluginName.VizAiNvVFXPlugin );
					}

					if ( !pluginsToShow.ContainsKey( VizAIPluginName.VizAiCorePlugin ) )
					{
						pluginsToShow.Add( VizAIPluginName.VizAiCorePlugin, GetPluginNotificationMessage( VizAIPluginName.VizAiCorePlugin, false ) );
					}

					GetPluginByName( VizAIPluginName.VizAiPoseTrackerPlugin ).IsNotificationPosted = true;
					GetPluginByName( VizAIPluginName.VizAiNvVFXPlugin ).IsNotificationPosted = true;
				}
			}

			// Registry writes happen only when the failing state differs from what is stored, and
			// the same boolean drives both flags.
			if ( anyAiPluginReportedError != wasDetectedAnAIPluginError )
			{
				SetRegisterEnablePluginsInstallation( anyAiPluginReportedError );
			}

			if ( anyAiPluginReportedError != installationDueToMissingPlugins )
			{
				SetRegisterInstallationDueToMissingPlugins( anyAiPluginReportedError );
			}

			return Tuple.Create( pluginsToShow, aPluginStateWasRestored );
		}

		public static VizAIPlugin GetPluginByName( VizAIPluginName pluginName )
		{
			return VizAIPlugins.Where( x => x.PluginName == pluginName ).FirstOrDefault();
		}

		/// <summary>
		/// Handles one error or recovery report for a single plugin at runtime. It posts at most
		/// one high-priority notification, and it persists the plugin states every time.
		/// </summary>
		public static void ProcessSwitcherAIMessage( VizAIPlugin plugin, bool errorDetected )
		{
			VizAIPlugin pluginToPost = null;

			bool detectedAnAIPluginError = errorDetected;

			bool wasDetectedAnAIPluginError = IsVizAIPluginInstallationEnabled();
			bool installationDueToMissingPlugins = IsVizAIInstallationDueToMissingPluginsEnabled();

			plugin.SwitcherReportedError = errorDetected;

			if ( plugin.AIFeatureAffected == VizAIFeatureAffected.All )
			{
				pluginToPost = plugin;

				// A core report also recomputes the other two features, since each needs a valid
				// core plus its own plugin being present and error-free.
				IsCorePluginValid = ( !detectedAnAIPluginError && !plugin.IsPluginMissing );

				VizAIPlugin pluginPoseTracker = GetPluginByName( VizAIPluginName.VizAiPoseTrackerPlugin );
				VizAIPlugin pluginZennoNiaVfx = GetPluginByName( VizAIPluginName.VizAiNvVFXPlugin );

				if ( pluginPoseTracker != null )
				{
					IsGazePluginValid = ( IsCorePluginValid && ( !pluginPoseTracker.SwitcherReportedError && !pluginPoseTracker.IsPluginMissing ) );
				}

				if ( pluginZennoNiaVfx != null )
				{
					IsGreenRoomPluginValid = ( IsCorePluginValid && ( !pluginZennoNiaVfx.SwitcherReportedError && !pluginZennoNiaVfx.IsPluginMissing ) );
				}
			}

			else if ( plugin.AIFeatureAffected == VizAIFeatureAffected.GazeRedirect )
			{
				// Uses the stored core flag, so a gaze or green-room report never clears a core
				// failure recorded earlier.
				IsGazePluginValid = ( IsCorePluginValid && ( !detectedAnAIPluginError && !plugin.IsPluginMissing ) );
			}

			else if ( plugin.AIFeatureAffected == VizAIFeatureAffected.GreenRoom )
			{
				IsGreenRoomPluginValid = ( IsCorePluginValid && ( !detectedAnAIPluginError && !plugin.IsPluginMissing ) );
			}

			if ( pluginToPost == null )
			{
				pluginToPost = GetPluginByName( VizAIPluginName.VizAiCorePlugin );
			}

			// Nothing is posted on recovery, or when either this plugin or the core anchor already
			// posted.
			if ( detectedAnAIPluginError && !plugin.IsNotificationPosted && !pluginToPost.IsNotificationPosted )
			{
				// Example: the core reports an error, so gaze and green room both become invalid
				// and one core switcher message is shown. When the reporter is a sub-plugin, it is
				// also marked posted.
				if ( !IsGazePluginValid && !IsGreenRoomPluginValid )
				{
					NotificationSystem.Instance.AddMessage( GetPluginNotificationMessage( VizAIPluginName.VizAiCorePlugin, true ), PriorityLevel.High, false, true );

					pluginToPost.IsNotificationPosted = true;
					pluginToPost.IsShowingNotification = true;

					if ( ( plugin.PluginName == VizAIPluginName.VizAiPoseTrackerPlugin ) || ( plugin.PluginName == VizAIPluginName.VizAiNvVFXPlugin ) )
					{
						plugin.IsNotificationPosted = true;
					}
				}

				else
				{
					NotificationSystem.Instance.AddMessage( GetPluginNotificationMessage( plugin.PluginName, true ), PriorityLevel.High, false, true );

					plugin.IsNotificationPosted = true;
					plugin.IsShowingNotification = true;
				}
			}

			bool arePluginsLoadedCorrectly = IsCorePluginValid && IsGazePluginValid && IsGreenRoomPluginValid;

			// The decision reads only the enable flag's earlier value; both flags are then set
			// together, and a matching state writes nothing.
			if ( !wasDetectedAnAIPluginError && !arePluginsLoadedCorrectly )
			{
				SetRegisterEnablePluginsInstallation( true );
				SetRegisterInstallationDueToMissingPlugins( true );
			}

			else if ( wasDetectedAnAIPluginError && arePluginsLoadedCorrectly )
			{
				SetRegisterEnablePluginsInstallation( false );
				SetRegisterInstallationDueToMissingPlugins( false );
			}

			SaveAIPluginsCurrentStates();
		}

		/// <summary>
		/// Writes an "ai_plugins" element holding total_plugins. Each plugin gets an element named
		/// by its list position (ai_plugin_0, ai_plugin_1, …) with name, missing, posted and error
		/// attributes as "1"/"0". Elements for indices past the current count are not removed.
		/// Saving happens once, after all attributes are set.
		/// </summary>
		public static void SaveAIPluginsCurrentStates()
		{
			SessionHandler sessionHandler = SessionHandler.GetSessionHandler();

			int pluginIndex = 0;
			string sessionPath = "ai_plugins";

			if ( sessionHandler.GetXmlElement( sessionPath ) == null )
			{
				// The element is created only on first use, so later calls overwrite its
				// attributes in place.
				sessionHandler.SetXmlElement( new XElement( sessionPath ), false );
			}

			string contentStr = VizAIPlugins.Count.ToString();
			sessionHandler.SetAttribute( "total_plugins", contentStr, sessionPath, false );

			foreach ( var plugin in VizAIPlugins )
			{
				sessionPath = string.Format( "ai_plugin_{0}", pluginIndex++ );

				if ( sessionHandler.GetXmlElement( sessionPath ) == null )
				{
					sessionHandler.SetXmlElement( new XElement( sessionPath ), false );
				}

				contentStr = plugin.PluginName.ToString();
				sessionHandler.SetAttribute( "plugin_name", contentStr, sessionPath, false );

				contentStr = plugin.IsPluginMissing ? "1" : "0";
				sessionHandler.SetAttribute( "is_plugin_missing", contentStr, sessionPath, false );

				contentStr = plugin.IsNotificationPosted ? "1" : "0";
				sessionHandler.SetAttribute( "is_notification_posted", contentStr, sessionPath, false );

				contentStr = plugin.SwitcherReportedError ? "1" : "0";
				sessionHandler.SetAttribute( "switcher_reported_error", contentStr, sessionPath, false );
			}

			sessionHandler.SaveSession();
		}
	}
}
