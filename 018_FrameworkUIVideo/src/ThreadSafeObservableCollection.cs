#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Data;

namespace Framework.UI.Video
{
	/// <summary>
	/// A thread-safe observable collection implementation that provides change notification and data binding support.
	/// </summary>
	/// <typeparam name="T">The type of elements in the collection.</typeparam>
	/// <remarks>
	/// This class stores its items in an <see cref="System.Collections.Immutable.ImmutableList{T}"/> guarded by a
	/// <see cref="ReaderWriterLockSlim"/>, and raises change notifications so that it
	/// also supports data binding.
	/// </remarks>
	[Serializable()]
	public class ThreadSafeObservableCollection<T> : INotifyPropertyChanged, INotifyCollectionChanged, IList<T>, IList, IReadOnlyList<T>, ISerializable, IDisposable
	{
		/// <summary>
		/// Gets the no. of items in the collection.
		/// </summary>
		public int Count => _internalCollection.Count;

		int ICollection<T>.Count => _internalCollection.Count;

		/// <summary>
		/// Gets the internal immutable collection for direct thread-safe access.
		/// </summary>
		public ImmutableList<T> ImmutableList => _internalCollection;

		/// <summary>
		/// Gets a value indicating whether this collection has been disposed.
		/// </summary>
		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the collection has a fixed size.
		/// </summary>
		public bool IsFixedSize => false;

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly => false;

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized.
		/// </summary>
		public bool IsSynchronized => true;

		/// <inheritdoc />
		bool IList.IsReadOnly => false;

		/// <inheritdoc />
		bool IList.IsFixedSize => false;

		/// <inheritdoc />
		bool ICollection.IsSynchronized => ((ICollection)_internalCollection).IsSynchronized;

		/// <inheritdoc />
		object ICollection.SyncRoot => SyncRoot;

		/// <summary>
		/// Gets an object that can be used to synchronize access to the internal collection.
		/// </summary>
		/// <remarks>
		/// This property is provided for scenarios requiring explicit synchronization, though
		/// the class handles thread safety internally. In most cases, using the class's methods
		/// directly is preferred over manual synchronization.
		/// </remarks>
		public object SyncRoot {
			// The syncRoot is initialized here instead of in the constructor
			// to minimize allocations when it's not needed.
			get {
				// CompareExchange lets only the first object win a race, so every caller gets the
				// same instance.
				if (_syncRoot == null)
					Interlocked.CompareExchange(ref _syncRoot, new object(), null);
				return _syncRoot;
			}
		}

		/// <summary>
		/// The thread-safe lock object used for synchronizing access to the collection.
		/// </summary>
		[NonSerialized]
		protected ReaderWriterLockSlim _lock;

		[NonSerialized] private object _syncRoot;

