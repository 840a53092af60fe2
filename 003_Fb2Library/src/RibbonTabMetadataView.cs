/*
 * Copies the three values out of the dictionary once, in the constructor, so later changes to it
 * are not seen. Before and After keep whatever object was stored.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library
{
    /// <summary>
    /// Reads the ribbon tab metadata from the MEF dictionary; missing keys give null.
    /// </summary>
    public class RibbonTabMetadataView : IRibbonTabMetadata
    {
        private readonly object before;
        private readonly object after;
        private readonly string header;

        public RibbonTabMetadataView(IDictionary<string, object> metadata)
        {
            if (metadata == null)
                throw new ArgumentNullException("metadata");

            // A missing key leaves the field null.
            metadata.TryGetValue("Before", out before);
            metadata.TryGetValue("After", out after);
            object value;
            // A Header that is not a string becomes null instead of throwing.
            if (metadata.TryGetValue("Header", out value))
                header = value as string;
        }

        public object Before
        {
            get { return before; }
        }

        public object After
        {
            get { return after; }
        }

        public string Header
        {
            get { return header; }
        }
    }
}
