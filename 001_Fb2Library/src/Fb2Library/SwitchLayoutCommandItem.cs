/*
 * Describes a layout-switching command for the interface. The constructor copies the label and
 * resource type from the metadata, and the title is resolved through localization.
 */
using System;
using System.Windows.Input;

using Fb2Library.Localization;

namespace Fb2Library
{
	public sealed class SwitchLayoutCommandItem
	{
		private readonly LocalizableString m_title = new LocalizableString("NewLayout");
		private ICommand m_command;
		private string m_smallImage;

		public SwitchLayoutCommandItem(ISwitchLayoutCommandMetadata metadata)
		{
			// Null metadata is rejected at once, before any title field is set.
			if (metadata == null)
			{
				throw new ArgumentNullException("metadata");
			}

			m_title.Value = metadata.LabelTitle;
			m_title.ResourceType = metadata.ResourceType;
		}

		public ICommand Command
		{
			get { return m_command; }
			set { m_command = value; }
		}

		public String SmallImage
		{
			get { return m_smallImage; }
			set { m_smallImage = value; }
		}

		public String Title
		{
			// Resolved through the localizable string on every read rather than stored.
			get { return m_title.GetLocalizableValue(); }
		}
	}
}
