using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Provides an OrderablePartitioner{T} over an enumerable data source.
/// </summary>
/// <typeparam name="T">Specifies the type of the data elements.</typeparam>
internal sealed class RangeChunkPartitioner<T> : OrderablePartitioner<T>
{
	#region Fields

	/// <summary>Stores the data source.</summary>
	private readonly IEnumerable<T> _source;
	/// <summary>Gets the number of items to retrieve each time a chunk of work is taken.</summary>
	private readonly Func<int, int> _partitionCountFunc;

	#endregion

	#region Constructors

	/// <summary>Initialize the partitioner.</summary>
	/// <param name="source">The underlying data source.</param>
	/// <param name="partitionCountFunc">The number of items to retrieve each time a chunk of work is taken.</param>
	public RangeChunkPartitioner(IEnumerable<T> source, Func<int, int> partitionCountFunc)
		: base(true, false, true)
	{
		if (source == null) throw new ArgumentNullException("source");
		if (partitionCountFunc == null) throw new ArgumentNullException("partitionCountFunc");

		// The base flags declare keys ordered within each partition and normalized, but not ordered
		// across partitions, since partitions take chunks in turn. That holds because every key comes
		// from one shared counter that is advanced under the source lock.
		_source = source;
		_partitionCountFunc = partitionCountFunc;
	}

	/// <summary>Initialize the partitioner with chunks of a fixed size.</summary>
	public RangeChunkPartitioner(IEnumerable<T> source, int chunkSize)
		: this(source, CreateGeometricIntegerDoublingFunc(chunkSize, chunkSize))
	{
		if (chunkSize <= 0) throw new ArgumentOutOfRangeException("chunkSize");
	}

	/// <summary>Initialize the partitioner with chunks growing from minChunkSize up to maxChunkSize.</summary>
	public RangeChunkPartitioner(IEnumerable<T> source, int minChunkSize, int maxChunkSize)
		: this(source, CreateGeometricIntegerDoublingFunc(minChunkSize, maxChunkSize))
	{
		if (minChunkSize <= 0) throw new ArgumentOutOfRangeException("minChunkSize");
		if (maxChunkSize < minChunkSize) throw new ArgumentOutOfRangeException("maxChunkSize");
	}

	/// <summary>Creates a function that returns geometrically increasing integer values, doubling until it reaches the specified max.</summary>
	/// <param name="initialValue">The initial value to return.</param>
	/// <param name="maxValue">The maximum value to return.</param>
	/// <returns>The generated function.</returns>
	private static Func<int, int> CreateGeometricIntegerDoublingFunc(int initialValue, int maxValue)
	{
		// Each call takes the previous chunk size and returns the next one. With initialValue 4
		// and maxValue 64 the sizes run 4, 8, 16, 32, 64, 64 and so on.
		return old =>
		{
			// A partition's first call passes 0, its starting chunk size, so the first chunk is
			// always initialValue.
			if (old < initialValue) return initialValue;
			else if (old >= maxValue) return maxValue;
			int doubled = old * 2;
			// A negative product means the doubling overflowed int, so it is clamped to maxValue
			// as well.
			return (doubled >= maxValue || doubled < 0) ? maxValue : doubled;
		};
	}

	#endregion

	#region Overrides

	/// <summary>Partitions the underlying collection into the given number of ordered partitions.</summary>
	/// <param name="partitionCount">The number of partitions to create.</param>
	/// <returns>A list containing <paramref name="partitionCount"/> enumerators.</returns>
	public override IList<IEnumerator<KeyValuePair<long, T>>> GetOrderablePartitions(int partitionCount)
	{
		if (partitionCount <= 0) throw new ArgumentOutOfRangeException("partitionCount");
		var enumerators = new IEnumerator<KeyValuePair<long, T>>[partitionCount];
		// Every partition pulls from one PartitionEnumerable. It is ref counted, so the source
		// enumerator is disposed when the last partition is disposed.
		var sharedEnumerable = GetOrderableDynamicPartitions(true); // share a single partitioner
		for (int i = 0; i < partitionCount; i++)
			enumerators[i] = sharedEnumerable.GetEnumerator(); // just return shared enumerators
		return enumerators;
	}

	/// <summary>Gets whether additional partitions can be created dynamically.</summary>
	public override bool SupportsDynamicPartitions { get { return true; } }

	/// <summary>Creates an object that can partition the underlying collection into a variable number of partitions.</summary>
	/// <returns>An object that can create partitions over the underlying data source.</returns>
	public override IEnumerable<KeyValuePair<long, T>> GetOrderableDynamicPartitions() { return new PartitionEnumerable(this, false); }

	/// <summary>Gets an object that can create partitions over the underlying data source.</summary>
	/// <param name="ensureSingletonChunks">True if the shared enumerator is disposed when the last partition is disposed; otherwise, false.</param>
	/// <returns>The created partitions.</returns>
	private IEnumerable<KeyValuePair<long, T>> GetOrderableDynamicPartitions(bool ensureSingletonChunks) { return new PartitionEnumerable(this, ensureSingletonChunks); }
	#endregion

	/// <summary>Used to share state between each partition.</summary>
	private sealed class PartitionEnumerable : IEnumerable<KeyValuePair<long, T>>, IDisposable
	{
		private readonly RangeChunkPartitioner<T> _partitioner; // the partitioner
		private readonly IEnumerator<T> _enumerator;  // the shared enumerator for the data
		private long _orderIndex;  // the index of the last item read from the enumerator
		private int _activePartitionCount; // the number of partitions currently active
		private bool _exhausted; // whether the shared enumerator has no more items
		private bool _disposed; // whether this instance has been disposed
		private readonly bool _ensureSingletonChunks; // whether the partitions are ref counted

