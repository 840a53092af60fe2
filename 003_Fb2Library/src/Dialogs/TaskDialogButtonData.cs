using System;
using System.Collections.Generic;
using System.Linq;

namespace Fb2Library.Dialogs
{
	/// <summary>
	/// One button or command link of a task dialog. A standard button's Value is the button's
	/// flag; a custom one carries its own Value. Without a header the button's name is shown.
	/// </summary>
	public class TaskDialogButtonData
	{
		private readonly int value;
		private readonly TaskDialogButtons button;

		public TaskDialogButtonData(TaskDialogButtons button)
			: this(button, null, null, false)
		{
		}

		public TaskDialogButtonData(TaskDialogButtons button, bool isDefault)
			: this(button, null, null, isDefault)
		{
		}

		public TaskDialogButtonData(TaskDialogButtons button, object header)
			: this(button, header, null, false)
		{
		}

		public TaskDialogButtonData(TaskDialogButtons button, object header, object description)
			: this(button, header, description, false)
		{
		}

		public TaskDialogButtonData(TaskDialogButtons button, object header, object description, bool isDefault)
			: this((int)button, header, description, isDefault)
		{
			this.button = button;
		}

		public TaskDialogButtonData(int value, object header, object description)
			: this(value, header, description, false)
		{
		}

		public TaskDialogButtonData(int value, object header, object description, bool isDefault)
		{
			this.value = value;
			Header = header;
			Description = description;
			IsDefault = isDefault;
		}

		public int Value
		{
			get { return value; }
		}

		/// <summary>
		/// The standard button; None for a custom button.
		/// </summary>
		public TaskDialogButtons Button
		{
			get { return button; }
		}

		public object Header { get; set; }

		public object Description { get; set; }

		public bool IsDefault { get; set; }

		/// <summary>
		/// One button for each flag set in buttons.
		/// </summary>
		public static IEnumerable<TaskDialogButtonData> FromStandardButtons(TaskDialogButtons buttons)
		{
			return Enum.GetValues(typeof(TaskDialogButtons)).Cast<TaskDialogButtons>().Distinct()
				.Where(b => b != TaskDialogButtons.None && (buttons & b) == b)
				.Select(b => new TaskDialogButtonData(b))
				.ToList();
		}
	}
}
