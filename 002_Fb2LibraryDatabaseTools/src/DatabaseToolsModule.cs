/*
 * Plugin module exported for discovery with a display name, description and icon. It keeps the
 * module's localized resources in step with the application's culture.
 */
using System;
using System.ComponentModel.Composition;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Modularity;
using Fb2Library.Services;

namespace Fb2Library.DatabaseTools {
    [ModuleExport(typeof(DatabaseToolsModule),
        FriendlyName="Database Tools",
        Description="Book collection statistics and database management tools.",
        ModuleIcon="/Fb2Library.DatabaseTools;component/Images/database_gear.png")]
	public class DatabaseToolsModule: IModule {
		private readonly IEventAggregator eventAggregator;
		private readonly ILocalizationManager localizationManager;

		[ImportingConstructor]
		public DatabaseToolsModule(
			IEventAggregator eventAggregator,
			ILocalizationManager localizationManager) {
			this.eventAggregator = eventAggregator;
			this.localizationManager = localizationManager;
		}

		public void Initialize() {
			// Seeds the resource culture once at start-up, because the subscription below only
			// reacts to later changes.
			Properties.Strings.Culture = localizationManager.Culture;
			// Runs the handler on the UI thread, and each culture-change event overwrites the
			// shared resource culture.
			eventAggregator.GetEvent<CurrentCultureChangedEvent>().Subscribe(
				ThreadOption.UIThread,
				p => { Properties.Strings.Culture = p.Culture; });
		}
	}
}
