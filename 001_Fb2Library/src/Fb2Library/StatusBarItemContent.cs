/*
 * Holds one status bar message as text plus a severity, both freely settable without any checks.
 */
using System;
using System.Windows;

using Fb2Library.Localization;

namespace Fb2Library
{
	public class StatusBarItemContent
	{
		private StatusBarItemSeverity m_severity;
		private String m_text;

		public StatusBarItemSeverity Severity
		{
			get { return m_severity; }
			set { m_severity = value; }
		}

		public String Text
		{
			get { return m_text; }
			set { m_text = value; }
		}
	}
}
