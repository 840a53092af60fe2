/*
 * Exposes the From and To dates of the wrapped SpecialFolder, reading and writing straight through
 * to that folder, so nothing is held here.
 */
using System;

namespace Fb2Library
{
	public sealed class NewsFolderDetails
	{
		private readonly SpecialFolder newsFolder;

		internal NewsFolderDetails(SpecialFolder newsFolder)
		{
			this.newsFolder = newsFolder;
		}

		public DateTime? From
		{
			get
			{
				return this.newsFolder.From;
			}
			set
			{
				this.newsFolder.From = value;
			}
		}

		public DateTime? To
		{
			get
			{
				return this.newsFolder.To;
			}
			set
			{
				this.newsFolder.To = value;
			}
		}
	}
}
