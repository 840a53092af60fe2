/*
 * Shows a notification with a severity, a scope, and any objects as header and content, then
 * awaits the result for the button chosen.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Fb2Library.Dialogs;

namespace Fb2Library.Services
{
	public enum NotificationScope { Collection, System }
	public enum NotificationSeverity { Info, Notice, Question, Warning, Error }

	public interface INotificationManager
	{
		Task<TaskDialogResult> ShowNotification(NotificationSeverity severity, NotificationScope scope, object header, object content, TaskDialogButtons buttons);

		/// <summary>
		/// This overload takes custom button data in place of the standard TaskDialogButtons set.
		/// </summary>
		Task<TaskDialogResult> ShowNotification(NotificationSeverity severity, NotificationScope scope, object header, object content, IEnumerable<TaskDialogButtonData> buttons);
	}
}
