/*
 * Stores items in a tree where each child is keyed by its distance to its parent's item, so a
 * search can skip subtrees whose keys fall outside a window around the current distance. Add makes
 * the first item the root and walks each later one down the matching keys until an unused key is
 * found. FindWithin gathers the items within the threshold, searching children in parallel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Tree of items arranged by their mutual distance, searchable within a distance threshold.
/// </summary>
/// <typeparam name="T"></typeparam>
sealed class DistanceTree<T> where T : IMetricItem<T>
{
	Node root;

	public void Add(T item)
	{
		if (item == null)
		{
			throw new ArgumentNullException(nameof(item));
		}
		if (root != null)
		{
			root.Insert(item);
			return;
		}
		root = new Node(item);
	}

	public IDictionary<T, int> FindWithin(T item, int threshold)
	{
		if (item == null)
		{
			throw new ArgumentNullException(nameof(item));
		}
		var results = new ConcurrentDictionary<T, int>();
		if (root != null)
		{
			root.CollectMatches(item, threshold, results);
		}
		return results;
	}

	sealed class Node
	{
		T item;
		readonly Dictionary<int, Node> children;

		public Node(T item)
		{
			this.item = item;
			children = new Dictionary<int, Node>();
		}

		public void Insert(T value)
		{
			// An item at a distance already used descends into that child; items equal to a node's
			// item land under key 0.
			int distance = item.DistanceTo(value);
			Node child;
			if (children.TryGetValue(distance, out child))
			{
				child.Insert(value);
				return;
			}
			children.Add(distance, new Node(value));
		}

		public int MinimumDistance(T value, int best)
		{
			int distance = item.DistanceTo(value);
			if (distance < best)
			{
				best = distance;
			}
			foreach (int key in children.Keys)
			{
				if (key < distance + best)
				{
					int childBest = children[key].MinimumDistance(value, best);
					if (childBest < best)
					{
						best = childBest;
					}
				}
			}
			return best;
		}

		public void CollectMatches(T query, int threshold, ConcurrentDictionary<T, int> results)
		{
			int distance = item.DistanceTo(query);
			// A match at the threshold is recorded too, and its children are still searched.
			if (distance <= threshold)
			{
				results.TryAdd(item, distance);
			}
			if (children.Count > 0)
			{
				// For distance 5 and threshold 2 the keys 3 through 7 are probed; Parallel.For's
				// upper bound is exclusive, hence the +1, and negative keys simply miss.
				int from = distance - threshold;
				int to = threshold + distance + 1;
				Parallel.For(from, to, key =>
				{
					Node child;
					if (children.TryGetValue(key, out child))
					{
						child.CollectMatches(query, threshold, results);
					}
				});
			}
		}
	}
}
