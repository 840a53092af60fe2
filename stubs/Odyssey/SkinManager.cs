// Stand-in for Odyssey's skin choice (not served here): the SkinId values Fb2Library names and the
// SkinManager.SkinId it sets; no skin is loaded from here.
namespace Odyssey.Controls.Classes
{
	public enum SkinId
	{
		OfficeSilver,
		Default,
		Black,
		Office2007Blue,
		Office2007Silver,
		Office2007Black,
		Office2010Blue,
		Office2010Silver,
		Office2010Black,
		Vista,
		Windows7
	}

	public static class SkinManager
	{
		public static SkinId SkinId { get; set; }
	}
}
