/*
 * Extension helpers for walking WPF element trees, looping over and inserting into collections,
 * checking XML elements and testing enum flag bits, plus an abstract change-notification base
 * class. The tree helpers compare exact runtime types, and the parent search falls back to
 * reflection when the logical tree gives nothing. BaseNotifier captures the dispatcher of the
 * thread that builds it, raises PropertyChanged on that thread, and records every subscriber so
 * all of them can be detached in one call.
 */
using System;
using System.Windows;
using System.Linq;
using System.Xml;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Threading;
using System.Xml.Linq;

using Components.UI;
using Framework;

namespace System
{
    public static class Extensions
    {
        [Browsable(false)]
        public static IEnumerable<T> GetVisualTree<T>(this UIElement sender, DependencyObject obj) where T : UIElement
        {
            // Depth-first: a matching child is collected and its own subtree is not searched,
            // while a non-matching child is searched recursively. For a Grid holding a Border that
            // holds a Button, asking for Button yields just that Button. sender is only passed
            // down the recursion.
            var list = new List<T>();
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    list.Add(child as T);
                else
                    list.AddRange(GetVisualTree<T>(sender, child));

            }
            return list;
        }

        public static T GetVisualParent<T>(this UIElement sender, DependencyObject obj) where T : UIElement
        {
            T parent = default(T);
            if (sender != null)
            {
                // The test is on the exact runtime type, so subclasses of T don't count as a
                // match. When obj already is a T, the result is sender rather than obj.
                if (obj.GetType() != typeof(T))
                {
                    Type type = typeof(T);
                    BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance;
                    DependencyObject visualParent = LogicalTreeHelper.GetParent(obj);
                    //quick lookup
                    if (visualParent != null)
                    {
                        // Climbs logical parents until one's exact type is T; if none matches,
                        // visualParent ends as null and the method returns null.
                        while (visualParent != null && visualParent.GetType() != type)
                        {
                            visualParent = LogicalTreeHelper.GetParent(visualParent);
                        }
                    }
                    //slow lookup
                    else
                    {
                        // Used only when obj has no logical parent: the VisualParent property is
                        // read by name through reflection, including non-public members, starting
                        // from sender.
                        PropertyInfo property = sender.GetType().GetProperty("VisualParent", flags);
                        if (property != null)
                        {
                            visualParent = (DependencyObject)property.GetValue(sender, null);
                            if (visualParent != null)
                            {
                                DependencyObject lastnonnull = null;
                                while (visualParent.GetType() != type)
                                {
                                    property = visualParent.GetType().GetProperty("VisualParent", flags);
                                    if (property == null)
                                        break;
                                    visualParent = (DependencyObject)property.GetValue(visualParent, null);
                                    if (visualParent == null)
                                        break;
                                    // After each visual step, the walk jumps to that element's
                                    // logical parent when there is one, so it can cross from
                                    // template parts back into the logical tree.
                                    lastnonnull = LogicalTreeHelper.GetParent(visualParent);
                                    if (lastnonnull != null)
                                        visualParent = lastnonnull;
                                }
                            }
                        }
                    }
                    parent = visualParent as T;
                }
                else
                    parent = sender as T;
            }
            return parent;
        }

        [Browsable(false)]
        public static Boolean IsInDesignMode(this DependencyObject sender)
        {
            return DesignerProperties.GetIsInDesignMode(sender);
        }

        [Browsable(false)]
        public static void ForEach<T>(this ReadOnlyCollection<T> collection, Action<T> action)
        {
            // A null collection is treated as empty and the action is never called.
            if (collection == null) return;
            foreach (T element in collection)
            {
                action(element);
            }
        }

        [Browsable(false)]
        public static void ForEach<T>(this ObservableCollection<T> collection, Action<T> action)
        {
            foreach (T element in collection)
            {
                action(element);
            }
        }

        [Browsable(false)]
        public static T LastOrDefault<T>(this ObservableCollection<T> collection)
        {
            // Null or empty gives default(T), e.g. null for reference types or 0 for int.
            if (collection is null || collection.Count < 1) return default;
            return collection[collection.Count - 1];
        }

        [Browsable(false)]
        public static void ForEach<T>(this T[] collection, Action<T> action)
        {
            foreach (T element in collection)
            {
                action(element);
            }
        }

        [Browsable(false)]
        public static void Clear(this StringBuilder builder)
        {
            // Removing the whole length leaves the builder empty while keeping the same instance.
            builder.Remove(0, builder.Length);
        }

        [Browsable(false)]
        public static void WriteRaw(this XmlWriter xWriter, StringBuilder sBuilder)
        {
            // The text is written unescaped, so it must already be well-formed XML for the
            // writer's position.
            xWriter.WriteRaw(sBuilder.ToString());
        }

