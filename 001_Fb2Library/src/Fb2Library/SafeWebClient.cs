using System;
using System.IO;
using System.Net;
using Fb2Library.Services;

namespace Fb2Library
{
	/// <summary>
	/// Downloads a file while a task token follows it: each block read steps the token by its
	/// size in bytes (the token's scale is the expected length), and a cancelled token stops the
	/// download with <see cref="OperationCanceledException"/>, leaving no partial file.
	/// </summary>
	internal sealed class SafeWebClient : WebClient
	{
		private readonly long length;
		private readonly ITaskToken task;

		public SafeWebClient(long length, ITaskToken task)
		{
			this.length = length;
			this.task = task;
		}

		public new void DownloadFile(Uri address, string fileName)
		{
			WebRequest request = GetWebRequest(address);
			using (WebResponse response = GetWebResponse(request))
			using (Stream input = response.GetResponseStream())
			{
				try
				{
					using (Stream output = File.Create(fileName))
					{
						byte[] buffer = new byte[81920];
						long received = 0;
						int count;
						while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							if (task.CancellationPending)
							{
								throw new OperationCanceledException();
							}
							output.Write(buffer, 0, count);
							// The steps stop at the expected length, so a longer file overfills nothing.
							int step = (int)(Math.Min(received + count, length) - Math.Min(received, length));
							received += count;
							task.Step(step);
						}
					}
				}
				catch (OperationCanceledException)
				{
					File.Delete(fileName);
					throw;
				}
			}
		}
	}
}
