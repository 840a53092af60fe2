/*
 * Wraps a string task header in a ProgressHeaderBase, exposing it unchanged as TaskName.
 */
using System;

namespace Fb2Library
{
	internal sealed class TaskHeader : ProgressHeaderBase
	{
		private readonly String m_header;

		public TaskHeader(String header)
		{
			m_header = header;
		}

		public String TaskName
		{
			get { return m_header; }
		}
	}	
}