		/// <summary>
		/// Occurs when changes are made to the collection.
		/// </summary>
		public event NotifyCollectionChangedEventHandler? CollectionChanged;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// The immutable list that stores the collection items.
		/// </summary>
		private volatile ImmutableList<T> _internalCollection = System.Collections.Immutable.ImmutableList.Create<T>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreadSafeObservableCollection{T}"/> class.
		/// </summary>
		public ThreadSafeObservableCollection()
		{
			InitializeLock();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreadSafeObservableCollection{T}"/> class
		/// that contains elements copied from the specified collection.
		/// </summary>
		/// <param name="source">The collection whose elements are copied to the new collection.</param>
		public ThreadSafeObservableCollection(IEnumerable<T> source) : this()
		{
			// The source is enumerated exactly once. The lock already exists because the chained
			// constructor ran first.
			_internalCollection = System.Collections.Immutable.ImmutableList.Create(source.ToArray());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreadSafeObservableCollection{T}"/> class
		/// from serialized data.
		/// </summary>
		/// <param name="information">The <see cref="SerializationInfo"/> with information about the collection.</param>
		/// <param name="context">The <see cref="StreamingContext"/> containing context information.</param>
		protected ThreadSafeObservableCollection(SerializationInfo information, StreamingContext context) : this()
		{
			try {
				// The key must match the one written in GetObjectData.
				T[]? items = (T[])information.GetValue("children", typeof(T[]))!;
				_internalCollection = items == null ? System.Collections.Immutable.ImmutableList.Create<T>() : System.Collections.Immutable.ImmutableList.Create<T>(items);
			} catch {
				// A missing key or wrong element type leaves the collection empty instead of
				// failing deserialization.
				_internalCollection = System.Collections.Immutable.ImmutableList.Create<T>();
			}
		}

		private void RaiseNotifyCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			// After disposal no property or collection events are raised.
			if (IsDisposed)
				return;
			try {
				// Replace and Move keep Count unchanged, so only the indexer notification is
				// raised for them.
				if (args.Action is not (NotifyCollectionChangedAction.Replace or NotifyCollectionChangedAction.Move))
					RaisePropertyChanged(nameof(Count));

				// "Item[]" is the property name binding uses for indexer changes.
				RaisePropertyChanged("Item[]");
				// Handler exceptions never reach the writing thread. A throwing handler also stops
				// the handlers after it in the invocation list.
				CollectionChanged?.Invoke(this, args);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event with the specified property name.
		/// </summary>
		/// <param name="propertyName">The name of the property that has changed.</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the <see cref="CollectionChanged"/> event with the specified arguments.
		/// </summary>
		/// <param name="changes">The event arguments describing what changed in the collection.</param>
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs changes)
		{
			CollectionChanged?.Invoke(this, changes);
		}

		/// <summary>
		/// Creates a snapshot array of the current items.
		/// </summary>
		/// <returns>An array containing a snapshot of the current items in the collection.</returns>
		/// <remarks>
		/// This method provides a thread-safe snapshot of the collection at the time
		/// of the call. The returned array is a copy and won't be affected by subsequent
		/// changes to the collection.
		/// </remarks>
		public T[] ToArray()
		{
			return ImmutableList.ToArray();
		}

		public List<T> ToList()
		{
			return ImmutableList.ToList();
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <returns>The element at the specified index if successful; otherwise, default.</returns>
		public T this[int index] {
			get {
				if (IsDisposed)
					return default;

				_lock.EnterReadLock();
				// An out-of-range index yields default instead of an exception.
				try { return _internalCollection[index]; } catch (Exception) { return default; } finally { _lock.ExitReadLock(); }
			}
			// The old item is read first so the Replace event carries both old and new values.
			set => DoReadWriteNotify(() => _internalCollection[index], _ => _internalCollection.SetItem(index, value), oldItem => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
		}

		/// <inheritdoc />
		object IList.this[int index] {
			get => this[index];
			set => this[index] = (T)value;
		}

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public void Add(T item)
		{
			// The Count read before adding is the new item's index. Example: with 4 items the
			// added item sits at index 4.
			DoReadWriteNotify(() => _internalCollection.Count, index => _internalCollection.Add(item), index => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		/// <summary>
		/// Adds an object to the collection.
		/// </summary>
		/// <param name="value">The object to add.</param>
		/// <returns>The position where the object was inserted.</returns>
		int IList.Add(object value)
		{
			if (value is T t) {
				Add(t);
				// Count is read again after the add, outside the lock.
				return Count - 1;
			}
			// -1 tells IList callers that the value was not a T and nothing was added.
			return -1;
		}

		/// <summary>
		/// Adds multiple items to the collection in a single operation.
		/// </summary>
		/// <param name="items">The collection of items to add.</param>
		public void AddRange(IEnumerable<T> items)
		{
			var snapshot = items?.ToImmutableList();
			if (snapshot == null || snapshot.Count == 0) {
				return;
			}
			// A single Reset is raised instead of one Add per item, so bound views rebuild once.
			// The source is enumerated once, outside the lock. A null or empty source returns
			// without locking.
			DoReadWriteNotify(() => 0, _ => _internalCollection.AddRange(snapshot), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public void Clear()
		{
			// ImmutableList.Create<T>() returns the shared empty instance. Clearing an already
			// cleared list therefore hits the same-reference check and raises no Reset.
			DoReadWriteNotify(() => 0, _ => System.Collections.Immutable.ImmutableList.Create<T>(), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="item">The value to search for.</param>
		public bool Contains(T item)
		{
			// Reads without the lock still see one complete state, because the volatile field is
			// only ever replaced, never mutated.
			return _internalCollection.Contains(item);
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="value">The value to search for.</param>
		/// <returns>true if the value is found in the collection; otherwise, false.</returns>
		bool IList.Contains(object value)
		{
			return ((IList)_internalCollection).Contains(value);
		}

		/// <summary>
		/// Copies the collection's items to an array, starting at a particular index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements.</param>
		/// <param name="arrayIndex">The zero-based index in the array at which copying should begin.</param>
		public void CopyTo(T[] array, int arrayIndex)
		{
			_internalCollection.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Copies the collection's items to a Array, starting at a particular Array index.
		/// </summary>
		/// <param name="array">The one-dimensional System.Array that is the destination of the elements.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_internalCollection).CopyTo(array, index);
		}

		/// <summary>
		/// Performs a write operation on the collection with change notification.
		/// </summary>
		/// <param name="write">Function that returns the new collection state</param>
		/// <param name="change">Function that returns the notification arguments</param>
		protected void DoWriteNotify(Func<ImmutableList<T>> write, Func<NotifyCollectionChangedEventArgs?> change)
		{
			DoReadWriteNotify(() => 0, _ => write(), _ => change());
		}

		/// <summary>
		/// Performs a read-write operation on the collection with change notification.
		/// </summary>
		/// <typeparam name="TRead">The type of data being read from the collection</typeparam>
		/// <param name="readValueProvider">Function that reads data from the collection</param>
		/// <param name="writeProvider">Function that produces the new collection state</param>
		/// <param name="eventArgsProvider">Function that produces the change notification</param>
		protected TRead? DoReadWriteNotify<TRead>(Func<TRead?> readValueProvider, Func<TRead?, ImmutableList<T>> writeProvider, Func<TRead?, NotifyCollectionChangedEventArgs?> eventArgsProvider)
		{
			// The check must come before the lock is used, because Dispose sets _lock to null.
			if (IsDisposed)
				return default;

			// The upgradeable read lock admits only one writer at a time while plain readers keep
			// running. The value read and the new list built from it therefore cannot be
			// invalidated by another writer before the swap.
			_lock.EnterUpgradeableReadLock();
			try {
				var readValue = readValueProvider();
				var newInternalList = writeProvider(readValue);

				// A writer that returns the current instance means "no change": nothing is swapped
				// and no event is raised. Remove and RemoveLast rely on this when there is nothing
				// to remove.
				if (ReferenceEquals(_internalCollection, newInternalList))
					return readValue;

				NotifyCollectionChangedEventArgs? args;
				// The write lock is held only for the reference swap and for building the event
				// args. Readers are blocked just for that moment.
				_lock.EnterWriteLock();
				try {
					// Disposal is checked again under the write lock, so a disposed collection
					// never gets a new list or raises an event.
					if (IsDisposed)
						return default;
					_internalCollection = newInternalList;
					args = eventArgsProvider(readValue);
				} finally {
					_lock.ExitWriteLock();
				}
				if (args != null) {
					// The event is raised after the write lock is released but while the
					// upgradeable lock is still held. The next writer waits until every handler
					// returns, so notifications arrive in write order.
					RaiseNotifyCollectionChanged(args);
				}

				return readValue;
			} catch (Exception) {
				// An out-of-range index or a failing source reaches the caller.
				throw;
			} finally {
				_lock.ExitUpgradeableReadLock();
			}
		}

		/// <summary>
		/// Releases all resources used by the collection.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the collection and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (IsDisposed)
				return;
			if (disposing) {
				// Synchronization is disabled before the lock is disposed, so WPF stops calling
				// the callback with it.
				BindingOperations.DisableCollectionSynchronization(this);
				if (_lock != null) {
					try {
						_lock.EnterWriteLock();
						_internalCollection = System.Collections.Immutable.ImmutableList.Create<T>();
					} catch (Exception) {
						// ignored
					} finally {
						// EnterWriteLock can throw, for example when this thread holds only a read
						// lock. The lock is exited only if it was actually entered.
						if (_lock.IsWriteLockHeld)
							_lock.ExitWriteLock();
						_lock.Dispose();
						// Set to null to ensure any attempts to use the disposed lock will throw a NullReferenceException
						// rather than a potentially confusing ObjectDisposedException
					}
				}
				_lock = null;
			}

			// Mark as disposed
			IsDisposed = true;
		}

		/// <summary>
		/// Gets the first element in the collection.
		/// </summary>
		public T First()
		{
			// The null-conditional calls keep this usable after Dispose nulls the lock. An empty
			// list makes First throw, which yields default.
			_lock?.EnterReadLock();
			try { return _internalCollection.First(); } catch (Exception) { return default; } finally { _lock?.ExitReadLock(); }
		}

		/// <inheritdoc />
		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			// Enumeration walks the snapshot taken at this call. Later writes swap in a new list
			// and do not affect it.
			return _internalCollection.GetEnumerator();
		}

		/// <inheritdoc />
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _internalCollection.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator for the collection.</returns>
		/// <remarks>
		/// The enumerator provides a snapshot of the collection at the time GetEnumerator is called.
		/// The enumerator is thread-safe (i.e. letting a current enumerator finish while other threads add/remove items is safe).
		/// </remarks>
		public ImmutableList<T>.Enumerator GetEnumerator()
		{
			return _internalCollection.GetEnumerator();
		}

		/// <summary>
		/// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination context for this serialization.</param>
		/// <remarks>
		/// The items are stored as a snapshot array of the current collection.
		/// </remarks>
		protected void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The array is written under the "children" key that the serialization constructor
			// reads.
			info.AddValue("children", _internalCollection.ToArray());
		}

		/// <summary>
		/// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			GetObjectData(info, context);
		}

		/// <summary>
		/// Determines the index of a specific item in the collection.
		/// </summary>
		/// <param name="item">The object to locate.</param>
		public int IndexOf(T item)
		{
			return _internalCollection.IndexOf(item);
		}

		/// <summary>
		/// Determines the index of a specific value in the collection.
		/// </summary>
		/// <param name="value">The object to locate.</param>
		int IList.IndexOf(object value)
		{
			return ((IList)_internalCollection).IndexOf(value);
		}

		/// <summary>
		/// Inserts an item to the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		public void Insert(int index, T item)
		{
			DoReadWriteNotify(() => 0, _ => _internalCollection.Insert(index, item), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		/// <summary>
		/// Inserts an item to the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the item should be inserted.</param>
		/// <param name="value">The object to insert.</param>
		void IList.Insert(int index, object value)
		{
			// A value that is not a T fails the cast here, before any lock is taken.
			Insert(index, (T)value);
		}

		/// <summary>
		/// Moves the item at oldIndex to newIndex (as ObservableCollection.Move): one Move
		/// notification. Indexes outside the list change nothing.
		/// </summary>
		public void Move(int oldIndex, int newIndex)
		{
			DoReadWriteNotify(
				() => oldIndex >= 0 && oldIndex < _internalCollection.Count ? _internalCollection[oldIndex] : default,
				item => oldIndex < 0 || oldIndex >= _internalCollection.Count || newIndex < 0 || newIndex >= _internalCollection.Count || oldIndex == newIndex
					? _internalCollection
					: _internalCollection.RemoveAt(oldIndex).Insert(newIndex, item!),
				item => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
		}

		/// <summary>
		/// Inserts multiple items into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the new elements should be inserted.</param>
		/// <param name="items">The collection of items to insert.</param>
		public void InsertRange(int index, IEnumerable<T> items)
		{
			var snapshot = System.Collections.Immutable.ImmutableList.Create(items.ToArray());
			if (snapshot.IsEmpty) {
				return;
			}
			// The event carries all inserted items as one list starting at index.
			DoReadWriteNotify(() => 0, _ => _internalCollection.InsertRange(index, snapshot), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, snapshot, index));
		}

		/// <summary>
		/// Adds an item to the collection if the collection is a fixed or variable size list.
		/// </summary>
		/// <param name="item">The item to add.</param>
		protected int IListAdd(T item)
		{
			// Returns the Count before the add, which is the index the item received.
			return DoReadWriteNotify(() => _internalCollection.Count, index => _internalCollection.Add(item), index => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		/// <summary>
		/// Gets the last element in the collection.
		/// </summary>
		public T Last()
		{
			// As with First, an empty list or a disposed collection yields default.
			_lock?.EnterReadLock();
			try { return _internalCollection.Last(); } catch (Exception) { return default; } finally { _lock?.ExitReadLock(); }
		}

		/// <inheritdoc />
		public bool Remove(T item)
		{
			var wasRemoved = false;
			// The index is found under the same upgradeable lock as the removal, so no other
			// writer can shift it first. Only the first matching element is removed.
			DoReadWriteNotify(() => _internalCollection.IndexOf(item), index => {
				if (index < 0) {
					return _internalCollection;
				}
				wasRemoved = true;
				return _internalCollection.RemoveAt(index);
			}, (index) => index >= 0 ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index) : null);
			return wasRemoved;
		}

		/// <summary>
		/// Removes the first occurrence of the specified value from the collection.
		/// </summary>
		/// <param name="value">The object to remove.</param>
		void IList.Remove(object value)
		{
			// Values that are not a T are ignored silently.
			if (value is T t)
				Remove(t);
		}

		void IList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		/// <summary>
		/// Removes the item at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		public void RemoveAt(int index)
		{
			// The item is read before removal so the Remove event can carry it. An out-of-range
			// index throws in the reader, before anything is removed.
			DoReadWriteNotify(() => _internalCollection[index], _ => _internalCollection.RemoveAt(index), item => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		/// <summary>
		/// Removes and returns the last item in the collection.
		/// </summary>
		public T? RemoveLast()
		{
			// Example: with Count 3, index 2 is removed and its item returned. On an empty list
			// Index is -1, the list is returned unchanged and no event is raised.
			var removed = DoReadWriteNotify(() => new { Index = _internalCollection.Count - 1, Item = _internalCollection.LastOrDefault() }, indexAndItem => indexAndItem.Index >= 0 ? _internalCollection.RemoveAt(indexAndItem.Index) : _internalCollection, indexAndItem => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, indexAndItem.Item));
			return removed == null ? default : removed.Item;
		}

		/// <summary>
		/// Removes a range of items from the collection.
		/// </summary>
		/// <param name="index">The starting index of the range to remove.</param>
		/// <param name="count">The number of items to remove.</param>
		public void RemoveRange(int index, int count)
		{
			// Zero or negative counts return before taking any lock.
			if (count <= 0) {
				return;
			}
			DoReadWriteNotify(() => 0, _ => _internalCollection.RemoveRange(index, count), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Removes a range of items from the collection.
		/// </summary>
		/// <param name="items">Items to remove from the collection</param>
		public void RemoveRange(IEnumerable<T> items)
		{
			var snapshot = System.Collections.Immutable.ImmutableList.Create(items.ToArray());
			if (snapshot.IsEmpty) {
				return;
			}
			DoReadWriteNotify(() => 0, _ => _internalCollection.RemoveRange(snapshot), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Replaces the contents of the collection with new items in a single, optimized operation.
		/// </summary>
		/// <param name="items">The new collection of items to replace the current contents.</param>
		/// <remarks>
		/// This method discards the previous list and replaces it with a new one built from the provided items,
		/// which is much more efficient for large-scale changes than individual Add/Remove operations.
		/// </remarks>
		public void Reset(IEnumerable<T> items)
		{
			// The source is enumerated inside the upgradeable lock, so other writers wait while it
			// runs.
			DoReadWriteNotify(() => 0, _ => System.Collections.Immutable.ImmutableList.Create(items.ToArray()), _ => new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Initializes a new <see cref="ReaderWriterLockSlim"/> instance, itself used for synchronization of access to collection,
		/// and sets binding operations to make all accesses via the collection thread-safe
		/// </summary>
		private void InitializeLock()
		{
			// Recursion support is needed because handlers run on the writing thread while it
			// holds the upgradeable lock. A handler that reads or writes the collection re-enters
			// the lock on that same thread.
			_lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

			// Bind the lock to all accesses via the collection, so nothing can inadvertently access the collection without being properly synchronized
			BindingOperations.EnableCollectionSynchronization(this, _lock, (_, context, accessMethod, writeAccess) => {
				if (context is ReaderWriterLockSlim objectLock) {
					if (writeAccess) {
						objectLock.EnterWriteLock();
						// Exceptions thrown by the access WPF requested are swallowed here.
						try { accessMethod(); } catch { /* ignore */ } finally { objectLock.ExitWriteLock(); }
					} else {
						objectLock.EnterReadLock();
						try { accessMethod(); } catch { /* ignore */ } finally { objectLock.ExitReadLock(); }
					}
				}
			});
		}
	}
}
