/*
 * Builds source-picking menus, either a HierarchicalCombo or a ContextMenu, from the source
 * categories of the IConnectionsService found through ServiceResolver. Fill holds the shared walk.
 * It filters each category's sources by usage flags and an optional checkFill callback, then hands
 * the survivors to caller-supplied callbacks that create category headers, separators and items
 * and mark the selected one. The public wrappers differ only in those callbacks and in how they
 * pick usages. The class also lists connection formats from ConnectionFormat's master list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Services.Helpers {
    public static class SourceHelper {
        /// <summary>
        /// Settable ISourceCategory with auto-properties and no behaviour of its own.
        /// </summary>
        private class ConnectionFormatCategory : ISourceCategory {
            public string Title {
                get;
                set;
            }

            public ISourceCategory[] Categories {
                get;
                set;
            }

            public ISource[] Sources {
                get;
                set;
            }

            public object Tag {
                get;
                set;
            }
        }

        /// <summary>
        /// Presents a ConnectionFormat as an ISource; Title reads Format.Friendly_Name on each
        /// access, so it follows a reassigned Format.
        /// </summary>
        public class ConnectionFormatSource : ISource {
            public string Title { get { return Format.Friendly_Name; } }

            public ISourceCategory SourceCategory { get; set; }

            public SourceUsage SourceUsage { get; set; }

            public ConnectionFormat Format { get; set; }

            public IDictionary<string, object> Params { get; private set; }

            public ConnectionFormatSource(ConnectionFormat format) {
                this.Format = format;
                this.Params = new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// All flags start false, so a fresh FillResult makes Fill treat the source exactly as a
        /// null result does: kept in its own category and not selected.
        /// </summary>
        public class FillResult {
            /// <summary>
            /// Skip adding this source
            /// </summary>
            public bool Ignore {
                get;
                set;
            }

            /// <summary>
            /// Is selected item
            /// </summary>
            public bool IsSelected {
                get;
                set;
            }

            /// <summary>
            /// Put the element in the root of the tree instead of its category
            /// </summary>
            public bool PlaceInRoot {
                get;
                set;
            }

            public Binding Binding {
                get;
                set;
            }
        }

        /// <summary>
        /// Returns null and leaves combo untouched when no IConnectionsService resolves; otherwise
        /// returns the category headers that FillHierarchicalCombo added.
        /// </summary>
        public static MenuItem[] FillHierarchicalComboWithSources(HierarchicalCombo combo,
                                                                         Func<ISource, FillResult> checkFill,
                                                                         Func<ISourceCategory, bool> checkRootCategory,
                                                                         Func<ISource, Dictionary<DependencyProperty, Binding>> getBindings,
                                                                         params SourceUsage[] usages) {
            IConnectionsService service = ServiceResolver.ResolveService<IConnectionsService>();
            if (service != null)
            {
                return FillHierarchicalCombo(service.SourceCategories, combo, checkFill, checkRootCategory, getBindings, usages);
            }

            return null;
        }

        /// <summary>
        /// Category headers, separators and root-level items go straight into contextMenu, while
        /// items inside a category go under their header. The returned list holds only those
        /// in-category items and is empty when no service resolves. Every source item gets
        /// cItemClicked, and the selected item is checked.
        /// </summary>
        public static List<MenuItem> FillContextMenuWithSources(ContextMenu contextMenu,
                                                                       RoutedEventHandler cItemClicked,
                                                                       Func<ISource, FillResult> checkFill,
                                                                       Func<ISourceCategory, bool> checkRootCategory,
                                                                       Func<ISource, Dictionary<DependencyProperty, Binding>> getBindings,
                                                                       params SourceUsage[] usages) {
            var res = new List<MenuItem>();

            IConnectionsService service = ServiceResolver.ResolveService<IConnectionsService>();
            if (service != null) {
                Fill(service.SourceCategories,
                    title => {
                        var tmp = new MenuItem { Header = title };
                        contextMenu.Items.Add(tmp);
                        return tmp;
                    },
                    () => {
                        var tmp = new Separator();
                        contextMenu.Items.Add(tmp);
                    },
                    (title, cat, color, value) => {
                        var tmp = new MenuItem { Header = title };
                        tmp.Click += cItemClicked;
                        // Root-level items carry the value passed by Fill, which is the source, in
                        // Tag.
                        if (cat == null) {
                            tmp.Tag = value;
                            contextMenu.Items.Add(tmp);
                        } else {
                            // A string value inside a category whose Tag is a string gets a
                            // combined Tag; for example, category Tag "A" and title "B" give "A;
                            // B". Anything else keeps the value.
                            if (value is string && cat.Tag != null && cat.Tag.GetType() == typeof(String)) {
                                tmp.Tag = ((cat.Tag as string) + "; " + title);
                            } else {
                                tmp.Tag = value;
                            }

                            // Coloured items show a ColorGroupItem swatch bound to the ColorPack
                            // and become checkable, with a minimum size of 67 by 25.
                            if (color != null) {
                                tmp.Header = new ColorGroupItem { DataContext = color };
                                tmp.DataContext = color;
                                tmp.MinHeight = 25.0;
                                tmp.MinWidth = 67.0;
                                tmp.IsCheckable = true;
                            }

                            cat.Items.Add(tmp);
                            res.Add(tmp);
                        }
                        return tmp;
                    },
                    item => item.IsChecked = true,
                    checkFill,
                    checkRootCategory,
                    getBindings,
                    usages);
            }

            return res;
        }

        public static void FillHierarchicalComboWithOutputs(HierarchicalCombo combo) {
            FillHierarchicalComboWithSources(combo, null, null, null, SourceUsage.Output);
        }

        /// <summary>
        /// Each true flag adds one usage, and Fill keeps only sources carrying every chosen usage:
        /// video and hw together admit a Video|HWConnection source but not a Video-only one. With
        /// all four flags false the usage list is empty, and no source is filtered out by usage.
        /// </summary>
        public static void FillHierarchicalComboWithConnections(HierarchicalCombo combo,
                                                                       Func<ISource, bool> Selected,
                                                                       bool hw, bool sw,
                                                                       bool video, bool audio,
                                                                       Func<ISource, Dictionary<DependencyProperty, Binding>> getBindings) {
            var usage = new List<SourceUsage>();

            if (video) {
                usage.Add(SourceUsage.Video);
            }
            if (audio) {
                usage.Add(SourceUsage.Audio);
            }
            if (hw) {
                usage.Add(SourceUsage.HWConnection);
            }
            if (sw) {
                usage.Add(SourceUsage.SWConnection);
            }

            FillHierarchicalComboWithSources(combo,
                                             source => {
                                                    var res = new FillResult();
                                                    // Without Selected, every source gets a default
                                                    // result, so nothing is ignored or selected.
                                                    if (Selected == null) {
                                                        return res;
                                                    }
                                                    res.IsSelected = Selected(source);
                                                    return res;
                                                 },
                                                 null,
                                                 getBindings,
                                                 usage.ToArray());
        }

        /// <summary>
        /// Collects each category header the combo creates and returns them in order; root-level
        /// items and separators are not in the result.
        /// </summary>
        public static MenuItem[] FillHierarchicalCombo(IEnumerable<ISourceCategory> categories,
                                                            HierarchicalCombo combo,
                                                            Func<ISource, FillResult> checkFill,
                                                            Func<ISourceCategory, bool> checkRootCategory,
                                                            Func<ISource, Dictionary<DependencyProperty, Binding>> getBindings,
                                                            params SourceUsage[] usages) {
            var cats = new List<MenuItem>();

            Fill(categories,
                 title => {
                    var res = combo.AddCategory(title);
                    cats.Add(res);
                    return res;
                 },
                 () => {
                    combo.AddSeperator();
            },
                 (title, category, colorPack, value) => {
                     return combo.AddMenuItem(title, category, colorPack, value);
                 },
                item => combo.SelectedItem = item,
                checkFill,
                checkRootCategory,
                getBindings,
                usages);

            // The match on the header text ignores case, so "Inputs" or "INPUTS" qualifies. With
            // more than 16 entries, for example 17, that category switches to the
            // MenuItemWithGridSubMenu style when the combo can find that resource, and keeps its
            // style otherwise.
            var input = cats.FirstOrDefault(x => string.Compare(x.Header.ToString(), "inputs", true) == 0);

            if (input != null && input.Items.Count > 16) {
                var style = combo.TryFindResource("MenuItemWithGridSubMenu") as System.Windows.Style;
                if (style != null) {
                    input.Style = style;
                }
            }
            return cats.ToArray();
        }

        /// <summary>
        /// Categories are handled in order, and each builds its header only when at least one
        /// source survives filtering, so empty categories leave no trace. A category for which
        /// checkRootCategory returns true adds its items at the top level with a null category,
        /// preceded by a separator unless nothing has been added yet. Sources whose FillResult asks
        /// for PlaceInRoot are held back and added after all categories, again behind a separator
        /// when something came before.
        /// </summary>
        public static void Fill(IEnumerable<ISourceCategory> categories,
                                                       Func<string, MenuItem> cAddCategory,
                                                       Action cAddSeparator,
                                                       Func<string, MenuItem, ColorPack, object, MenuItem> cAddMenuItem,
                                                       Action<MenuItem> cSelectItem,
                                                       Func<ISource, FillResult> checkFill,
                                                       Func<ISourceCategory, bool> checkRootCategory,
                                                       Func<ISource, Dictionary<DependencyProperty, Binding>> getBindings,
                                                       params SourceUsage[] usages) {
            List<ISource> rootItems = new List<ISource>();
            // Holds the most recent source marked IsSelected; because it can change while later
            // categories are scanned, cSelectItem may run for more than one item, each time for
            // the selected source seen so far.
            ISource selectedItem = null;
            // Stays true until some group of items has been added; it decides whether a separator
            // precedes a root-level group.
            bool theFirstItem = true;
            Action<ISourceCategory, bool> DoWork = (category, rootCategory) => {
                                            var arr = new List<ISource>();
                                            foreach (var source in category.Sources)
                                            {
                                                // A source passes when every bit of each requested
                                                // usage is set in its SourceUsage; for example,
                                                // usages {Output} admit an Input|Output source but
                                                // not an Input-only one, and null or empty usages
                                                // pass every source.
                                                if (usages == null || usages.Length == 0 || !usages.Any(x => (source.SourceUsage & x) != x)) {
                                                    var result = checkFill?.Invoke(source);
                                                    if (result == null || !result.Ignore) {
                                                        // PlaceInRoot is honoured only for sources of
                                                        // non-root categories; in a root category the source
                                                        // stays in that category's top-level group.
                                                        if (!rootCategory && result != null && result.PlaceInRoot) {
                                                            rootItems.Add(source);
                                                        } else {
                                                            arr.Add(source);
                                                        }
                                                        if (result != null && result.IsSelected) {
                                                            selectedItem = source;
                                                        }
                                                    }
                                                }
                                            }

                                            if (arr.Count > 0) {
                                                var cat = rootCategory ? null : cAddCategory(category.Title);
                                                if (rootCategory && !theFirstItem) {
                                                    cAddSeparator();
                                                }

                                                foreach (var child in arr) {
                                                    // A Color stored under the "Color" key of Params
                                                    // gives the item a ColorPack with a solid brush and
                                                    // the source title; any other value or a missing key
                                                    // gives none.
                                                    Color? color = (child.Params.ContainsKey("Color") && (child.Params["Color"] is Color))
                                                                        ? (Color)child.Params["Color"] : (Color?)null;
                                                    var item = cAddMenuItem(child.Title,
                                                                            cat,
                                                                            color.HasValue ? new ColorPack(new SolidColorBrush(color.Value), child.Title) : null,
                                                                            child);


                                                    // Each binding pair with both a property and a
                                                    // binding is applied to the new item; pairs with a
                                                    // null side are skipped.
                                                    Dictionary<DependencyProperty, Binding> bindings = getBindings == null ? null : getBindings(child);
                                                    if (bindings != null) {
                                                        foreach (KeyValuePair<DependencyProperty, Binding> pair in bindings) {
                                                            if ((pair.Key != null) && (pair.Value != null))
                                                            {
                                                                item.SetBinding(pair.Key, pair.Value);
                                                            }
                                                        }
                                                    }

                                                    if (child == selectedItem) {
                                                        cSelectItem(item);
                                                    }
                                                }
                                                theFirstItem = false;
                                            }
                };

            foreach (var category in categories) {
                // A null checkRootCategory, or one returning false, treats the category as a
                // normal titled group.
                DoWork(category, checkRootCategory?.Invoke(category) == true);
            }

            if (rootItems.Count > 0) {
                if (!theFirstItem) {
                    cAddSeparator();
                }

                // Root-placed items are added with no category and, unlike category items, receive
                // no getBindings bindings.
                foreach (var child in rootItems) {
                    Color? color = (child.Params.ContainsKey("Color") && (child.Params["Color"] is Color))
                                        ? (Color)child.Params["Color"] : (Color?)null;
                    var item = cAddMenuItem(child.Title,
                                            null,
                                            color.HasValue ? new ColorPack(new SolidColorBrush(color.Value), child.Title) : null,
                                            child);

                    if (child == selectedItem) {
                        cSelectItem(item);
                    }
                }
                theFirstItem = false;
            }
        }

        /// <summary>
        /// Returns, as an array, the master-list formats whose m_isPal equals pal, leaving out the
        /// NDI and MULTICAST format types.
        /// </summary>
        public static IEnumerable<ConnectionFormat> GetConnectionAllFormats(bool pal) {
            return ConnectionFormat
                         .GetMasterList()
                         .Where(x => x.m_isPal == pal 
                                     && x.m_format_type != FormatType.NDI 
                                     && x.m_format_type != FormatType.MULTICAST).ToArray();
        }
    }
}
