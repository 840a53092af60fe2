using System;
using System.ComponentModel.Composition;

namespace Fb2Library
{
    /// <summary>
    /// Exports a class as an options group under its own type; OptionGroupMetadataView reads the
    /// group name (a resource key when ResourceType is set) and the position back.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportOptionsGroupAttribute : ExportAttribute
    {
        private readonly string groupName;
        private readonly int groupPosition;

        public ExportOptionsGroupAttribute(string groupName, int groupPosition)
        {
            this.groupName = groupName;
            this.groupPosition = groupPosition;
        }

        public string GroupName
        {
            get { return groupName; }
        }

        public int GroupPosition
        {
            get { return groupPosition; }
        }

        public Type ResourceType { get; set; }
    }
}
