// Browsing for a preset's effect (the keyers' preset bins: DSK_Control, LiveSet_DSK_Toggle_Control, RockerDsk, as CompactDSK does it).
using System;
using System.Windows;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Framework.UI;

namespace Components.UI.Switcher.Models
{
    public static class DskPresetBrowse
    {
        /// <summary>
        /// The preset a bin's browse names: the preset itself, or the element (or the data
        /// context of the element) that shows it.
        /// </summary>
        public static DskModel.TransitionPreset PresetOf(object oitem)
        {
            return oitem as DskModel.TransitionPreset ?? (oitem as FrameworkElement)?.DataContext as DskModel.TransitionPreset;
        }

        /// <summary>
        /// Opens the preset grid's file browser for the preset; when one file is chosen the keyer
        /// selects that preset ("select_index", the bin position less 2) and takes the file as its
        /// effect ("set_transition" with index and path). done runs after every answer of the
        /// browser for this preset (the bin closes its window). Each browse adds its own handler,
        /// as CompactDSK's, which detaches on the grid's next answer.
        /// </summary>
        public static void Browse(DskModel model, DskModel.TransitionPreset preset, Action done)
        {
            if (model == null || preset == null)
                return;

            ServiceResolver.AddServiceNotifier<FileBrowserManagerService>(
                delegate (FileBrowserManagerService service)
                {
                    EventHandler<XDFileBrowserController.FileBrowserChangedEventArgs> onChanged = null;
                    onChanged = (s, ee) =>
                    {
                        service.FileBrowserPresetGrid.FileBrowserChanged -= onChanged;
                        if (service.FileBrowserPresetGrid.FileModifierSubject != preset)
                            return;
                        if (!string.IsNullOrEmpty(ee.Error))
                            NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.Critical);
                        if (ee.ListOfAssets != null && ee.ListOfAssets.Count == 1 && model.ShortcutsService != null)
                        {
                            var index = preset.Index - 2;
                            model.ShortcutsService.TriggerCommand(model, "select_index", index, true);
                            var args = new ShortcutEventArgs();
                            args.SetValue("index", index);
                            args.SetValue("path", ee.ListOfAssets[0].Filename);
                            model.ShortcutsService.TriggerCommand(model, "set_transition", args, true);
                        }
                        done?.Invoke();
                    };
                    service.FileBrowserPresetGrid.FileBrowserChanged += onChanged;
                    service.FileBrowserPresetGrid.SetFileModifierAction("FileMuxer", preset);
                    service.FileBrowserPresetGrid.AddToHistory();
                });
        }
    }
}
