/*
 * Wraps the dictionary that MEF supplies for a page export. Each property looks up its key on
 * every read through GetValue. Nothing is cached, so later changes to the dictionary show through.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library
{
    /// <summary>
    /// Reads the page metadata from the MEF dictionary; keys the export lacks keep their defaults.
    /// </summary>
    public class PageMetadataView : IPageMetadataView
    {
        private readonly IDictionary<string, object> metadata;

        public PageMetadataView(IDictionary<string, object> metadata)
        {
            // Rejecting null here means no getter can ever meet a null dictionary.
            if (metadata == null)
                throw new ArgumentNullException("metadata");

            this.metadata = metadata;
        }

        public string PageUri
        {
            get { return GetValue<string>("PageUri"); }
        }

        public bool ShowOnStartup
        {
            get { return GetValue<bool>("ShowOnStartup"); }
        }

        public int Position
        {
            get { return GetValue<int>("Position"); }
        }

        public int MaxOccurs
        {
            get { return GetValue<int>("MaxOccurs"); }
        }

        public bool IsClosable
        {
            get { return GetValue<bool>("IsClosable"); }
        }

        public string Color
        {
            get { return GetValue<string>("Color"); }
        }

        public string PageTitle
        {
            get { return GetValue<string>("PageTitle"); }
        }

        private T GetValue<T>(string key)
        {
            object value;
            // A value of another type gives default(T), just as a missing key does, and no
            // conversion is tried; for example, a Position stored as a long or a string reads as
            // 0.
            return metadata.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }
    }
}
