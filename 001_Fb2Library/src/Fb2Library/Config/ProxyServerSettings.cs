namespace Fb2Library.Config
{
	/// <summary>
	/// How requests reach the network: without a proxy, through the system's proxy, or through the
	/// server the settings name.
	/// </summary>
	public enum ProxyServerSettings
	{
		DoNotUse,
		UseDefaultSettings,
		ConnectThrough
	}
}
