using FrameWork.Data.WebServer;
using FrameWork.Communication4.CLR;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace Framework.UI.Video.WebServer
{
	/// <summary>
	/// Schedules updates for <see cref="PageDictionary"/> which are
	/// flushed onto the dispatcher thread periodically via the tally timer
	/// for a particular URL.
	/// </summary>
	internal sealed class PageUpdater
	{
		/// <summary>
		/// Parent pointer to
		/// <see cref="PageDictionary"/>.
		/// </summary>
		private readonly PageDictionary m_parent;

		/// <summary>
		/// Single page builder, shared among
		/// all updates for this URL.
		/// </summary>
		private readonly dictionary.Types.entry.Builder m_pageBuilder;

		/// <summary>
		/// URL for this PageUpdater.
		/// </summary>
		public readonly string Url;

		/// <summary>
		/// Queued updates for this URL.
		/// </summary>
		public readonly ToiletQueue<Action> QueuedUpdates =
			new ToiletQueue<Action>();

		/// <summary>
		/// Initializes a new instance of the <see cref="PageUpdater"/> object.
		/// </summary>
		/// <param name="url">URL for this page updater.</param>
		/// <param name="parent">Parent of this page updater.</param>
		public PageUpdater(string url, PageDictionary parent)
		{
			// populate entries
			Url = url;
			m_parent = parent;
			m_pageBuilder = dictionary.Types.entry.CreateBuilder();
			m_pageBuilder.Url = Url;
		}

		/// <summary>
		/// Schedules an update on the dispatcher thread for this page.
		/// </summary>
		/// <param name="content">Content to put into the page.</param>
		public void ScheduleUpdate(string content)
		{
			// enqueue action
			Action act = new Action(() =>
			{
				// update properties with timestamp, content
				m_pageBuilder.Timestamp = Environment.TickCount;
				// A null content is stored as an empty string.
				m_pageBuilder.Content = string.IsNullOrEmpty(content)
					? string.Empty : content;

				// check if entry exists
				var builder = m_parent.GetData();
				// SingleOrDefault throws if two pages share this URL, so the list must hold at
				// most one entry per URL.
				var entry = builder.PagesList.SingleOrDefault(x => x.Url == Url);
				if (entry == null)
				{
					// The shared page builder is added, or replaces the existing entry at its
					// index.
					builder.AddPages(m_pageBuilder);
					return;
				}

				// get index of entry
				var index = builder.PagesList.IndexOf(entry);

				// update if found
				builder.SetPages(index, m_pageBuilder);
			});

			// enqueue for dispatcher
			QueuedUpdates.Enqueue(act);
		}
	}

	/// <summary>
	/// Keeps a dictionary of pages currently loaded
	/// on the web server. Uses state data non-blocking
	/// to improve speed when adding large numbers
	/// of pages quickly.
	/// </summary>
	public sealed class PageDictionary : StateDataNonblocking<dictionary.Builder>
	{
		/// <summary>
		/// Name of this state data.
		/// </summary>
		public const string TALLY = "tally";

		/// <summary>
		/// Maximum number of updates to state data per second.
		/// </summary>
		private const double INTERVAL_TALLY_MS = 55.5;

		/// <summary>
		/// The system timer which triggers updates, every 55.5ms by default.
		/// </summary>
		private static readonly Timer _timer;

		/// <summary>
		/// Tally instances.
		/// </summary>
		private static readonly ConcurrentDictionary<WeakReference<PageDictionary>,
			WeakReference<PageDictionary>> _instances;

		/// <summary>
		/// Sets up the system timer.
		/// </summary>
		static PageDictionary()
		{
			// build timer
			_timer = new Timer(INTERVAL_TALLY_MS);
			// A weak reference is both key and value, so instances can be collected without
			// unregistering; dead references stay in the set.
			_instances = new ConcurrentDictionary<WeakReference<PageDictionary>,
				WeakReference<PageDictionary>>();

			// setup callback
			_timer.Elapsed += Timer_Elapsed;
			_timer.Start();
		}

		/// <summary>
		/// Lock for updates to current entry and the queue.
		/// </summary>
		private readonly object m_lock = new object();

		/// <summary>
		/// Cache of updaters keyed by URL.
		/// </summary>
		private readonly ConcurrentDictionary<string, PageUpdater> m_updaters =
			new ConcurrentDictionary<string, PageUpdater>();

		/// <summary>
		/// Creates an instance of <see cref="PageDictionary"/>.
		/// </summary>
		public PageDictionary() : base("WebServer.page_dictionary",
			dictionary.CreateBuilder())
		{
			// add a weak reference to the set of running tallies
			var er = new WeakReference<PageDictionary>(this);
			// Registration happens on construction, so the shared timer processes every live
			// dictionary.
			_instances.TryAdd(er, er);
		}

		/// <summary>
		/// Handles timer tick and evaluation 
		/// of all pages dictionaries running.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Unused parameter.</param>
		private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// check each weak reference
			foreach (var kv in _instances)
			{
				PageDictionary dict;
				if (kv.Value.TryGetTarget(out dict))
				{
					dict.Process();
				}
			}
		}

		/// <summary>
		/// Schedules an update for a page on the web server
		/// based on a URL.
		/// </summary>
		/// <param name="url">URL of page ot update.</param>
		/// <param name="content">Content to update to.</param>
		public void UpdatePage(string url, string content)
		{
			// delegate to updater
			var updater = m_updaters?.GetOrAdd(url, new PageUpdater(url, this));
			// The updater passed to GetOrAdd is constructed even when one already exists for the
			// URL; only the stored one is used.
			updater.ScheduleUpdate(content);
		}

		/// <summary>
		/// Processes changes to the dictionary on a periodic tally timer.
		/// </summary>
		/// <remarks>
		/// This is the main logic for performing updates to
		/// the state data in PageDictionary.
		/// </remarks>
		private void Process()
		{
			// attempt to enter the lock
			if (System.Threading.Monitor.TryEnter(m_lock))
			{
				try
				{
					// 1. get the most recent update of the queue of updates
					// 2. dispatch it within the dispatcher thread to ensure
					//    thread safety and sync to state subscribers
					// 3. it needs to block before exiting so we don't overloop the queues
					// 4. exit the lock

					// get dispatcher object
					var dispatcher = Application.Current?.Dispatcher;
					// With no WPF application, queued updates are left in place until a dispatcher
					// exists.
					if (dispatcher == null) { return; }

					// get last action of each queue
					var updates = m_updaters.Select(x => x.Value.QueuedUpdates.Flush().LastOrDefault()).Where(x => x != null).ToList();

					if (!updates.Any()) { return; }

					dispatcher.Invoke(() =>
					{
						foreach (var up in updates)
						{
							do
							{
								up();
							} while (!ChangedAndSync());
						}
					}, DispatcherPriority.Background);
				}
				catch (TaskCanceledException)
				{
					// Dispatcher cancellation, such as at application shutdown, stops the shared
					// timer for every instance.
					_timer.Dispose();
				}
				finally
				{
					System.Threading.Monitor.Exit(m_lock);
				}
			}
		}
	}
}
