/// <summary>
/// Names under which commands and tracked features are reported.
/// </summary>
internal static class AnalyticsAction
{
	public const string ResetProcess = "ResetProcess";

	public const string MoveSourceBook = "MoveSourceBook";
}
