using System;
using System.Threading;

namespace Fb2Library
{
	/// <summary>
	/// Lets one copy of the program run per user: the first copy owns a named mutex until it
	/// exits.
	/// </summary>
	internal static class SingleInstance
	{
		private static Mutex singleInstanceMutex;

		public static bool InitializeAsFirstInstance()
		{
			bool firstInstance;
			singleInstanceMutex = new Mutex(true, "Fb2Library." + Environment.UserName, out firstInstance);
			return firstInstance;
		}

		public static void Cleanup()
		{
			if (singleInstanceMutex != null)
			{
				singleInstanceMutex.ReleaseMutex();
				singleInstanceMutex.Close();
				singleInstanceMutex = null;
			}
		}
	}
}
