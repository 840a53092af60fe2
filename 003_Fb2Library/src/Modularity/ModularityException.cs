using System;

namespace Fb2Library.Modularity
{
	/// <summary>
	/// A module could not be resolved or loaded; ModuleName names it.
	/// </summary>
	[Serializable]
	public class ModularityException : Exception
	{
		public ModularityException(string moduleName, string message)
			: base(message)
		{
			ModuleName = moduleName;
		}

		public ModularityException(string message)
			: base(message)
		{
		}

		public string ModuleName { get; set; }
	}

	/// <summary>
	/// The modules' dependencies form a cycle.
	/// </summary>
	[Serializable]
	public class CyclicDependencyFoundException : ModularityException
	{
		public CyclicDependencyFoundException(string message)
			: base(message)
		{
		}
	}
}