		[Browsable(false)]
		public static bool HasAttribute(this XElement element, string attributeName)
		{
			return element.Attribute(attributeName) != null;
		}

		[Browsable(false)]
		[DebuggerStepThrough]
		public static bool HasElement(this XElement element, string elementName)
		{
			return element.Element(elementName) != null;
		}

		[Browsable(false)]
        [DebuggerStepThrough]
        public static void AddRange<T>(this IList<T> collection, IEnumerable<T> items)
        {
            if (collection != null && items != null)
            {
                foreach (var item in items)
                {
                    collection.Add(item);
                }
            }
        }

		[Browsable(false)]
		[DebuggerStepThrough]
		public static IEnumerable<T> Add<T>(this IEnumerable<T> e, T value)
		{
			// Lazy: nothing runs until enumeration, and the source sequence is left unchanged; the
			// result is the source items followed by value.
			foreach (var x in e)
				yield return x;

			yield return value;
		}

		[Browsable(false)]
        [DebuggerStepThrough]
        public static void AddRangeAtIndex<T>(this IList<T> collection, IEnumerable<T> items, int startIndex)
        {
            // Copying first means items is enumerated only once, and it also lets items be the
            // same list that receives the inserts.
            List<T> tempcollection = new List<T>(items);

            if (collection != null && items != null)
            {
                if (startIndex < 0 || startIndex > collection.Count)
                    startIndex = collection.Count;
                // Inserting in reverse order at the same index keeps the items in their original
                // order. With collection [a,b], items [x,y] and startIndex 1: y gives [a,y,b],
                // then x gives [a,x,y,b].
                for (int i = tempcollection.Count - 1; i >= 0; i--)
                {
                    var obj = tempcollection[i];

                    // An index outside 0..Count was moved to Count above, so the items are appended
                    // in order.
                    if (startIndex >= 0 && startIndex <= collection.Count)
                        collection.Insert(startIndex, obj);
                    else
                        collection.Add(obj);
                }
            }
        }


        //this will add extension method to Enum class for HasFlag
        public static bool HasFlag(this Enum variable, Enum value)
        {
            // Get uint64 value of each, so while difference of enum types will be accepted this will work as C++
            ulong curValue = Convert.ToUInt64(variable);
            ulong checkedValue = Convert.ToUInt64(value);
    
            // True only when every bit of value is also set in variable. For variable 0b101, value
            // 0b100 gives true, while 0b110 gives 0b100 and so false. A zero value is always true.
            return (curValue & checkedValue) == checkedValue;
        }        

    }
}

namespace Components.UI.Macros
{
    /// <summary>
    /// Subclasses call NotifyPropertyChanged from their property setters. The class can be built on
    /// any thread, but events are raised on that thread's dispatcher.
    /// </summary>
    public abstract class BaseNotifier : INotifyPropertyChanged
    {
        protected object SyncObject;
        protected Dispatcher _Dispatcher;

        public bool IgnoreRemoveHandlers { get; set; }
        public bool ForceNotification { get; set; }

        /// <summary>
        /// The backing event is private, so subscribers can reach it only through the interface
        /// accessors below, and those accessors record each subscription.
        /// </summary>
        private event PropertyChangedEventHandler PropertyChanged;
        private List<PropertyChangedEventHandler> Handlers;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add {
                PropertyChanged += value;
                // Each add is recorded, including duplicates, and remove takes out a single
                // matching entry, so Handlers mirrors the event's invocation list.
                Handlers.Add(value);
            }
            remove {
                PropertyChanged -= value;
                Handlers.Remove(value);
            }
        }

        protected BaseNotifier()
        {
            SyncObject = new object();
            ForceNotification = false;
            // Dispatcher.CurrentDispatcher returns the dispatcher of the constructing thread and
            // creates one if that thread has none yet.
            _Dispatcher = Dispatcher.CurrentDispatcher;
            Handlers = new List<PropertyChangedEventHandler>();
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name. A null or empty name raises
        /// nothing.
        /// </summary>
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged == null)
                return;

            if (!string.IsNullOrEmpty(propertyName) && _Dispatcher != null && PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);

                // marshall to the UI thread
                if (_Dispatcher.CheckAccess())
                    PropertyChanged(this, e);
                else
                    _Dispatcher.BeginInvoke(PropertyChanged, this, e);
            }
        }

        public void RemoveNotificationHandler()
        {
            // When IgnoreRemoveHandlers is set, subscribers stay attached.
            if (IgnoreRemoveHandlers) return;
            foreach (var h in Handlers)
            {
                // Only the event is changed here, not Handlers, so the loop doesn't alter the list
                // it walks. Once done, the event has no subscribers and NotifyPropertyChanged
                // returns early.
                PropertyChanged -= h;
            } 
        }
    }
}
