/*
 * Builds an XML list of media files from the configured directories and publishes it as the
 * "filebrowser" page of a shared PageDictionary. AttachToShortcut subscribes the rebuild to the
 * "request_filebrowser_update" shortcut and builds the page once at once; each later request
 * rebuilds it from scratch. GetMediaList maps each shortcut type to an extension filter, scans
 * every directory for that type recursively, and groups the matching paths by type. A failing
 * directory is silently skipped, and a failure building the page only writes a debug message.
 */
using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.Shortcuts;
using Framework.UI.Localization;
using FrameWork.Win32Utilities;
using Framework.UI.Video;
using Components.UI.Controls;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using Framework.UI.Video.WebServer;

namespace Components.UI.VideoControls
{
	public class FileList
	{
		/// <summary>
		/// Static, so every rebuild writes into the same dictionary instance.
		/// </summary>
		private static readonly PageDictionary pageDictionary = new PageDictionary();

		private static void OnFilebrowserUpdate(object sender, ShortcutEventArgs e)
		{
			UpdatePage();
		}

		private static void UpdatePage()
		{
			try
			{
				Dictionary<DirectoryProperties.ShortcutType, List<string>> fileList = GetMediaList();

				XElement xml = new XElement("media");

				foreach (KeyValuePair<DirectoryProperties.ShortcutType, List<string>> kvp in fileList)
				{
					// Element names are the lowercased type names, e.g. Projects gives <projects>;
					// a type with no existing directory gets no element, while an existing
					// directory without matches gives an empty one.
					XElement xType = new XElement(kvp.Key.ToString().ToLower());
					xml.Add(xType);
					foreach (String file in kvp.Value)
					{
						// Doubled backslashes after any leading network-share prefix are collapsed to
						// one; the name is the file name without folder or extension.
						xType.Add(new XElement("file", new XAttribute("path", file.StartsWith(@"\\") ? @"\" + file.Substring(1).Replace(@"\\", @"\") : file.Replace(@"\\", @"\")), new XAttribute("name", Path.GetFileNameWithoutExtension(file))));
					}
				}
				// Replaces the page content wholesale with the newly serialized XML.
				pageDictionary.UpdatePage("filebrowser", xml.ToString());
			}
			catch (Exception)
			{
				// The exception itself is discarded; the page keeps its last content.
				Utilities.FrameworkDebugOutput("Failed to update file list page.", "WPF");
			}
		}

		public static void AttachToShortcut()
		{
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("request_filebrowser_update", OnFilebrowserUpdate);
			UpdatePage();
		}

		private static Dictionary<DirectoryProperties.ShortcutType, List<string>> GetMediaList(List<DirectoryProperties.ShortcutType> types)
		{
			var retval = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();

			var extensionHandler = ExtensionHandler.GetExtensionHandler();
			foreach (DirectoryProperties.ShortcutType type in types)
			{
				// Any type without an explicit mapping falls back to the Unknown filter.
				var filterType = type switch
				{
					DirectoryProperties.ShortcutType.Snippets => ExtensionHandler.FilterType.Snippets,
					DirectoryProperties.ShortcutType.Projects => ExtensionHandler.FilterType.Projects,
					DirectoryProperties.ShortcutType.Macros => ExtensionHandler.FilterType.Macros,
					DirectoryProperties.ShortcutType.Memory => ExtensionHandler.FilterType.Memory,
					DirectoryProperties.ShortcutType.Backgrounds => ExtensionHandler.FilterType.Backgrounds,
					DirectoryProperties.ShortcutType.Animations => ExtensionHandler.FilterType.Animations,
					DirectoryProperties.ShortcutType.Alpha => ExtensionHandler.FilterType.Alpha,
					DirectoryProperties.ShortcutType.Audio => ExtensionHandler.FilterType.Audio,
					DirectoryProperties.ShortcutType.Visual => ExtensionHandler.FilterType.Visual,
					DirectoryProperties.ShortcutType.Stream => ExtensionHandler.FilterType.Stream,
					DirectoryProperties.ShortcutType.PlayActions => ExtensionHandler.FilterType.Actions,
					DirectoryProperties.ShortcutType.Library => ExtensionHandler.FilterType.Library,
					_ => ExtensionHandler.FilterType.Unknown,
				};

				// These entries are compared case-insensitively with Path.GetExtension results,
				// which include the leading dot.
				var supportedExtensions = extensionHandler.GetExtensions(filterType).Cast<string>().ToList();

				foreach (var dir in DirectoryProperties.GetDirectories(type))
				{
					var filteredFiles = new List<string>();
					// Any exception while scanning one directory skips that directory only; files
					// already gathered from earlier directories are kept.
					try
					{
						if (System.IO.Directory.Exists(dir))
						{
							// Recurses into subfolders and skips inaccessible ones;
							// AttributesToSkip of 0 also includes hidden and system files, which
							// are skipped by default.
							filteredFiles = Directory.EnumerateFiles(dir, "*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 })
								.Where(s => supportedExtensions.Contains(Path.GetExtension(s), StringComparer.CurrentCultureIgnoreCase))
								.ToList();
							// Several directories of one type are concatenated in directory order;
							// overlapping directories yield repeated paths.
							if (retval.ContainsKey(type))
							{
								retval[type].AddRange(filteredFiles);
							}
							else
							{
								retval.Add(type, filteredFiles);
							}
						}
					}
					catch
					{

					}
				}
			}

			return retval;
		}

		private static Dictionary<DirectoryProperties.ShortcutType, List<string>> GetMediaList()
		{
			// Only these eight types are published; Alpha, Audio, Visual and Stream never appear
			// on the page.
			return GetMediaList(new List<DirectoryProperties.ShortcutType>() {
								DirectoryProperties.ShortcutType.Snippets,
								DirectoryProperties.ShortcutType.Projects,
								DirectoryProperties.ShortcutType.Macros,
								DirectoryProperties.ShortcutType.Animations,
								DirectoryProperties.ShortcutType.Memory,
								DirectoryProperties.ShortcutType.PlayActions,
								DirectoryProperties.ShortcutType.Library,
								DirectoryProperties.ShortcutType.Backgrounds});
		}
	}
}
