using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Fb2Library
{
	/// <summary>
	/// Whether the user agreed to send anonymous usage data.
	/// </summary>
	public enum UserAcceptState
	{
		Unknown,
		Accepted,
		Declined
	}

	/// <summary>
	/// The user's answer to the analytics question, kept in the user's isolated storage: read when
	/// built, written by Save.
	/// </summary>
	public sealed class UserAcceptanceInfo
	{
		private const string FileName = "UserAcceptance.dat";

		public UserAcceptanceInfo()
		{
			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
				{
					if (store.FileExists(FileName))
					{
						using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(FileName, FileMode.Open, FileAccess.Read, store)))
						{
							UserAcceptState state;
							if (Enum.TryParse(reader.ReadLine(), out state))
								AcceptState = state;
						}
					}
				}
			}
			catch (IsolatedStorageException)
			{
				// Unknown: the question is asked again
			}
		}

		public UserAcceptState AcceptState { get; set; }

		public void Save()
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
			using (StreamWriter writer = new StreamWriter(new IsolatedStorageFileStream(FileName, FileMode.Create, FileAccess.Write, store)))
			{
				writer.WriteLine(AcceptState);
			}
		}
	}
}
