using System;

/// <summary>
/// Thrown when two authors can't be merged: one of them is gone, or both are the same author.
/// </summary>
[Serializable]
public sealed class MergeAuthorsException : Exception
{
}
