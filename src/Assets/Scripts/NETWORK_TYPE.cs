/// <summary>
/// A network kind with one value, COOP, fixed at 2.
/// </summary>
public enum NETWORK_TYPE
{
	COOP = 2
}
