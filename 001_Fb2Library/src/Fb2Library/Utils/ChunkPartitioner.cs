namespace Fb2Library.Utils
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;

  /// <summary>
  /// Every overload returns a RangeChunkPartitioner, whose partitions are ordered, so results can
  /// be matched back to source positions.
  /// </summary>
  public static class ChunkPartitioner
  {
    /// <summary>Creates an ordered partitioner that chunkifies the source enumerable based on a specified chunk size delegate. </summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <param name="source">The numerable to chunkify.</param>
    /// <param name="nextChunkSizeFunc">A function that takes the next chunk size as its input.</param>
    /// <returns>A ChunkPartitioner.</returns>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="source"/> argument is null.</exception>
    public static OrderablePartitioner<TSource> Create<TSource>(IEnumerable<TSource> source, Func<int, int> nextChunkSizeFunc)
    {
      // The delegate is given the previous chunk size and returns the next one, which lets chunks
      // grow as work goes on.
      return new RangeChunkPartitioner<TSource>(source, nextChunkSizeFunc);
    }

    /// <summary>Creates an ordered partitioner that chunkifies the source enumerable into fixed-sized chunks.</summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <param name="source">The enumerable to chunkify.</param>
    /// <param name="chunkSize">The size of each chunk in elements (must be positive).</param>
    /// <returns>A ChunkPartitioner.</returns>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="source"/> argument is null.</exception>
    public static OrderablePartitioner<TSource> Create<TSource>(IEnumerable<TSource> source, int chunkSize)
    {
      // Every chunk holds chunkSize elements except perhaps the last, for example 10 elements with
      // a size of 4 give chunks of 4, 4 and 2.
      return new RangeChunkPartitioner<TSource>(source, chunkSize);
    }

    /// <summary>
    /// Creates an ordered partitioner that chunkifies the source enumerable into chunks whose sizes are between
    /// minChunkSize and maxChunkSize.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <param name="source">The enumerable to chunkify.</param>
    /// <param name="minChunkSize">The minimum possible size of each chunk (must be positive).</param>
    /// <param name="maxChunkSize">The maximum possible size of each chunk (must be positive).</param>
    /// <returns>A ChunkPartitioner.</returns>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="source"/> argument is null.</exception>
    public static OrderablePartitioner<TSource> Create<TSource>(IEnumerable<TSource> source, int minChunkSize, int maxChunkSize)
    {
      // Chunk sizes stay between minChunkSize and maxChunkSize inclusive.
      return new RangeChunkPartitioner<TSource>(source, minChunkSize, maxChunkSize);
    }
  }
}
