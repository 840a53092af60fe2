using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Fb2Library
{
	/// <summary>
	/// Orders exported menu commands by the neighbours their metadata names: a command goes right after the one its
	/// AfterCommand names (among the others following it, in import order), or else right before the one its
	/// BeforeCommand names; a command naming neither keeps its place in the import order, and one whose neighbour
	/// never comes goes last.
	/// </summary>
	internal static class CommandCollectionHelper
	{
		public static IEnumerable<Lazy<ICommand, ICommandMetadataView>> Sort(IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands)
		{
			List<Lazy<ICommand, ICommandMetadataView>> result = new List<Lazy<ICommand, ICommandMetadataView>>();
			List<Lazy<ICommand, ICommandMetadataView>> pending = new List<Lazy<ICommand, ICommandMetadataView>>(commands);
			List<Lazy<ICommand, ICommandMetadataView>> imported = new List<Lazy<ICommand, ICommandMetadataView>>(pending);
			bool placed = true;
			while (pending.Count > 0 && placed)
			{
				placed = false;
				foreach (Lazy<ICommand, ICommandMetadataView> command in pending.ToArray())
				{
					int index = FindPlace(result, command, imported);
					if (index < 0)
					{
						continue;
					}
					result.Insert(index, command);
					pending.Remove(command);
					placed = true;
				}
			}
			result.AddRange(pending);
			return result;
		}

		private static int FindPlace(List<Lazy<ICommand, ICommandMetadataView>> placed, Lazy<ICommand, ICommandMetadataView> command, List<Lazy<ICommand, ICommandMetadataView>> imported)
		{
			ICommandMetadataView metadata = command.Metadata;
			string after = MetadataExtensions.FirstValue(metadata.AfterCommand);
			if (!String.IsNullOrEmpty(after))
			{
				int index = placed.FindIndex(c => MetadataExtensions.FirstValue(c.Metadata.Name) == after);
				if (index < 0)
				{
					return -1;
				}
				index++;
				while (index < placed.Count && MetadataExtensions.FirstValue(placed[index].Metadata.AfterCommand) == after
					&& imported.IndexOf(placed[index]) < imported.IndexOf(command))
				{
					index++;
				}
				return index;
			}
			string before = MetadataExtensions.FirstValue(metadata.BeforeCommand);
			if (!String.IsNullOrEmpty(before))
			{
				return placed.FindIndex(c => MetadataExtensions.FirstValue(c.Metadata.Name) == before);
			}
			return placed.Count;
		}
	}
}
