// Replacement for Components.UI.Controls' text, XML, enum, position and async helpers (ControlsHelper) that the switcher uses, written from its callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Components.UI.Controls
{
    public static partial class ControlsHelper
    {
        /// <summary>Turns on the consistency checks of outgoing messages (off unless a host sets it).</summary>
        public static bool CheckForAnyErrors { get; set; }

        /// <summary>When each switcher button (by column id) was last pressed, to tell double presses.</summary>
        public static ConcurrentDictionary<string, Stopwatch> SwitcherButtonTime { get; } = new ConcurrentDictionary<string, Stopwatch>();

        /// <summary>The enum's values in declaration order.</summary>
        public static List<T> EnumToList<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        public static bool IsKeyValuePairDefault<TKey, TValue>(this KeyValuePair<TKey, TValue> pair)
        {
            return EqualityComparer<TKey>.Default.Equals(pair.Key, default(TKey)) && EqualityComparer<TValue>.Default.Equals(pair.Value, default(TValue));
        }

        public static bool IsKeyValuePairNotDefault<TKey, TValue>(KeyValuePair<TKey, TValue> pair) => !pair.IsKeyValuePairDefault();

        public static bool NotNullEmptyWhiteSpace(string value) => !string.IsNullOrWhiteSpace(value);

        public static bool EqualsIgnoreCase(this string source, string other) => string.Equals(source, other, StringComparison.OrdinalIgnoreCase);

        /// <summary>The text with its first character in upper case ("previz" gives "Previz").</summary>
        public static string UppercaseFirstChar(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return char.ToUpperInvariant(value[0]) + value.Substring(1);
        }

        /// <summary>The text cut to at most the given length.</summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
                return value;
            return value.Substring(0, maxLength);
        }

        /// <summary>Compares two file paths as the file system does on Windows (full paths, case ignored); 0 when they name the same file.</summary>
        public static int ComparePaths(this string path, string other)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(other))
                return string.Compare(path, other, StringComparison.OrdinalIgnoreCase);
            string Normalize(string p)
            {
                try { return Path.GetFullPath(p).TrimEnd('\\', '/'); }
                catch (Exception) { return p.TrimEnd('\\', '/'); }
            }
            return string.Compare(Normalize(path), Normalize(other), StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsXAttributeExistAndNotNull(this XElement element, string name)
        {
            return element?.Attribute(name) != null && !string.IsNullOrEmpty(element.Attribute(name).Value);
        }

        /// <summary>The attribute's value as T, or the default when the attribute is missing or does not convert.</summary>
        public static T GetXAttrValueOrDefault<T>(this XAttribute attribute, T defaultValue)
        {
            if (attribute == null)
                return defaultValue;
            try
            {
                return (T)Convert.ChangeType(attribute.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>Writes the value of the named attribute (the name may start with "@") into the builder; false when there is none.</summary>
        public static bool TryGetValueFromAttribute(XElement element, string attributeName, StringBuilder value)
        {
            value.Clear();
            XAttribute attribute = element?.Attribute(attributeName.TrimStart('@'));
            if (attribute == null)
                return false;
            value.Append(attribute.Value);
            return true;
        }

        public static bool IsXElementDeepEqual(this XElement element, XElement other) => XNode.DeepEquals(element, other);

        /// <summary>Compares two elements after validating both against the schemas (which fills in default values).</summary>
        public static bool IsXElementsNormalizedEqual(XElement first, XElement second, XmlSchemaSet schemas)
        {
            if (first == null || second == null)
                return first == second;
            var a = new XDocument(new XElement(first));
            var b = new XDocument(new XElement(second));
            if (schemas != null && schemas.Count > 0)
            {
                a.Validate(schemas, null, true);
                b.Validate(schemas, null, true);
            }
            return XNode.DeepEquals(a.Root, b.Root);
        }

        /// <summary>The nearest visual ancestor of type T, or null.</summary>
        public static T FindSpecificVisualParent<T>(DependencyObject element) where T : class
        {
            while (element != null && !(element is T))
                element = VisualTreeHelper.GetParent(element);
            return element as T;
        }

        /// <summary>Where the element's top-left corner lies in the given container.</summary>
        public static Point GetPosition(Visual container, Visual element)
        {
            return element.TransformToAncestor(container).Transform(new Point(0, 0));
        }

        /// <summary>Whether the mouse is over the control.</summary>
        public static bool IsCurrentMouseCoordinateWithinControlRelative2Window(FrameworkElement control)
        {
            Point position = Mouse.GetPosition(control);
            return position.X >= 0 && position.Y >= 0 && position.X < control.ActualWidth && position.Y < control.ActualHeight;
        }

        /// <summary>Runs the work for every item, at most the given number at a time.</summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> source, int degreeOfParallelism, Func<T, Task> work, CancellationToken cancellationToken = default)
        {
            using (var gate = new SemaphoreSlim(Math.Max(1, degreeOfParallelism)))
            {
                var tasks = source.Select(async item =>
                {
                    await gate.WaitAsync(cancellationToken).ConfigureAwait(false);
                    try { await work(item).ConfigureAwait(false); }
                    finally { gate.Release(); }
                }).ToList();
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }

        /// <summary>Runs the work for every item at once and waits for all.</summary>
        public static Task ForEachAsyncConcurrent<T>(this IEnumerable<T> source, Func<T, Task> work)
        {
            return Task.WhenAll(source.Select(work).ToList());
        }

        /// <summary>
        /// As ForEachAsyncConcurrent, at most maxDegreeOfParallelism items at a time (null: all at
        /// once); a cancelled token stops starting further items and cancels the returned task.
        /// </summary>
        public static async Task ForEachAsyncConcurrent<T>(this IEnumerable<T> source, Func<T, Task> work, CancellationTokenSource cts, int? maxDegreeOfParallelism = null)
        {
            CancellationToken token = cts?.Token ?? CancellationToken.None;
            using (var gate = new SemaphoreSlim(Math.Max(1, maxDegreeOfParallelism ?? int.MaxValue)))
            {
                var tasks = new List<Task>();
                foreach (T item in source)
                {
                    await gate.WaitAsync(token).ConfigureAwait(false);
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            await work(item).ConfigureAwait(false);
                        }
                        finally
                        {
                            gate.Release();
                        }
                    }, token));
                }
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
        }
    }
}
