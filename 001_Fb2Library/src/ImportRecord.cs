/*
 * Wraps one import source as an ImportEntry, keeping its full URI for lookup and a separate short
 * name for display. The short name comes from the text after the last path separator. Setting
 * OverrideURI replaces the URI that NameURI reports, rebuilds the display name from it and raises
 * a NameURI change.
 */
using System;
using System.IO;
using Fb2Library.Import;
using VirtualFileSystem;

internal sealed class ImportRecord : ImportEntry
{
    private readonly string mEntryURI;
    private string mEntryNameURI;
    private string mOverrideURI;
    private string mOverrideMetadata;

    public ImportRecord(string importEntryURI)
    {
        // Null or empty URIs are rejected with ArgumentException, so mEntryURI is never null or
        // empty afterwards.
        if (string.IsNullOrEmpty(importEntryURI))
            throw new ArgumentException("mock finder is abstract base");

        mEntryURI = importEntryURI;
        mEntryNameURI = ChopPathForDisplay(importEntryURI);
    }

    public ImportRecord(IFileName importEntry)
    {
        if (importEntry == null)
            throw new ArgumentNullException("importEntry");

        mEntryURI = importEntry.URI;
        // The display name is taken from BaseName here, while the stored URI is the file's full
        // URI.
        mEntryNameURI = ChopPathForDisplay(importEntry.BaseName);
    }

    /// <summary>
    /// Scans backwards for the last directory, alternate directory or volume separator and returns
    /// the text after it, e.g. "books/a.fb2" finds '/' at index 5 and returns Substring(6, 5) =
    /// "a.fb2"; a trailing separator yields "", no separator returns the input unchanged, and null
    /// returns null.
    /// </summary>
    private static string ChopPathForDisplay(string URI)
    {
        if (URI != null)
        {
            int len = URI.Length;
            int i = len;
            var separators = new [] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar};
            while (--i >= 0)
            {
                if (Array.IndexOf(separators, URI[i]) >= 0)
                {
                    return URI.Substring(i + 1, len - i - 1);
                }
            }
        }

        return URI;
    }

    public string OverrideMetadata
    {
        get
        {
            return mOverrideMetadata;
        }
        set
        {
            mOverrideMetadata = value;
        }
    }

    public string NameURI
    {
        get
        {
            // A null or empty override falls back to the original entry URI.
            if (!string.IsNullOrEmpty(mOverrideURI))
                return mOverrideURI;
            // else:
            return mEntryURI;
        }
    }

    public string OverrideURI
    {
        get
        {
            return mOverrideURI;
        }
        set
        {
            if (mOverrideURI != value)
            {
                mOverrideURI = value;
                // Clearing the override with null rebuilds the display name from the original
                // entry URI.
                mEntryNameURI = ChopPathForDisplay(mOverrideURI ?? mEntryURI);
                NotifyPropertyChanged("NameURI");
            }
        }
    }

    public override string DisplayTitle
    {
        get
        {
            return mEntryNameURI;
        }
    }
}
