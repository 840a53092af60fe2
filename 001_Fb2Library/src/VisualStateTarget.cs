/// <summary>
/// A control whose visual state InteractionState updates.
/// </summary>
internal interface VisualStateTarget
{
	void UpdateVisualState(bool useTransitions);
}
