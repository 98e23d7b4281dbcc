namespace DesertPaintLab
{
	/// <summary>
	/// The game's interface size setting, saved in the app settings as its number.
	/// </summary>
	public enum InterfaceSize
	{
		Small = 0,
		Medium = 1,
		Large = 2,
		Huge = 3
	}
}
