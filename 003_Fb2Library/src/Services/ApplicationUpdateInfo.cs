/*
 * Keeps a release's version, fixed by the constructor, alongside download details that callers set
 * freely afterwards.
 */
using System;

namespace Fb2Library.Services
{
	/// <summary>
	/// One release read from the updates feed.
	/// </summary>
	public class ApplicationUpdateInfo
	{
		private readonly Version version;

		/// <summary>
		/// The version is stored as given; null is not rejected here.
		/// </summary>
		public ApplicationUpdateInfo(Version version)
		{
			this.version = version;
		}

		public Version Version
		{
			get { return version; }
		}

		public string ReleaseNotesLink { get; set; }

		public Uri DownloadUri { get; set; }

		public long Length { get; set; }

		public string MimeType { get; set; }
	}
}
