/*
 * Handles the presets menu and backdrop pane of the main window. The preset handlers take an XML
 * snapshot from VideoFormat, store it in a SessionPreset, and keep SessionPresets in title order,
 * with m_CustomPreset as the fallback selection. Backdrop state comes from the user's
 * "control_panel_backdrop" XML element, or from the Default* constants, and is loaded into RGB
 * sliders plus image path, blur, scale and opacity values. Once m_Loaded is set, the slider
 * ValueChanged handlers turn slider values back into brushes and colors, and UpdateLabelColors
 * mirrors the one label color across all three backdrop types. The remaining handlers cover the
 * image picker, the default session name, add-on list buttons with a background plugin check,
 * feature-key registration and starting or stopping a DHCP helper process.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Diagnostics;
using Framework.UI.Admin;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Shapes;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;

using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.FileBrowsers;
using PrisaDex.XDControlPanel.CustomControls;
using Path = System.IO.Path;
using File = System.IO.File;

using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using System.ComponentModel;
using System.Windows.Documents;
using MIConvexHull;
using System.Linq;
using Components.UI.Macros;

namespace PrisaDex.XDControlPanel
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
    {
        /// <summary>
        /// Runs for the session setting combo boxes. A change made while the box holds keyboard
        /// focus is treated as user input and moves the preset selection to m_CustomPreset, so a
        /// named preset no longer appears to match the edited settings. Changes made while focus is
        /// elsewhere, such as programmatic ones, leave the selection alone.
        /// </summary>
        private void SessionSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no presets loaded there is nothing to switch to Custom, so only the warning
            // flag below is refreshed.
            if (SessionPresets.Count > 0)
            {
                var cb = sender as ComboBox;
                // The == true comparison turns a sender that is not a ComboBox (cb is null) into
                // false.
                if (cb?.IsKeyboardFocusWithin == true)
                {
                    // Assume that this is a user interaction.
                    SelectedSessionPreset = m_CustomPreset;
                }
            }

            // A null VideoFormat counts as standard and hides the warning.
            ShowNonstandardWarning = VideoFormat?.IsNonstandard ?? false;
        }

        /// <summary>
        /// Although we already present a dialog to allow the user to specify a unique local name for a session preset,
        /// it is possible for a Control Panel implementation to present zero opportunity for the user to specify a name.
        /// (For instance if they're on LIVE and they've clicked VMC, we skip this step and simply launch VMC.)
        /// </summary>
        private string GetUniqueSessionPresetTitle(string title)
        {
            // Tries the title itself, then "title (1)", "title (2)" and so on, checking each by
            // exact, case-sensitive comparison against every preset title. For example, with
            // "Show" and "Show (1)" present, pass 1 rejects "Show", pass 2 rejects "Show (1)", and
            // pass 3 returns "Show (2)". The suffix is always added to the original title, not to
            // the previous candidate.
            string newTitle = title;
            bool collision = false;

            // Makes at most 99 passes. If every pass collides, the loop exits with newTitle set to
            // "title (99)", which the final return hands back without another check.
            for (int maxTries = 1; maxTries < 100; maxTries++)
            {
                // Compare the proposed title against the set of known session presets.
                foreach (SessionPreset preset in SessionPresets)
                {
                    if (preset.Title == newTitle)
                    {
                        collision = true;
                        break;
                    }
                }

                if (!collision)
                {
                    return newTitle;
                }

                newTitle = string.Format("{0} ({1})", title, maxTries);

                // Cleared so the next candidate starts with a fresh check.
                collision = false;
            }

            return newTitle;
        }

        /// <summary>
        /// Handler for the presets menu's "Save current as" item's Click event.
        /// Saves the current control panel settings to the selected <see cref="SessionPreset"/> if it isn't locked.
        /// 
        /// If the selected preset is summarily locked, this will then fall through to
        /// <see cref="PresetMenuOnSaveAsClick"/>.
        /// </summary>
        private void PresetMenuOnSaveClick(object sender, RoutedEventArgs e)
        {
            // Close the containing pop-up.
            PresetsPopup.IsOpen = false;

            // Save As reopens nothing harmful (it only closes the popup again) and prompts for a
            // new name, so a read-only or missing target is never overwritten here.
            if (SelectedSessionPreset == null || SelectedSessionPreset.IsReadOnly)
            {
                // The selected value is "Custom", so redirect control over to the
                // "Save As" logic.
                PresetMenuOnSaveAsClick(sender, e);
                return;
            }

            // Capture the current configuration into the preset.
            XElement currSelection = VideoFormat?.SaveToXml();

            // A null snapshot, or an element with no content, means there is nothing to store, so
            // the preset keeps its existing payload rather than being emptied.
            if (currSelection?.IsEmpty == false)
            {
                SelectedSessionPreset.Payload = currSelection;
                // Payload is replaced before Serialize so that the persisted form carries the new
                // settings.
                SelectedSessionPreset.Serialize();
            }
        }

        /// <summary>
        /// Handler for the presets menu's "Save As" item's Click event.
        /// Saves the current control panel settings to a new <see cref="SessionPreset"/>.
        /// </summary>
        private void PresetMenuOnSaveAsClick(object sender, RoutedEventArgs e)
        {
            // Close the containing pop-up.
            PresetsPopup.IsOpen = false;

            // The snapshot is taken before the naming dialog opens, and the callback below stores
            // this same element.
            XElement currSelection = VideoFormat?.SaveToXml();

            if (currSelection?.IsEmpty == false)
            {
                string suggestedName;
                
                // The " Copy" suggestion is offered only when the current settings equal the
                // selected writable preset's payload under XNode.DeepEquals, which compares names,
                // attributes and content across the whole tree. Any difference falls back to the
                // generic name.
                if (SelectedSessionPreset != null &&
                    !SelectedSessionPreset.IsReadOnly &&
                    XNode.DeepEquals(currSelection, SelectedSessionPreset?.Payload))
                {
                    // Already tracking an existing preset, no changes made:
                    // Suggest that this is a copy.
                    suggestedName = SelectedSessionPreset.Title + " Copy";
                }
                else
                {
                    // Suggest a generic name.
                    suggestedName = "New Session Preset";
                }

                // The callback receives the text the user entered as newName.
                OpenNamingDialog(suggestedName, (a, newName) =>
                {
                    // Whitespace-only input trims to empty and is treated as no name.
                    string adjustedNewName = newName.Trim();

                    if (adjustedNewName.Length == 0)
                    {
                        // The user did not enter a name.
                        return;
                    }

                    // The trimmed name is made unique first, so entering an existing title yields,
                    // for example, "Name (1)".
                    var newPreset = new SessionPreset()
                    {
                        Title = GetUniqueSessionPresetTitle(adjustedNewName),
                        Payload = currSelection,
                    };

                    // The new preset is persisted first, then added to the list and selected.
                    newPreset.Serialize();

                    // Try insert the new item into our collection at the point that seems appropriate.
                    // Otherwise, we'll just append it at the end, which shouldn't happen ever.
                    int insertionPoint = 0;
                    // Finds the first slot whose title sorts after the new one, scanning only up
                    // to m_CustomPreset so the custom entry stays after every named preset.
                    // Example: with Alpha, Gamma, Custom and a new title Beta, Alpha sorts before
                    // (count becomes 1) and Gamma sorts after, so Beta is inserted at index 1. A
                    // title that sorts after every named preset stops at Custom and goes just
                    // before it. String.CompareTo uses the current culture's ordering.
                    foreach (SessionPreset preset in SessionPresets)
                    {
                        if (preset.Title.CompareTo(newPreset.Title) > 0)
                        {
                            break;
                        }

                        if (preset == m_CustomPreset)
                        {
                            // This should shuffle all but the last item over by one.
                            break;
                        }

                        insertionPoint += 1;
                    }

                    // If neither stop condition is met, insertionPoint equals the list count and
                    // Insert appends.
                    SessionPresets.Insert(insertionPoint, newPreset);
                    // Selecting the new preset makes later Save clicks write to it.
                    SelectedSessionPreset = newPreset;
                }, "Save Session Preset As...", "Preset Name", "Save");
            }
        }

        /// <summary>
        /// Handler for the presets menu's "Rename" item's Click event.
        /// Presents a dialog to help the user choose a name for the selected <see cref="SessionPreset"/>.
        /// </summary>
        private void PresetMenuOnRenameClick(object sender, RoutedEventArgs e)
        {
            // Close the containing pop-up.
            PresetsPopup.IsOpen = false;

            if (SelectedSessionPreset == null || SelectedSessionPreset.IsReadOnly)
            {
                // The "Custom" preset can't be renamed.
                return;
            }

            // The dialog opens pre-filled with the current title.
            OpenNamingDialog(SelectedSessionPreset.Title, (a, newName) =>
            {
                // The name is used as entered, without trimming. Only an empty string or the
                // unchanged title is ignored.
                if (newName.Length == 0 || newName == SelectedSessionPreset.Title)
                {
                    // The user did not enter a new name.
                    return;
                }

                // Uniqueness is checked against all presets, including the selected one, whose
                // current title differs from newName at this point.
                SelectedSessionPreset.Rename(GetUniqueSessionPresetTitle(newName));
            }, "Rename Session Preset...", "Preset Name", "Rename");
        }

        /// <summary>
        /// Handler for the presets menu's "Delete" item's Click event.
        /// Deletes the currently selected <see cref="SessionPreset"/>.
        /// </summary>
        private void PresetMenuOnDeleteClick(object sender, RoutedEventArgs e)
        {
            // Close the containing pop-up.
            PresetsPopup.IsOpen = false;

            if (SelectedSessionPreset == null || SelectedSessionPreset.IsReadOnly)
            {
                // The "Custom" preset can't be deleted.
                return;
            }

            // Delete reports success. When it returns false, the preset stays both in the list and
            // selected.
            if (SelectedSessionPreset.Delete())
            {
                // Remove uses the current selection before it is replaced, so these two lines must
                // stay in this order.
                SessionPresets.Remove(SelectedSessionPreset);
                SelectedSessionPreset = m_CustomPreset;
            }
        }

        /// <summary>
        /// Each backdrop type has its own trio of label sliders. Writing the same channels into all
        /// nine sliders, both Value and DefVal, keeps one label color shared whichever type is
        /// shown. The alpha channel of newColor is not used.
        /// </summary>
        private void UpdateLabelColors(System.Windows.Media.Color newColor)
        {
            ImageTextLabelRedSlider.Value = newColor.R;
            ImageTextLabelGreenSlider.Value = newColor.G;
            ImageTextLabelBlueSlider.Value = newColor.B;
            ImageTextLabelRedSlider.DefVal = newColor.R;
            ImageTextLabelGreenSlider.DefVal = newColor.G;
            ImageTextLabelBlueSlider.DefVal = newColor.B;

            SolidColorTextLabelRedSlider.Value = newColor.R;
            SolidColorTextLabelGreenSlider.Value = newColor.G;
            SolidColorTextLabelBlueSlider.Value = newColor.B;
            SolidColorTextLabelRedSlider.DefVal = newColor.R;
            SolidColorTextLabelGreenSlider.DefVal = newColor.G;
            SolidColorTextLabelBlueSlider.DefVal = newColor.B;

            GradientTextLabelRedSlider.Value = newColor.R;
            GradientTextLabelGreenSlider.Value = newColor.G;
            GradientTextLabelBlueSlider.Value = newColor.B;
            GradientTextLabelRedSlider.DefVal = newColor.R;
            GradientTextLabelGreenSlider.DefVal = newColor.G;
            GradientTextLabelBlueSlider.DefVal = newColor.B;
        }

        private void ResetLabelColor()
        {
            // The hex constant is parsed by WPF's ColorConverter, which throws FormatException for
            // a string it cannot read.
            var DefaultColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DefaultBackdropLabelColorHex);
            UpdateLabelColors(DefaultColor);
        }

        private void ResetImageBackdrop()
        {
            // The path is reset to the default URI's original string. SetUserBackdrop later
            // compares against this same string to decide when to show the Default hint.
            BackdropImageFilePath = DefaultBackdropImageURI.OriginalString;
            BackdropImageScaleAmount = DefaultBackdropImageScaleAmount;
            BackdropImageBlurAmount = DefaultBackdropImageBlurAmount;
            BackdropImageOpacityAmount = DefaultBackdropImageOpacityAmount;

            // Empty text combined with the hint shows "Default" in place of a path.
            ImageNameTextBox.HintText = "Default";
            ImageNameTextBox.Text = "";
        }

        /// <summary>
        /// Only slider state is set here, with each channel copied into both Value and DefVal; no
        /// brush or color property is assigned directly.
        /// </summary>
        private void ResetSolidColorBackdrop()
        {
            var DefaultColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DefaultBackdropSolidColorHex);

            SolidColorRedSlider.Value = DefaultColor.R;
            SolidColorGreenSlider.Value = DefaultColor.G;
            SolidColorBlueSlider.Value = DefaultColor.B;
            SolidColorRedSlider.DefVal = DefaultColor.R;
            SolidColorGreenSlider.DefVal = DefaultColor.G;
            SolidColorBlueSlider.DefVal = DefaultColor.B;
        }

        private void ResetGradientBackdrop()
        {
            var DefaultColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DefaultBackdropGradientTopColorHex);

            GradientTopRedSlider.Value = DefaultColor.R;
            GradientTopGreenSlider.Value = DefaultColor.G;
            GradientTopBlueSlider.Value = DefaultColor.B;
            GradientTopRedSlider.DefVal = DefaultColor.R;
            GradientTopGreenSlider.DefVal = DefaultColor.G;
            GradientTopBlueSlider.DefVal = DefaultColor.B;

            // The bottom stop is parsed from its own constant, reusing the same local.
            DefaultColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(DefaultBackdropGradientBottomColorHex);

            GradientBottomRedSlider.Value = DefaultColor.R;
            GradientBottomGreenSlider.Value = DefaultColor.G;
            GradientBottomBlueSlider.Value = DefaultColor.B;
            GradientBottomRedSlider.DefVal = DefaultColor.R;
            GradientBottomGreenSlider.DefVal = DefaultColor.G;
            GradientBottomBlueSlider.DefVal = DefaultColor.B;
        }

        /// <summary>
        /// Applies backdrop settings either from the Default* constants (when setToDefaults is
        /// true) or from the user's saved "control_panel_backdrop" element, falling back to
        /// defaults for each part that is missing. Any exception, such as a FormatException from an
        /// unreadable color string, is logged and ends the load, leaving the parts applied before
        /// it in place.
        /// </summary>
        private void SetUserBackdrop(bool setToDefaults = false)
        {
            try
            {
                if (setToDefaults)
                {
                    ResetLabelColor();
                    ResetImageBackdrop();
                    ResetSolidColorBackdrop();
                    ResetGradientBackdrop();
                }
                else
                {
                    // When no saved element is returned, the final else branch resets all four
                    // parts.
                    XElement xmlBackdrop = UserHandler.GetUserHandler().GetXmlElement("control_panel_backdrop");
                    if (xmlBackdrop != null)
                    {
                        // 0 - Image Backdrop
                        XElement xmlBgImage = xmlBackdrop.Element("image");
                        // The shape read below is an image child whose text is a file path, with
                        // blur, scale and opacity attributes on that child. The root element
                        // carries the label_color, solid_color, top_color, bottom_color and type
                        // attributes.
                        if (xmlBgImage != null)
                        {
                            string tempString = xmlBgImage.Value;
                            // A saved path whose file no longer exists is dropped and the default
                            // image is restored.
                            if (File.Exists(tempString))
                            {
                                BackdropImageFilePath = tempString;
                                ImageNameTextBox.Text = tempString;

                                double temp;
                                // Missing or non-numeric attributes fall back to the defaults, and
                                // parsed values are clamped: for example, blur 650 becomes 400 and
                                // scale -2 becomes 0. double.TryParse here uses the current
                                // culture's number format.
                                if (double.TryParse(xmlBgImage.GetAttributeValue("blur"), out temp))
                                {
                                    BackdropImageBlurAmount = Math.Clamp(temp, 0, 400);
                                }
                                else
                                {
                                    BackdropImageBlurAmount = DefaultBackdropImageBlurAmount;
                                }

                                if (double.TryParse(xmlBgImage.GetAttributeValue("scale"), out temp))
                                {
                                    BackdropImageScaleAmount = Math.Clamp(temp, 0, 10);
                                }
                                else
                                {
                                    BackdropImageScaleAmount = DefaultBackdropImageScaleAmount;
                                }

                                if (double.TryParse(xmlBgImage.GetAttributeValue("opacity"), out temp))
                                {
                                    BackdropImageOpacityAmount = Math.Clamp(temp, 0, 100);
                                }
                                else
                                {
                                    BackdropImageOpacityAmount = DefaultBackdropImageOpacityAmount;
                                }

                                // The label color is read only in this branch, when a valid image
                                // file was found. Otherwise the reset calls restore the default
                                // label color.
                                if (xmlBackdrop.GetAttributeValue("label_color").IsNOTNullOrEmptyOrEmptySpace())
                                {
                                    var userColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(xmlBackdrop.GetAttributeValue("label_color"));
                                    UpdateLabelColors(userColor);
                                }
                                else
                                {
                                    ResetLabelColor();
                                }
                            }
                            else
                            {
                                ResetLabelColor();
                                ResetImageBackdrop();
                            }
                        }
                        else
                        {
                            ResetLabelColor();
                            ResetImageBackdrop();
                        }

                            
                        // 1 - Solid Color Backdrop
                        string xmlBgSolidColor = xmlBackdrop.GetAttributeValue("solid_color");
                        // A missing solid color resets both the solid sliders and the shared label
                        // color, which replaces any label_color applied above.
                        if (xmlBgSolidColor.IsNOTNullOrEmptyOrEmptySpace())
                        {
                            Color userColor = (Color)ColorConverter.ConvertFromString(xmlBgSolidColor);
                            SolidColorRedSlider.Value = userColor.R;
                            SolidColorGreenSlider.Value = userColor.G;
                            SolidColorBlueSlider.Value = userColor.B;
                            SolidColorRedSlider.DefVal = userColor.R;
                            SolidColorGreenSlider.DefVal = userColor.G;
                            SolidColorBlueSlider.DefVal = userColor.B;
                        }
                        else
                        {
                            ResetLabelColor();
                            ResetSolidColorBackdrop();
                        }

                        // 2 - Gradient Color Backdrop
                        string xmlBgTopColor = xmlBackdrop.GetAttributeValue("top_color");
                        string xmlBgBottomColor = xmlBackdrop.GetAttributeValue("bottom_color");

                        // Both gradient stops must be present. If either is missing, both are
                        // reset to defaults together with the label color.
                        if (xmlBgTopColor.IsNOTNullOrEmptyOrEmptySpace()
                            && xmlBgBottomColor.IsNOTNullOrEmptyOrEmptySpace())
                        {
                            Color userColor = (Color)ColorConverter.ConvertFromString(xmlBgTopColor);
                            GradientTopRedSlider.Value = userColor.R;
                            GradientTopGreenSlider.Value = userColor.G;
                            GradientTopBlueSlider.Value = userColor.B;
                            GradientTopRedSlider.DefVal = userColor.R;
                            GradientTopGreenSlider.DefVal = userColor.G;
                            GradientTopBlueSlider.DefVal = userColor.B;

                            userColor = (Color)ColorConverter.ConvertFromString(xmlBgBottomColor);
                            GradientBottomRedSlider.Value = userColor.R;
                            GradientBottomGreenSlider.Value = userColor.G;
                            GradientBottomBlueSlider.Value = userColor.B;
                            GradientBottomRedSlider.DefVal = userColor.R;
                            GradientBottomGreenSlider.DefVal = userColor.G;
                            GradientBottomBlueSlider.DefVal = userColor.B;
                        }
                        else
                        {
                            ResetLabelColor();
                            ResetGradientBackdrop();
                        }

                        // Backdrop Type
                        string xmlBgType = xmlBackdrop.GetAttributeValue("type");

                        if (xmlBgType.IsNOTNullOrEmptyOrEmptySpace())
                        {
                            // Only "1" and "2" select the solid and gradient backdrops; any other
                            // non-blank value selects the image backdrop at index 0. A blank or
                            // missing type leaves the combo box's current index unchanged.
                            BackdropTypeComboBox.SelectedIndex
                                = xmlBgType == "2" ? 2 : xmlBgType == "1" ? 1 : 0;
                        }

                        // Runs after the image handling, so a saved path equal to the default
                        // shows the hint instead of the path text.
                        if (BackdropImageFilePath == DefaultBackdropImageURI.OriginalString)
                        {
                            // Set default text hint if the current background image is the default one
                            ImageNameTextBox.HintText = "Default";
                            ImageNameTextBox.Text = "";
                        }
                    }
                    else
                    {
                        ResetLabelColor();
                        ResetImageBackdrop();
                        ResetSolidColorBackdrop();
                        ResetGradientBackdrop();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Resets only the backdrop type currently selected in the combo box, using the same index
        /// mapping as the saved type (0 image, 1 solid, 2 gradient). Each case also restores the
        /// shared label color. Any other index, such as -1 with no selection, does nothing.
        /// </summary>
        private void BackdropResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (BackdropTypeComboBox != null)
            {
                switch (BackdropTypeComboBox.SelectedIndex)
                {
                    case 0:
                        ResetLabelColor();
                        ResetImageBackdrop();
                        break;
                    case 1:
                        ResetLabelColor();
                        ResetSolidColorBackdrop();
                        break;
                    case 2:
                        ResetLabelColor();
                        ResetGradientBackdrop();
                        break;
                }
            }
        }

        /// <summary>
        /// Like the other slider handlers, this does nothing until m_Loaded is set and requires all
        /// three sliders to exist, because a change to one channel needs the other two to form the
        /// color.
        /// </summary>
        private void ImageTextLabelSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!m_Loaded) return;
            if (ImageTextLabelRedSlider is not null
                && ImageTextLabelGreenSlider is not null
                && ImageTextLabelBlueSlider is not null)
            {
                // The (byte) cast drops the fractional part, so 200.7 becomes 200; slider values
                // are expected to stay within 0-255.
                var red = (byte)ImageTextLabelRedSlider.Value;
                var green = (byte)ImageTextLabelGreenSlider.Value;
                var blue = (byte)ImageTextLabelBlueSlider.Value;

                BackdropLabelBrush = new(System.Windows.Media.Color.FromRgb(red, green, blue));
                // Pushes the new color into the other two label slider groups so the label color
                // stays the same across backdrop types.
                UpdateLabelColors(BackdropLabelBrush.Color);
            }
        }

        /// <summary>
        /// Same as the image label handler; a change here also updates the image and gradient label
        /// sliders.
        /// </summary>
        private void SolidColorTextLabelSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!m_Loaded) return;
            if (SolidColorTextLabelRedSlider is not null
                && SolidColorTextLabelGreenSlider is not null
                && SolidColorTextLabelBlueSlider is not null)
            {
                var red = (byte)SolidColorTextLabelRedSlider.Value;
                var green = (byte)SolidColorTextLabelGreenSlider.Value;
                var blue = (byte)SolidColorTextLabelBlueSlider.Value;

                BackdropLabelBrush = new(System.Windows.Media.Color.FromRgb(red, green, blue));
                UpdateLabelColors(BackdropLabelBrush.Color);
            }
        }

        /// <summary>
        /// Same pattern for the gradient tab's label sliders, which also keeps the other two groups
        /// in step.
        /// </summary>
        private void GradientTextLabelSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!m_Loaded) return;
            if (GradientTextLabelRedSlider is not null
                && GradientTextLabelGreenSlider is not null
                && GradientTextLabelBlueSlider is not null)
            {
                var red = (byte)GradientTextLabelRedSlider.Value;
                var green = (byte)GradientTextLabelGreenSlider.Value;
                var blue = (byte)GradientTextLabelBlueSlider.Value;

                BackdropLabelBrush = new(System.Windows.Media.Color.FromRgb(red, green, blue));
                UpdateLabelColors(BackdropLabelBrush.Color);
            }
        }

        /// <summary>
        /// The solid backdrop sliders update only BackdropSolidColorBrush; the label color is
        /// handled separately.
        /// </summary>
        private void SolidColorSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!m_Loaded) return;
            if (SolidColorRedSlider is not null
                && SolidColorGreenSlider is not null
                && SolidColorBlueSlider is not null)
            {
                var red = (byte)SolidColorRedSlider.Value;
                var green = (byte)SolidColorGreenSlider.Value;
                var blue = (byte)SolidColorBlueSlider.Value;

                BackdropSolidColorBrush = new(System.Windows.Media.Color.FromRgb(red, green, blue));
            }
        }

        /// <summary>
        /// The gradient handlers assign Color values rather than brushes, and each one changes only
        /// its own stop.
        /// </summary>
        private void GradientTopSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!m_Loaded) return;
            if (GradientTopRedSlider is not null
                && GradientTopGreenSlider is not null
                && GradientTopBlueSlider is not null)
            {
                var red = (byte)GradientTopRedSlider.Value;
                var green = (byte)GradientTopGreenSlider.Value;
                var blue = (byte)GradientTopBlueSlider.Value;

                BackdropGradientTopColor = System.Windows.Media.Color.FromRgb(red, green, blue);
            }
        }

        private void GradientBottomSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!m_Loaded) return;
            if (GradientBottomRedSlider is not null
                && GradientBottomGreenSlider is not null
                && GradientBottomBlueSlider is not null)
            {
                var red = (byte)GradientBottomRedSlider.Value;
                var green = (byte)GradientBottomGreenSlider.Value;
                var blue = (byte)GradientBottomBlueSlider.Value;

                BackdropGradientBottomColor = System.Windows.Media.Color.FromRgb(red, green, blue);
            }
        }

        /// <summary>
        /// Lets the user pick one image file. The dialog title comes from the button content when
        /// that content is a string; otherwise it stays null.
        /// </summary>
        private void ChooseImageButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = ChooseImageButton.Content as string;
            // The filter has a single entry whose patterns cover all the image formats offered.
            openFileDialog.Filter = "Image Files (*.bmp;*.gif;*.ico;*.jpg;*.jpeg;*.png;*.wdp;*.tiff)|*.bmp;*.gif;*.ico;*.jpg;*.jpeg;*.png;*.wdp;*.tiff";
            openFileDialog.Multiselect = false;

            Uri productIcon = null;
            // The dialog icon is chosen by case-insensitive substring tests on the product name,
            // where the first match wins, with a third packaged icon as the fallback.
            if (ProductConfigRetriever.ProductName.ToLower().Contains("verdi"))
            {
                productIcon = new Uri("pack://application:,,,/Application.XDControlPanel;component/Images/Verdi_icon.ico");
            }
            else if (ProductConfigRetriever.ProductName.ToLower().Contains("vectar") ||
                ProductConfigRetriever.ProductName.ToLower().Contains("vpcr_sw"))
            {
                productIcon = new Uri("pack://application:,,,/Application.XDControlPanel;component/Images/Vectar_icon.ico");
            }
            else
            {
                productIcon = new Uri("pack://application:,,,/Application.XDControlPanel;component/VMC_Icon.ico");
            }

            // The path and text box change only when the dialog returns true and the chosen file
            // exists; cancelling leaves the current image.
            if (DialogManager.ShowDialogEx(openFileDialog, productIcon) == true &&
                File.Exists(openFileDialog.FileName))
            {
                BackdropImageFilePath = openFileDialog.FileName;
                ImageNameTextBox.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Fills in a generated default name when the box is blank at the moment it is clicked;
        /// existing text is kept.
        /// </summary>
        private void SessionNameTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SessionNameTextBox.Text.IsNullEmptyEmptySpace())
            {
                SessionNameTextBox.Text = GetUniqueDefaultSessionName();
            }
        }

        /// <summary>
        /// Runs as each add-on list button loads. When the product config supports it, the button
        /// whose content contains m_vizAI gets a one-time background check of its plugin installer.
        /// A driver installer button is disabled once its content contains the localized installed
        /// text.
        /// </summary>
        private void ListButtonLoaded(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            if (m_ProductConfig.SupportsVizAI && button.Content != null && button.Content.ToString().Contains(m_vizAI))
            {
                // Loaded can fire again for a recreated button. The enabled state is carried over
                // from the previously stored button when one exists; otherwise it is taken from
                // the new button.
                bool isInstallerButtonEnabled = (m_vizAIPluginInstallerButton is null) ? button.IsEnabled : m_vizAIPluginInstallerButton.IsEnabled;
                m_vizAIPluginInstallerButton = button;
                m_vizAIPluginInstallerButton.IsEnabled = isInstallerButtonEnabled;

                // Once the first check has been launched, later loads only reattach the button and
                // keep its state.
                if (m_ignoreInitialVizAIButtonConfiguration) return;

                // The button stays disabled while the check runs, until the result is known.
                m_vizAIPluginInstallerButton.IsEnabled = false;
                // The installation checks run on a thread pool thread. The missing-plugins check
                // is made only when installation is required at all.
                Task.Run(() =>
                {
                    bool installationRequired = m_vizAIPluginInstaller.IsVizAIPluginInstallationRequired();
                    bool installationRequiredDueToMissingPlugins = (installationRequired)
                        ? m_vizAIPluginInstaller.RetrieveInstallationRequiredDueToMissingPlugins()
                        : false;

                    // Dispatcher.Invoke marshals the button and list updates back to the UI
                    // thread, which owns these objects.
                    Dispatcher.Invoke(() =>
                    {
                        // Enabled exactly when installation is required, though the branch below
                        // can still force it on.
                        m_vizAIPluginInstallerButton.IsEnabled = (installationRequired);

                        // A current version other than empty or "0" means an installed plugin
                        // version is known.
                        if (VizAIPluginsInstaller.PluginCurrVersion != "" && VizAIPluginsInstaller.PluginCurrVersion != "0")
                        {
                            if (!installationRequiredDueToMissingPlugins)
                            {
                                // Finds the first entry whose name contains m_vizAI. An index of
                                // -1 means there is no such entry, and the list is left as is.
                                AddOnEntry temp = AddOnsList.Where((x) => { return x.Name.Contains(m_vizAI); }).FirstOrDefault();
                                int index = (temp != null) ? AddOnsList.IndexOf(temp) : -1;

                                if (index > -1)
                                {
                                    if (m_vizAIPluginInstaller.VersionInformationRetrieved)
                                    {
                                        // Version details were retrieved, so the name shows the
                                        // installed version through the format message.
                                        temp.Name = string.Format(m_vizAICurrentVersionMsg, VizAIPluginsInstaller.PluginCurrVersion);
                                    }
                                    else
                                    {
                                        // Version details were not retrieved, so the alternate
                                        // message is shown and the button is enabled.
                                        temp.Name = string.Format(m_vizAICurrentVersionCDNMsg, VizAIPluginsInstaller.PluginCurrVersion);
                                        m_vizAIPluginInstallerButton.IsEnabled = true;
                                    }

                                    // The entry is removed and inserted again at the same index,
                                    // so it keeps its place in the list after its Name changed.
                                    AddOnsList.RemoveAt(index);
                                    AddOnsList.Insert(index, temp);
                                }
                            }
                        }
                        else
                        {
                            // With no known version, the name is replaced by the fixed message
                            // only when version details were not retrieved; otherwise the entry
                            // keeps its name.
                            if (!m_vizAIPluginInstaller.VersionInformationRetrieved)
                            {
                                AddOnEntry temp = AddOnsList.Where((x) => { return x.Name.Contains(m_vizAI); }).FirstOrDefault();
                                int index = (temp != null) ? AddOnsList.IndexOf(temp) : -1;

                                if (index > -1)
                                {
                                    temp.Name = m_vizAICDNMsg;
                                    AddOnsList.RemoveAt(index);
                                    AddOnsList.Insert(index, temp);
                                }
                            }
                        }
                    });
                });

                // Set on the UI thread right after the task starts, so any later Loaded for this
                // button returns at the earlier check.
                m_ignoreInitialVizAIButtonConfiguration = true;
            }

            // Disable the FTDI Driver Installer button if the Driver is already installed
            if (button.Content != null && button.Content.ToString().Contains(LocalizedString.GetStringResource("FTDIAddOnInstalled")))
            {
                button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Registers the key typed in the text box. On success, if the named feature bundle is
        /// installed, advanced aspect ratio support is turned on and passed to the current
        /// VideoFormat when there is one; the installed feature list text is then refreshed. The
        /// key box is cleared whether or not registration succeeds.
        /// </summary>
        private void PremiumAccessFeatureButton_Click(object sender, RoutedEventArgs e)
        {
            Framework.UI.Admin.FeatureRegistration feature = new Framework.UI.Admin.FeatureRegistration();
            feature.EnteredSerial = PremiumAccessFeatureKeyTextBox.Text;

            if (feature.Register())
            {
                if (feature.IsFeatureInstalled("feature_bundle_2018_q1"))
                {
                    _advancedAspectSupport = true;

                    if (VideoFormat != null)
                    {
                        // _advancedAspectSupport is nullable; it was set to true just above, so
                        // .Value has a value here.
                        VideoFormat.SupportsAdvancedAspectRatio = _advancedAspectSupport.Value;
                    }
                }

                feature.CheckOnInstalledFeatures();
                FeatureKeyInformationTextBlock.Text = feature.FeatureListString;
            }

            PremiumAccessFeatureKeyTextBox.Text = "";
        }

        /// <summary>
        /// Checking the box starts the DHCP helper executable with some network adapters excluded
        /// by name. Unchecking it ends every running process with that name.
        /// </summary>
        private void EnableDHCPCheckbox_Changed(object sender, RoutedEventArgs e)
        {
            if (EnableDHCPCheckbox.IsChecked == true)
            {
                string path = ControlPanelUtilities.FindFilePath("Application.DHCPLite.x64.exe");

                // The path returned by FindFilePath is checked with File.Exists before launch. If
                // the file is missing, an error box is shown and nothing is started.
                if (File.Exists(path))
                {
                    // Each /exclude: switch carries a quoted adapter name, since the names contain
                    // spaces, and a trailing space separates each switch from the next.
                    StringBuilder arguments = new StringBuilder();
                    arguments.Append("/exclude:\"Intel(R) I211 Gigabit Network Connection\" ");
                    arguments.Append("/exclude:\"Intel(R) Ethernet Connection (7) I219-V\" ");
                    arguments.Append("/exclude:\"Realtek Gaming 2.5GbE Family Controller\" ");
                    arguments.Append("/exclude:\"Intel(R) Ethernet Connection (14) I219-V\"");
                    WindowsLock.StartBreakawayProcess(path, arguments.ToString());
                }
                else
                {
                    OpenMsgBox("Error", "DHCP Server not found. Ethernet ports NDI 1 through NDI 4 disabled. Please call ZennoNia Customer Support.");
                }
            }
            else
            {
                try
                {
                    // Process names are matched without the .exe extension, so the file name is
                    // stripped first. An exception from listing or killing any process jumps to
                    // the error box, and processes after the failing one are not killed.
                    foreach (Process proc in Process.GetProcessesByName(Path.GetFileNameWithoutExtension("Application.DHCPLite.x64.exe")))
                    {
                        proc.Kill();
                    }
                }
                catch
                {
                    OpenMsgBox("Error", "Couldn't stop the DHCP Server process.");
                }
            }
        }
    }
}
