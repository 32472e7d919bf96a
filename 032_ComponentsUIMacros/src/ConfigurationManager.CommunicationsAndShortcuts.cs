/*
 * Keeps the macro controller tree sorted, searches it by name or identifier, and turns incoming
 * messages and shortcut events into macro actions such as play, stop, enable, record and saving
 * global variables. The tree lives in the shared Controllers list, and the by-name lookup also
 * searches HiddenControllers. The Gestures list is searched by binary search on gesture value. XML
 * from the general channel is parsed on the receiving thread, then handed to a task that runs
 * ProcessCommunications under MessageProcessingSemaphore, which processes one message at a time.
 * Initialization requests that arrive before IsLoaded are queued in PendingListeners under the
 * SyncPendingListeners lock rather than answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using FrameWork;
using FrameWork.Communication3.CLR;
using FrameWork.Communication3.CLR.Experimental;
using FrameWork.Win32Utilities;
using static Components.UI.Macros.Macros;
using Microsoft.Win32;
using Components.UI.Config;
using Components.UI.Shortcuts;
using System.Threading;
using Components.UI.Controls;
using FrameWork.Versions.CLR;

namespace Components.UI.Macros
{
    public sealed partial class ConfigurationManager
    {
        /// <summary>
        /// Sorts the top-level controllers by Type, then by name ignoring case, and moves them into
        /// place inside Controllers itself rather than replacing the list. Each controller's
        /// children are then sorted through SortChildren.
        /// </summary>
        public static void SortControllersByName()
        {
            // Declared outside the lambda and reused on every comparison; it only carries the Type
            // result of the comparison in progress.
            int typeCompare = 0;
            // Snapshot taken before any item is moved; nothing below reads its indexes.
            var originalOrder = new List<MacroController>(Controllers);
            // Sorting a separate copy leaves Controllers untouched until the move loop below, so
            // the move loop can compare each item's current position with its target position.
            var sorted = new List<MacroController>(Controllers);
            // List.Sort is not stable, so two controllers with the same Type and the same name
            // (ignoring case) may end up in either order.
            sorted.Sort((left, right) =>
            {
                // Reference equality answers at once when the sort compares an item with itself,
                // without reading Type or Name.
                if ((object)left == (object)right)
                    return 0;
                // The Type ordering comes first, so every controller of a lower Type sorts ahead
                // of all controllers of a higher Type, whatever their names.
                typeCompare = left.Type.CompareTo(right.Type);
                if (typeCompare != 0)
                    return typeCompare;
                // The true argument makes the name comparison ignore case, so "alpha" and "Alpha"
                // compare as equal.
                return string.Compare(left.Name, right.Name, true);
            });

            // Items are placed in sorted order, so when the item at sorted index k is handled,
            // positions 0 to k-1 already hold their final items. For example, Controllers [B, A,
            // C]: A is at 1 and should be at 0, so it is removed at 1 and inserted at 0, giving
            // [A, B, C]. B and C then already sit at their targets and are not moved.
            foreach (var item in sorted)
            {
                int oldIndex = originalOrder.IndexOf(item);
                // The position is looked up in the live list on each pass because earlier moves
                // shift the items behind them.
                int currentIndex = Controllers.IndexOf(item);
                int newIndex = sorted.IndexOf(item); 
                if (currentIndex != newIndex)
                {
                    // The flag is set on the item before its RemoveAt, so it is already in place
                    // when the item leaves the collection. The flag is not cleared in this method.
                    item.IgnoreRemoveHandlers = true;
                    Controllers.RemoveAt(currentIndex); //currentIndex as oldIndex is unreliable
                    Controllers.Insert(newIndex, item);
                }
                // Runs for every top-level item, whether or not the item was moved.
                item.SortChildren();
            }
        }
        #region ========== Events Handling ==========
        /// <summary>
        /// Sends the element's XML text, formatted as with SaveOptions.None, to the named
        /// destination. The messenger is disposed as soon as Send returns.
        /// </summary>
        static void SendMessage(XElement element, string destination)
        {
            using (FrameWork.Communication3.CLR.Xml messenger = new FrameWork.Communication3.CLR.Xml(element.ToString(SaveOptions.None)))
            {
                // The fixed value 500 is passed as the second argument of Send.
                messenger.Send(destination, 500);
            }
        }

        /// <summary>
        /// Finds every stored gesture whose value matches the incoming one, copies the incoming
        /// repeat flag onto each match, triggers them all, and then refreshes the transport
        /// controls if a selected macro is now playing.
        /// </summary>
        static void TriggerFromGesture(Gesture gesture)
        {
            // A null or empty value matches nothing, so the method returns before searching.
            if (string.IsNullOrEmpty(gesture.Value))
            {
                return;
            }
            //We are using a binary search function, may need to examine two nodes if they are the same with different classifications
            int top = 0;
            // When Gestures is empty, bottom is -1, the loop never runs, and nothing is triggered.
            int bottom = Gestures.Count - 1;
            // Matches are gathered first and triggered only after the search ends, so triggering
            // cannot disturb the indexes used by the search.
            var results = new List<Gesture>(); //Add shortcuts to run outside of this method            
            while( top <= bottom)
            {
                // The midpoint rounds half away from zero. For example, top 0 and bottom 3 give
                // 1.5, which rounds to 2, so the upper of the two middle items is chosen.
                int mid = Convert.ToInt32(Math.Round((top + bottom) / 2.0, MidpointRounding.AwayFromZero));
                Gesture item = Gestures[mid];                
                // The search compares Value and moves toward the incoming gesture, so it relies on
                // Gestures being ordered by Value.
                int compare = gesture.Value.CompareTo(item.Value);
                if (compare < 0)
                {
                    bottom = mid - 1;
                    continue;
                }
                else if (compare > 0)
                {
                    top = mid + 1;
                    continue;
                }
                else if(compare == 0)
                {                    
                    // Stored gestures take the repeat flag from the incoming gesture before they
                    // are triggered, so each Trigger call sees whether this input is a repeat.
                    item.IsRepeat = gesture.IsRepeat;
                    results.Add(item);
                    //Check lower
                    for(int i = mid - 1; i >= top; i--)
                    {
                        // Scans downward from the hit, but only down to the current top bound. The
                        // scan stops at the first neighbour whose UserFriendlyValue differs from
                        // the incoming gesture's.
                        item = Gestures[i];
                        compare = gesture.UserFriendlyValue.CompareTo(item.UserFriendlyValue);
                        if(compare != 0)
                        {
                            break;
                        }
                        item.IsRepeat = gesture.IsRepeat;
                        results.Add(item);
                    }
                    //Check higher
                    for(int i = mid + 1; i <= bottom; i++)
                    {
                        // Scans upward to the current bottom bound under the same rule. Matches
                        // from both scans are added after the first hit.
                        item = Gestures[i];                        
                        compare = gesture.UserFriendlyValue.CompareTo(item.UserFriendlyValue);
                        if (compare != 0)
                        {
                            break;
                        }
                        item.IsRepeat = gesture.IsRepeat;
                        results.Add(item);
                    }
                    // Once equal values have been collected, the search ends, so each call handles
                    // at most one run of equal gestures.
                    break;
                }
            }
            // When nothing matched, neither Trigger nor UpdateTransportControls is called.
            if(results.Count > 0)
            {
                foreach(Gesture result in results)
                {
                    result.Trigger();
                }
                // UpdateTransportControls is called at most once, as soon as one selected
                // controller reports IsPlaying.
                if(SelectedItems.Count > 0)
                {
                    foreach(MacroController controller in SelectedItems)
                    {
                        if (controller.IsPlaying)
                        {
                            UpdateTransportControls();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches visible controllers first. HiddenControllers is searched only when nothing
        /// visible has the name, so a visible match wins over a hidden one with the same name.
        /// </summary>
        public static MacroController FindByName(string name)
        {
            var result = FindByName(name, Controllers);
            if(result == null)
            {
                result = FindByName(name, HiddenControllers);
            }
            return result;
        }

        /// <summary>
        /// Depth-first search with case-insensitive names. Each item is checked before its
        /// children, and the first match found in list order is returned. The result is null when
        /// no item matches.
        /// </summary>
        static MacroController FindByName(string name, IEnumerable<MacroController> controllers)
        {
            MacroController result = null;
            foreach (MacroController item in controllers)
            {
                // Passing true to string.Compare ignores case, so "Intro" finds a controller named
                // "intro".
                if (string.Compare(item.Name, name, true) == 0)
                {
                    return item;
                }
                // Only items that have children are searched further. A match found in a subtree
                // ends the loop, so later siblings are not checked.
                if (item.Children.Count > 0)
                {
                    result = FindByName(name, item.Children);
                    if (result != null)
                    {
                        break;
                    }
                }                
            }
            return result;
        }

        /// <summary>
        /// Returns the first non-null result of each top-level controller's own Find, in list
        /// order. Unlike FindByName, it does not search HiddenControllers.
        /// </summary>
        public static MacroController Find(Guid id)
        {
            MacroController result = null;            
            // When Controllers is empty, or no controller finds the id, the initial null is
            // returned.
            foreach (MacroController controller in Controllers)
            {
                result = controller.Find(id);
                if (result != null)
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the top-level controller whose direct children include a controller with the
        /// same Identifier. The result is null for a null argument, for a top-level controller, and
        /// for anything nested deeper than one level.
        /// </summary>
        static MacroController FindParent(MacroController controller)
        {
            if (controller == null)
            {
                return null;
            }
            
            foreach (MacroController item in Controllers)
            {
                if (item.Children.Count > 0)
                {
                    foreach (MacroController child in item.Children)
                    {
                        // Controllers are matched by Identifier, not by reference, so another
                        // instance with the same identifier also finds the parent.
                        if (child.Identifier == controller.Identifier)
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs on the thread that raised the event and only parses there. The parsed element is
        /// handed to a new task, so the event returns without waiting for the message to be
        /// processed.
        /// </summary>
        static void OnCommunicationsRecieved(object sender, FrameWork.Communication3.CLR.Experimental.CommunicationsMessageEventArgs e)
        {
            //With the 64bit update, we are handling shortcuts to macros ourselves, so we need to parse the shortcut from the xml
            try
            {
                // Text that is not valid XML throws here and is ignored by the empty catch, so no
                // task is started for it.
                var element = XElement.Parse(e.Message);
                // The element is passed as the task's state argument rather than captured, and the
                // returned task is not awaited. Errors inside ProcessCommunications are caught
                // within that method.
                System.Threading.Tasks.Task.Factory.StartNew(message =>
                       {
                           if (message is XElement)
                           {
                               ProcessCommunications((XElement)message);
                           }
                       }, element, System.Threading.CancellationToken.None).ConfigureAwait(false);                
            }
            catch { }
        }

        /// <summary>
        /// Handles three message kinds, by element local name: shortcut, gesture and configuration.
        /// Any other element, or one missing the needed attributes, does nothing.
        /// </summary>
        static void ProcessCommunications(XElement element)
        {           
            // Each message runs on its own task, so this wait makes overlapping messages run one
            // at a time in the order they get the semaphore.
            MessageProcessingSemaphore.Wait();
            try
            {
                // Only a shortcut whose name is surface_macro, in any letter case, is acted on.
                // Other shortcut names are ignored.
                if (element.Name.LocalName == "shortcut" && element.HasAttribute("name") && element.HasAttribute("value"))
                {
                    string name = element.Attribute("name")?.Value;
                    if (string.Compare(name, "surface_macro", true) == 0)
                    {
                        // The value attribute becomes a Surface gesture, which goes to the input
                        // handler as a surface key.
                        Macros.InputHandler.ProcessSurfaceKey(new Gesture(GestureType.Surface, element.Attribute("value")?.Value));
                    }                    
                }
                else if(element.Name.LocalName == "gesture" && element.HasAttribute("type") && element.HasAttribute("value"))
                {
                    // Enum.TryParse with ignoreCase true accepts any letter case of a member name,
                    // and it also accepts numeric strings.
                    GestureType type;
                    if (Enum.TryParse(element.Attribute("type")?.Value, true, out type))
                    {
                        Gesture gesture = new Gesture(type, element.Attribute("value")?.Value);
                        // A gesture whose value is exactly record_surface_macro is parsed but not
                        // passed on to the input handler.
                        if (gesture.Value != "record_surface_macro")
                        {
                            InputHandler.ProcessSurfaceKey(gesture);
                        }
                    }
                }
                else if(element.Name.LocalName == "configuration" && element.HasAttribute("cmd"))
                {
                    // The switch on cmd is case-sensitive. An unknown cmd, or one of the known
                    // cmds without a usable value, does nothing.
                    string cmd = element.Attribute("cmd")?.Value;
                    switch(cmd)
                    {
                        case "stopall":
                            StopAll();
                            break;
                        // Both play and stop need a value that parses as a Guid; any other text is
                        // ignored.
                        case "play":
                            if(element.HasAttribute("value"))
                            {
                                Guid id;
                                if (Guid.TryParse(element.Attribute("value")?.Value, out id))
                                {
                                    PlayByID(id);
                                }
                            }
                            break;
                        case "stop":
                            if (element.HasAttribute("value"))
                            {
                                Guid id;
                                if (Guid.TryParse(element.Attribute("value")?.Value, out id))
                                {                                    
                                    StopByID(id);
                                }
                            }
                            break;
                        // Applies one visibility to every open editor. Visible shows the editors,
                        // and Collapsed removes them from layout.
                        case "visible":
                            if (element.HasAttribute("value"))
                            {
                                try
                                {
                                    if (Editors.Count > 0)
                                    {
                                        bool visible;
                                        // If the text does not parse as a bool, visible stays
                                        // false, so the editors are collapsed.
                                        bool.TryParse(element.Attribute("value")?.Value, out visible);
                                        foreach (var editor in Editors)
                                        {
                                            editor.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                                        }
                                    }
                                }
                                catch { }
                            }
                            break;
                    }                    
                }
            }
            catch { }
            // The release sits after the catch-all, so it runs even when handling a message
            // throws, and later messages are not blocked.
            MessageProcessingSemaphore.Release();
        }

        /// <summary>
        /// Handles three message kinds from the second channel: initialization requests,
        /// subscriptions and feedback. Element names are compared ignoring case, and any parse or
        /// processing error is ignored by the outer catch.
        /// </summary>
        static void OnOSCCommunicationsReceived(object sender, FrameWork.Communication3.CLR.Experimental.CommunicationsMessageEventArgs e)
        {
            try
            {
                var info = XElement.Parse(e.Message);
                if (string.Compare(info.Name.LocalName, "request_macro_Initialization", true) == 0 && info.HasAttribute("listener"))
                {
                    string callback = info.Attribute("listener")?.Value;
                    if (!string.IsNullOrEmpty(callback))
                    {
                        if (!IsLoaded) //If we are still loading, we record the initialization callback and respond once we have initialized
                        {
                            // The lock guards PendingListeners against concurrent messages. The
                            // Contains check keeps each listener name in the list at most once,
                            // however many times it asks.
                            lock (SyncPendingListeners)
                            {
                                if(!PendingListeners.Contains(callback))
                                {
                                    PendingListeners.Add(callback);
                                }
                            }
                        }
                        else
                        {
                            // When loading has finished, the listener is answered at once with an
                            // empty macros_initialized element.
                            SendMessage(new XElement("macros_initialized"), callback);
                        }
                    }
                }
                // A subscription lists name children. Each one subscribes the listener to one
                // macro, or, if no macro has that name, gets a macro_info reply.
                if (string.Compare(info.Name.LocalName, "subscription", true) == 0 && info.HasAttribute("listener") && info.HasElements)
                {
                    string listener = info.Attribute("listener")?.Value;
                    // Elements never returns null, so this check is always true. When there are no
                    // name children, the loop simply does not run.
                    var names = info.Elements("name");
                    if (names != null)
                    {
                        foreach (var element in names)
                        {
                            if (element == null)
                            {
                                continue;
                            }
                            if (element is XElement)
                            {
                                XElement name = (XElement)element;
                                if (name.HasAttribute("value"))
                                {
                                    // The lookup searches visible controllers, then hidden ones,
                                    // ignoring case.
                                    string macroName = name.Attribute("value")?.Value;
                                    MacroController controller = FindByName(macroName);
                                    bool ignoreFeedback;
                                    // If ignorefeedback is missing or not a bool, the flag stays
                                    // false.
                                    bool.TryParse(name.Attribute("ignorefeedback")?.Value, out ignoreFeedback);
                                    if (controller != null)
                                    {
                                        controller.AddSubscription(listener, ignoreFeedback);
                                    }
                                    else
                                    {
                                        // The reply carries only the requested name, which lets
                                        // the listener see that no macro by that name was found.
                                        SendMessage(new XElement("macro_info", new XAttribute("name", macroName)), listener);
                                    }
                                }
                            }
                        }
                    }
                }
                // Feedback plays the named macro. It fills the macro's placeholder commands from
                // the parameter children only when the counts line up.
                if (string.Compare(info.Name.LocalName, "feedback", true) == 0 && info.HasAttribute("name"))
                {
                    MacroController controller = FindByName(info.Attribute("name")?.Value);
                    var parameters = info.Elements("parameter");
                    if (controller != null)
                    {
                        // args holds the final name/value pairs. keys holds one command per
                        // distinct placeholder value, in the order the placeholders first appear.
                        var args = new List<ShortcutArg>();
                        var keys = new List<ShortcutEntry>();
                        //Collect the numbered parameters
                        foreach (ShortcutEntry shortcut in controller.Commands)
                        {
                            // A placeholder is a command value that starts and ends with %, such
                            // as %volume%. A lone "%" also passes both checks.
                            if (shortcut.Value.StartsWith("%") && shortcut.Value.EndsWith("%"))
                            {
                                if (keys.Count == 0)
                                {
                                    keys.Add(shortcut);
                                }
                                else
                                {
                                    string value = shortcut.Value;
                                    bool contained = false;
                                    // Duplicates are found ignoring case, so %A% after %a% is not
                                    // added again, and the first spelling is kept.
                                    for (int i = 0; i < keys.Count; i++)
                                    {
                                        if (string.Compare(keys[i].Value, value, true) == 0)
                                        {
                                            contained = true;
                                        }
                                    }
                                    if (!contained)
                                    {
                                        keys.Add(shortcut);
                                    }
                                }

                            }
                        }
                        //Parse the CDATA as the number of parameters
                        if (keys.Count > 0 && parameters != null && keys.Count == parameters.Count())
                        {
                            // Parameters are matched to placeholders by position. For example,
                            // commands %a%, %b%, %A% give keys [%a%, %b%], and parameters with
                            // value 1 and value 2 give args (%a%, 1) and (%b%, 2).
                            for (int key = 0; key < keys.Count; key++)
                            {
                                // A parameter element without a value attribute maps its
                                // placeholder to an empty string.
                                string value = string.Empty;
                                if (parameters.ElementAt(key).HasAttribute("value"))
                                {
                                    value = parameters.ElementAt(key).Attribute("value").Value;
                                }
                                // The name of each arg is the placeholder text itself, percent
                                // signs included.
                                args.Add(new ShortcutArg(keys[key].Value, value));
                            }
                            //Play the macro using the CDATA as the parameter value
                            PlayByName(controller.Name, args);
                        }
                        else
                        {
                            //Just play the macro as If there is no argument
                            PlayByName(controller.Name);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Plays a macro chosen by id or by name. It builds named arguments from the other
        /// dictionary entries, and positional arguments from those same entries minus the first
        /// one.
        /// </summary>
        static void OnMacroPlayShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            // Any other kind of value, and an empty dictionary, are ignored.
            if(e.Value is Dictionary<string, object>)
            {
                Dictionary<string, object> arguments = (Dictionary<string, object>)e.Value;
                if(arguments != null && arguments.Count > 0)
                {                    
                    //Parse any other shortcut arguments as Key Value pairs                    
                    List<ShortcutArg> parameters = new List<ShortcutArg>();
                    // Built from parameters starting at index 1, so the first entry collected in
                    // dictionary enumeration order is left out. For example, value=X, p1=a, p2=b
                    // gives parameters (value, X), (p1, a), (p2, b) and positional (p1, a), (p2,
                    // b).
                    List<KeyValuePair<string, string>> positionalParams = new List<KeyValuePair<string, string>>();
                    if (arguments != null)
                    {
                        foreach (KeyValuePair<string, object> pair in arguments)
                        {
                            // Only non-empty string values with non-empty keys are kept. The
                            // macro_id, macro_name and name keys, in any letter case, are left
                            // out, but a value key is kept.
                            if (pair.Value != null && pair.Value is string && !string.IsNullOrEmpty(pair.Key)
                                && !string.IsNullOrEmpty((string)pair.Value) && string.Compare("macro_id", pair.Key, true) != 0
                                && string.Compare("macro_name", pair.Key, true) != 0
                                && string.Compare("name", pair.Key, true) != 0)
                            {
                                parameters.Add(new ShortcutArg(pair.Key, (string)pair.Value));
                            }
                        }
                        //Apple only allow a limited number of Key/Value pairs in a CFDictionary sent via Alfred.  Macro also needs to identify the name/ID.  To avoid this
                        //limitation ['%"?', positional parameters '"%param_name%=param_value1; param_value2; etc"'] have been added
                        if (parameters.Count > 1)
                        {
                            for (int i = 1; i < parameters.Count; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(parameters[i].Key))
                                {
                                    string value = parameters[i].Value == null ? string.Empty : parameters[i].Value;
                                    positionalParams.Add(new KeyValuePair<string, string>(parameters[i].Key, value));
                                }
                            }
                        }
                    }
                    // The id is taken from macro_id if that key exists, otherwise from value.
                    if(e.ShortcutName == "play_macro_byid")
                    {
                        Guid id = new Guid();
                        if (arguments.ContainsKey("macro_id"))
                        {                            
                            try
                            {
                                // The Guid constructor throws on malformed text. The empty catch
                                // then skips the play, and the value key is not tried.
                                id = new Guid((string)arguments["macro_id"]);
                                PlayByID(id, parameters, positionalParams, false);
                            }
                            catch { }
                        }
                        else if (arguments.ContainsKey("value") && arguments["value"] is string && Guid.TryParse(arguments["value"] as string, out id))
                        {
                            // Here the id comes from value, which is also used as a name by the
                            // value branch below when there is no macro_name.
                            PlayByID(id, parameters, positionalParams, false);
                        }                
                    }
                    // This check runs after the id branch, whatever happened there. The name path
                    // needs both a macro_name key and the shortcut name play_macro_byname.
                    if (arguments.ContainsKey("macro_name"))
                    {
                        string key = string.Empty;
                        if (arguments["macro_name"] is string)
                        {
                            key = (string)arguments["macro_name"];
                        }
                        if (e.ShortcutName == "play_macro_byname" && !string.IsNullOrEmpty(key))
                        {
                            PlayByName(key, parameters, positionalParams);
                        }
                    }
                    else if (arguments.ContainsKey("value"))
                    {
                        // Without macro_name, a non-empty string value is played as a name. This
                        // call passes only the positional arguments and does not check the
                        // shortcut name.
                        string key = string.Empty;

                        if (arguments["value"] is string)
                        {
                            key = arguments["value"] as string;
                        }
                        if (!string.IsNullOrEmpty(key))
                        {
                            PlayByName(key, positionalParams);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resumes the macro recorded as interrupted and then clears it, so a second trigger does
        /// nothing until another interruption is stored.
        /// </summary>
        static void OnContinuePausedMacro(object sender, ShortcutEventArgs e)
        {
            if (InteruptMacro != null)
            {
                InteruptMacro.ContinueFromLastInterupt("Macros");
                InteruptMacro = null;
            }
        }

        /// <summary>
        /// Stops all macros; the event arguments are not read.
        /// </summary>
        static void OnStopAllMacrosShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            StopAll();
        }

        /// <summary>
        /// Stops every controller whose name equals the given string exactly, including case, at
        /// the top level and among the children reached by FindChildElementsByName.
        /// </summary>
        static void OnStopMacroByNameShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (e.Value is string)
            {
                string key = e.Value as string;
                if (!string.IsNullOrEmpty(key))
                {
                    //This search is intended to run across hierarchies and return a list of controllers
                    var stopList = new List<MacroController>();
                    foreach(MacroController controller in Controllers)
                    {
                        // Top-level names are compared with ==, an exact comparison that respects
                        // case, unlike FindByName.
                        if(controller.Name == key)
                        {
                            stopList.Add(controller);
                        }
                        if(controller.Children.Count > 0)
                        {
                            stopList.AddRange(FindChildElementsByName(controller, key));
                        }
                    }
                    //Call Stop here so that raising selection change per each controller is avoided
                    foreach (MacroController controller in stopList)
                    {
                        // All matches are collected before any is stopped, so the stop calls
                        // cannot change the lists being walked.
                        controller.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables one macro by id. The macro_id value must be a string and is_enabled
        /// must be a bool, otherwise nothing happens.
        /// </summary>
        static void OnMacroIsEnabledByIdTriggered(object sender, ShortcutEventArgs e)
        {
            if (e.HasValue("macro_id") && e.GetValue("macro_id").GetType() == typeof(string))
            {
                if (e.HasValue("is_enabled") && e.GetValue("is_enabled").GetType() == typeof(bool))
                {
                    Guid id;
                    MacroController controller = null;
                    // An id that does not parse, or matches no controller, leaves controller null,
                    // and EnableMacro returns at once for null.
                    if (Guid.TryParse(e.GetValue("macro_id") as string, out id))
                    {
                        controller = Find(id);
                    }

                    // The value already passed a runtime type check for bool, so this cast gives a
                    // non-null bool.
                    bool? isEnabled = e.GetValue("is_enabled") as bool?;

                    if (isEnabled != null)
                    {
                        EnableMacro(controller, (bool)isEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables every controller named exactly macro_name. Matching uses the same
        /// top-level and child search as stop by name.
        /// </summary>
        static void OnMacroIsEnabledByNameTriggered(object sender, ShortcutEventArgs e)
        {
            if (e.HasValue("macro_name") && e.GetValue("macro_name").GetType() == typeof(string))
            {
                if (e.HasValue("is_enabled") && e.GetValue("is_enabled").GetType() == typeof(bool))
                {
                    string macroName = e.GetValue("macro_name") as string;
                    bool? isEnabled = e.GetValue("is_enabled") as bool?;
                    if (!string.IsNullOrEmpty(macroName) && isEnabled != null)
                    {
                        var enableList = new List<MacroController>();
                        // Matches are collected before any change is made. EnableMacro then runs
                        // once per match, so Save and the refresh calls also run once for each
                        // match.
                        foreach (MacroController controller in Controllers)
                        {
                            if (controller.Name == macroName)
                            {
                                enableList.Add(controller);
                            }
                            if (controller.Children.Count > 0)
                            {
                                enableList.AddRange(FindChildElementsByName(controller, macroName));
                            }
                        }                        
                        foreach(MacroController controller in enableList)
                        {
                            EnableMacro(controller, (bool)isEnabled);
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Reports the identifiers of all controllers with exactly the given name as a low-priority
        /// notification, or a medium-priority message when there are none.
        /// </summary>
        static void OnFindMacroIDByNameTriggered(object sender, ShortcutEventArgs args)
        {
            if(args.Value is string)
            {
                string name = args.Value as string;
                if (!string.IsNullOrEmpty(name))
                {
                    // The HashSet keeps each identifier once, even if the same controller is
                    // reached twice.
                    HashSet<Guid> ids = new HashSet<Guid>();
                    foreach (MacroController controller in Controllers)
                    {
                        // The false argument makes this comparison respect case.
                        if(string.Compare(controller.Name, name, false) == 0)
                        {
                            ids.Add(controller.Identifier);
                        }
                        if(controller.Children.Count > 0)
                        {
                            foreach (var child in FindChildElementsByName(controller, name))
                            {
                                ids.Add(child.Identifier);
                            }
                        }                        
                    }
                    // The HashSet is read in its own enumeration order, so the ids may not appear
                    // in tree order.
                    int count = ids.Count;
                    if (count > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        // For two ids the text is "Intro" :  id1, id2. Note the two spaces after
                        // the colon; a comma goes between ids but not after the last one.
                        builder.AppendFormat("\"{0}\" :  ", name);
                        for (int i = 1; i <= count; i++)
                        {
                            Guid id = ids.ElementAt(i - 1);
                            builder.Append(id.ToString());
                            if (count != i)
                            {
                                builder.Append(", ");
                            }
                        }
                        NotificationSystem.Instance.AddMessage(builder.ToString(), PriorityLevel.Low);
                    }
                    else
                    {
                        NotificationSystem.Instance.AddMessage(string.Format("No Macro by the name \"{0}\" exists", name), PriorityLevel.Medium);
                    }
                }
            }
        }

        static void OnSetVariableShortcutTriggered(object sender, ShortcutEventArgs args)
        {
        }

        /// <summary>
        /// Sets a controller's disabled state and keeps favorites in line with it. For folders, the
        /// change is pushed to the direct children. Afterwards the state is saved and the dependent
        /// lists are refreshed.
        /// </summary>
        static void EnableMacro(MacroController controller, bool isEnabled)
        {
            // A null controller, for example one whose id was not found, is ignored.
            if(controller == null)
            {
                return;
            }
            // Controllers of type None are never changed. If another call is already in progress,
            // this call returns without doing anything.
            if(controller.Type == ElementType.None || IgnoreIsDisabledChanges)
            {
                return; //This prevents re-entrance
            }
            IgnoreIsDisabledChanges = true;
            // Folder changes reach only direct children; deeper levels are not updated here.
            if(controller.Type == ElementType.Folder || controller.Type == ElementType.SessionFolder)
            {
                controller.IsDisabled = !isEnabled;
                foreach(var child in controller.Children)
                {
                    // A child keeps its own IsDisabled; only its IsParentDisabled follows the
                    // folder.
                    child.IsParentDisabled = controller.IsDisabled;
                    if(child.IsFavorite)
                    {
                        // A favorite stays only while neither it nor its parent is disabled.
                        // Re-enabling the folder adds such children back to favorites.
                        if (child.IsDisabled || child.IsParentDisabled)
                        {
                            RemoveFromFavorites(child); //Prevent the user from seeing any disabled macros through the macropad                            
                        }
                        else
                        {
                            AddToFavorites(child);
                        }
                    }                  
                }
            }
            else
            {
                // A non-folder changes only itself. Its favorite status also depends on whether
                // its parent is disabled.
                controller.IsDisabled = !isEnabled;
                if(controller.IsFavorite)
                {
                    if (controller.IsDisabled || controller.IsParentDisabled)
                    {
                        RemoveFromFavorites(controller);
                    }
                    else
                    {
                        AddToFavorites(controller);
                    }
                }
            }
            // These calls run while the guard is still set, so any EnableMacro call made during
            // them returns at once.
            Save(false);
            SortGestures();
            UpdateConflicts();
            UpdateTransportControls();
            // The guard is cleared only at the end, after the save and all the refresh calls.
            IgnoreIsDisabledChanges = false;
        }

        /// <summary>
        /// Returns the direct children of parent whose names match exactly. It searches further
        /// down only under a parent that has at least one direct match. A parent with no matching
        /// direct child gives an empty list, even if a grandchild matches.
        /// </summary>
        static IEnumerable<MacroController> FindChildElementsByName(MacroController parent, string name)
        {
            if (parent.Children.Count > 0)
            {
                // Where returns a sequence and ToList never returns null, so the null check below
                // always passes.
                List<MacroController> result = parent.Children.Where<MacroController>(item => item.Name == name).ToList();
                if (result != null && result.Count > 0)
                {
                    // Every child is searched, not only the ones that matched, and each child's
                    // own search follows the same rule.
                    foreach (MacroController child in parent.Children)
                    {
                        IEnumerable<MacroController> childResult = FindChildElementsByName(child, name);
                        if (childResult != null && childResult.Count() > 0)
                        {
                            result.AddRange(childResult);
                        }
                    }
                    return result;
                }
            }
            // A fresh empty list is returned, so callers can add it to a list without a null
            // check.
            return new List<MacroController>();
        }

        /// <summary>
        /// Stops a single macro by id. A value that is not a Guid string, or an id not found among
        /// the visible controllers, is ignored.
        /// </summary>
        static void OnStopMacroByIDShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            Guid id = new Guid();
            if (e.Value is string && Guid.TryParse(e.Value as string, out id))
            {
                MacroController controller = Find(id);
                if (controller != null)
                {
                    controller.Stop();
                }
            }
        }

        /// <summary>
        /// Saves the current global variables into a macro with the given name, in a chosen folder
        /// or in the session folder. The macro is reused if it exists and created otherwise.
        /// </summary>
        static void OnSaveGlobalsByNameShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            // All returns true for an empty collection, so with no editors open this handler also
            // returns at once.
            if(Editors.All(editor => editor.SystemMacrosOnly == true))
            {
                return;
            }
            if(e.Value is Dictionary<string, object>)
            {
                Dictionary<string, object> arguments = (Dictionary<string, object>)e.Value;
                if(arguments != null && arguments.Count > 0 && arguments.ContainsKey("value") && arguments["value"] is string)
                {
                    string name = arguments["value"] as string;
                    if(!string.IsNullOrEmpty(name))
                    {
                        //Select the parent folder, if it can be detected from the arguments, then use the select method to iterate (and create if necessary) the child
                        if (arguments.ContainsKey("folder") && arguments["folder"] is string)
                        {
                            // A folder key that is present but empty selects nothing and creates
                            // nothing, so the lookup below uses whichever folder is already
                            // selected.
                            string key = arguments["folder"] as string;
                            if (!string.IsNullOrEmpty(key))
                            {
                                MacroController folder = null;
                                // Only top-level controllers are searched for the folder, by exact
                                // name that respects case.
                                for (int i = 0; i < Controllers.Count; i++)
                                {
                                    if (Controllers[i].Name == key)
                                    {
                                        folder = Controllers[i];
                                        break;
                                    }
                                }
                                if (folder != null)
                                {
                                    SelectFolder(folder, true);
                                }
                                else
                                {
                                    // For a missing folder this calls CreateNewFolder instead of
                                    // SelectFolder; the lookup below then reads SelectedFolder as
                                    // it stands after that call.
                                    CreateNewFolder(key);
                                }
                            }
                        }
                        else
                        {
                            // Without a folder argument the session folder is selected.
                            SelectFolder(SessionFolder, true);
                        }
                        MacroController macro = null;
                        if(SelectedFolder != null)
                        {
                            // Only direct children of the selected folder are searched for a macro
                            // with exactly this name.
                            for (int i = 0; i < SelectedFolder.Children.Count; i++)
                            {
                                if (SelectedFolder.Children[i].Name == name)
                                {
                                    macro = SelectedFolder.Children[i];
                                    break;
                                }
                            }
                        }
                        if(macro == null)
                        {
                            // No existing macro: SnapshotGlobalsToMacro receives only the name.
                            SnapshotGlobalsToMacro(name);
                        }
                        else
                        {
                            // An existing macro loses all of its commands and gets one
                            // set_global_var command per global, all at time code 0. For example,
                            // globals x=1 and y=2 give the command values "x=1" and "y=2".
                            macro.Commands.Clear();
                            // Playspeed is set to -1.0 before the new commands are added.
                            macro.Playspeed = -1.0;
                            foreach (KeyValuePair<string, string> item in MacroVariables.GlobalVars)
                            {
                                macro.Commands.Add(new ShortcutEntry() { Key = "set_global_var", TimeCode = 0.0, Value = string.Format("{0}={1}", item.Key, item.Value)});
                            }
                            Save(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one global variable by key, or all of them when the key is "*". The globals are
        /// saved again only when something actually changed.
        /// </summary>
        static void OnDeleteGlobalVarShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (e.Value == null)
            {
                return;
            }

            string key = e.Value as string;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // Surrounding spaces are trimmed only for this check, so " * " also clears everything.
            if (key.Trim() == "*")
            {
                MacroVariables.GlobalVars.Clear();
                MacroVariables.SerializeGlobals();
                return;
            }

            // The key itself is not trimmed, so spaces around a name are kept in the lookup. A
            // missing key causes no save.
            if (MacroVariables.GlobalVars.ContainsKey(key))
            {
                MacroVariables.GlobalVars.Remove(key);
                MacroVariables.SerializeGlobals();
            }
        }

        /// <summary>
        /// Starts recording into a macro named in the arguments, in a chosen folder or the session
        /// folder. An existing macro is selected; otherwise a new one is created.
        /// </summary>
        static void OnRecordMacroByNameShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            // All returns true for an empty collection, so with no editors open this handler also
            // returns at once.
            if (Editors.All(editor => editor.SystemMacrosOnly == true))
            {
                return;
            }
            if (e.Value is Dictionary<string, object>)
            {
                Dictionary<string, object> arguments = (Dictionary<string, object>)e.Value;
                if (arguments != null && arguments.Count > 0 && arguments.ContainsKey("value") && arguments["value"] is string)
                {
                    string name = arguments["value"] as string;
                    if (!string.IsNullOrEmpty(name))
                    {
                        //Select the parent folder, if it can be detected from the arguments, then use the select method to iterate(and create if necessary) the child
                        if (arguments.ContainsKey("folder") && arguments["folder"] is string)
                        {
                            // A folder key that is present but empty leaves the current selection
                            // as it is, the same as in the save-globals handler.
                            string key = arguments["folder"] as string;
                            if (!string.IsNullOrEmpty(key))
                            {
                                MacroController folder = null;
                                for (int i = 0; i < Controllers.Count; i++)
                                {
                                    if (Controllers[i].Name == key)
                                    {
                                        folder = Controllers[i];
                                        break;
                                    }
                                }
                                if (folder != null)
                                {
                                    SelectFolder(folder, true);
                                }
                                else
                                {
                                    // A missing top-level folder is created with CreateNewFolder
                                    // instead of being selected.
                                    CreateNewFolder(key);
                                }
                            }
                        }
                        else
                        {
                            SelectFolder(SessionFolder, true);
                        }
                        // Only direct children of the selected folder are checked, by exact name.
                        MacroController macro = null;
                        if (SelectedFolder != null)
                        {
                            for (int i = 0; i < SelectedFolder.Children.Count; i++)
                            {
                                if (SelectedFolder.Children[i].Name == name)
                                {
                                    macro = SelectedFolder.Children[i];
                                    break;
                                }
                            }
                        }
                        if (macro != null)
                        {
                            Select(macro, true);
                        }
                        else
                        {
                            // When no macro has that name, one is created with it.
                            CreateNewMacro(name);
                        }
                        // Record(false) runs after either path, whether the macro was found or
                        // created.
                        Record(false);
                    }
                }
            }
        }

        /// <summary>
        /// Stops recording; without the IsRecording check, this handler would call Record(false)
        /// when no recording is in progress.
        /// </summary>
        static void OnStopRecordMacroShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if(IsRecording)
            {
                Record(false);
            }
        }
        #endregion
    }
}
