/// <summary>
/// Sides of a fight; COP is another name for SWAT, and both equal 1.
/// </summary>
public enum Teams
{
	NONE,
	SWAT,
	COP = SWAT,
	ROBBER
}
