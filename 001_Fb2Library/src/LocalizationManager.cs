/*
 * Keeps the application's culture in step with the configured language and passes it to the
 * resource classes, the localization dictionary and the ribbon. Once imports are satisfied, the
 * culture is loaded from the "General" section and a handler subscribes to configuration changes,
 * reloading only when the Language property changes. Each real change of culture publishes
 * CurrentCultureChangedEvent.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Services;

[Export( typeof( ILocalizationManager ) )]
internal sealed class LocalizationManager: ILocalizationManager, IPartImportsSatisfiedNotification
{
	private Fb2Library.Config.IConfigManager configManager;
	private IEventAggregator eventAggregator;
	private CultureInfo culture;

	/// <summary>
	/// Starting with no culture means any configured language at load, Invariant included, is
	/// applied and published.
	/// </summary>
	public LocalizationManager()
	{
		culture = null;
	}

	[Import]
	protected Fb2Library.Config.IConfigManager ConfigManager
	{
		set { configManager = value; }
	}

	[Import]
	protected IEventAggregator EventAggregator
	{
		set { eventAggregator = value; }
	}

	public CultureInfo Culture
	{
		get { return culture; }
		private set {
			// Setting the same culture again does nothing, so reloading an unchanged language
			// publishes no event.
			if( culture != value ) {
				culture = value;
				ApplyCulture();
			}
		}
	}

	private void ApplyCulture()
	{
		Fb2Library.Properties.Messages.Culture = culture;
		Fb2Library.Properties.Strings.Culture = culture;
		Fb2Library.Properties.MainWindow.Culture = culture;
		Fb2Library.Properties.ImportView.Culture = culture;
		Fb2Library.Localization.LocalizeDictionary.Instance.Culture = culture;
		Fluent.Ribbon.Localization.Culture = culture;

		eventAggregator.GetEvent<CurrentCultureChangedEvent>().Publish( new CurrentCultureChangedEventArgs( culture ) );
	}

	private void LoadCultureFromConfig()
	{
		var config = configManager.GetConfigSection<Fb2Library.Config.GeneralConfigSection>( "General" );

		// Language values not listed here leave the current culture as it is.
		switch( config.Language ) {
		case Fb2Library.Config.Fb2LibraryCulture.SystemDefault:
			Culture = CultureInfo.InstalledUICulture;
			break;
		case Fb2Library.Config.Fb2LibraryCulture.Invariant:
			Culture = CultureInfo.InvariantCulture;
			break;
		case Fb2Library.Config.Fb2LibraryCulture.Russian:
			Culture = CultureInfo.GetCultureInfo( "ru-RU" );
			break;
		case Fb2Library.Config.Fb2LibraryCulture.Polish:
			Culture = CultureInfo.GetCultureInfo( "pl-PL" );
			break;
		}
	}

	public void OnImportsSatisfied()
	{
		LoadCultureFromConfig();
		// When no case matched, the field is set directly, so no resource culture is changed and
		// no event is published.
		if( culture == null )
			culture = CultureInfo.InvariantCulture;
		eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe( ThreadOption.PublisherThread, OnConfigurationChanged );
	}

	private void OnConfigurationChanged( ConfigurationChangedEventArgs e )
	{
		string propertyName = e.PropertyName;
		if( propertyName == "Language" )
			LoadCultureFromConfig();
	}
}