		/// <summary>Initialize the shared state.</summary>
		/// <param name="parititioner">The partitioner holding the data source.</param>
		/// <param name="ensureSingletonChunks">True if the partitions are ref counted; otherwise false.</param>
		public PartitionEnumerable(RangeChunkPartitioner<T> parititioner, bool ensureSingletonChunks)
		{
			if (parititioner == null) throw new ArgumentNullException("source");
			_partitioner = parititioner;
			// The source is enumerated once, here, and all partitions share that one enumerator.
			_enumerator = parititioner._source.GetEnumerator();
			_ensureSingletonChunks = ensureSingletonChunks;
			// Starts at -1 so the first item read gets key 0.
			_orderIndex = -1;
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public IEnumerator<KeyValuePair<long, T>> GetEnumerator()
		{
			// Each enumerator handed out adds one reference. PartitionDisposed releases it.
			if (_ensureSingletonChunks)
				Interlocked.Increment(ref _activePartitionCount);
			return new PartitionEnumerator(this);
		}

		private void PartitionDisposed(PartitionEnumerator partition)
		{
			// Ref count the number of partitions that are currently active
			if (_ensureSingletonChunks)
				if (Interlocked.Decrement(ref _activePartitionCount) == 0) _enumerator.Dispose();
		}
		// Set _disposed to true and dispose of the underlying enumerator (if we're not managing others).
		public void Dispose()
		{
			if (!_disposed)
			{
				// In ref-counted mode the partitions own disposal of the source enumerator.
				// Otherwise only this call disposes it.
				if (!_ensureSingletonChunks) _enumerator.Dispose();
				_disposed = true;
			}
		}

		internal sealed class PartitionEnumerator : IEnumerator<KeyValuePair<long, T>>
		{
			private readonly PartitionEnumerable _partitions; // shared state of all the partitions
			private readonly List<KeyValuePair<long, T>> _sourceBuffer = new List<KeyValuePair<long, T>>(); // temporary buffer of elements taken from the data source
			private int _bufferIndex;   // current index into _sourceBuffer
			/// <summary>
			/// Kept per partition, so each partition grows its chunk size independently, starting
			/// from 0.
			/// </summary>
			private int _bufferChunkSize; // the number of items grabbed the last time
			private bool _disposed; // whether this enumerator has been disposed

			/// <summary>Initialize the enumerator.</summary>
			/// <param name="partitions">The shared data.</param>
			public PartitionEnumerator(PartitionEnumerable partitions)
			{
				if (partitions == null) throw new ArgumentNullException("partitions");
				_partitions = partitions;
			}

			/// <summary>
			/// Serves items from the local buffer and only takes the shared lock when the buffer
			/// runs out. The chunk function must return a positive count.
			/// </summary>
			public bool MoveNext()
			{
				if (_disposed) throw new ObjectDisposedException(GetType().Name);

				// Move to the next item in the buffer.  If it's still in the range of the buffer,
				// just return it.
				if (++_bufferIndex >= 0 && _bufferIndex < _sourceBuffer.Count) return true;

				// We need to refill the buffer.  Get the next chunk count.
				int numItemsToTake = _partitions._partitioner._partitionCountFunc(_bufferChunkSize);

				// Make sure we got back a valid count of items
				if (numItemsToTake <= 0) throw new InvalidOperationException("CanAllocateMorePartitions");

				// Update chunk size and reset consumed index
				_bufferChunkSize = numItemsToTake;
				// The buffer is cleared before the exhaustion check. After a false return, Current
				// therefore throws instead of yielding a stale item.
				_sourceBuffer.Clear();
				_bufferIndex = 0;

				// Now try to take numItemsToTake items and add them to our buffer
				if (numItemsToTake > _sourceBuffer.Capacity) _sourceBuffer.Capacity = numItemsToTake;
				// The buffer capacity is raised before locking, so Add never reallocates while
				// other partitions wait. The lock serializes access to the source enumerator and
				// the key counter.
				lock (_partitions._enumerator)
				{
					// Once any partition reaches the end, the others return false without calling
					// MoveNext on the source again.
					if (_partitions._exhausted) return false;

					for (int i = 0; i < numItemsToTake; i++)
					{
						if (!_partitions._enumerator.MoveNext())
						{
							_partitions._exhausted = true;
							// A partly filled last chunk still counts as success. The next refill
							// then sees _exhausted and returns false.
							return _sourceBuffer.Count > 0; // only return something when we actually got items
						}

						// Keys are assigned inside the lock, so each chunk holds consecutive keys.
						_partitions._orderIndex++;
						KeyValuePair<long, T> element = new KeyValuePair<long, T>(_partitions._orderIndex, _partitions._enumerator.Current);
						_sourceBuffer.Add(element);
					}
				}

				return true;
			}

			/// <summary>Gets the current element in the enumeration.</summary>
			public KeyValuePair<long, T> Current
			{
				get
				{
					// This also throws before the first MoveNext, because the buffer is empty
					// then.
					if (_bufferIndex >= _sourceBuffer.Count) throw new InvalidOperationException("MoveNextNotCalled");
					return _sourceBuffer[_bufferIndex];
				}
			}

			/// <summary>Disposes of the enumerator, sets _disposed to true and removes a reference from the shared state.</summary>
			public void Dispose()
			{
				if (!_disposed)
				{
					_partitions.PartitionDisposed(this);
					// Mark this enumerator as disposed.  Further operations like MoveNext will throw.
					_disposed = true;
				}
			}

			object IEnumerator.Current { get { return Current; } }
			/// <summary>
			/// The shared source cannot be rewound.
			/// </summary>
			public void Reset() { throw new NotSupportedException(); }
		}
	}
}
