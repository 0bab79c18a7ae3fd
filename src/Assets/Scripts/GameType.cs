/// <summary>
/// The two game kinds, Coop and TDM, with values 0 and 1.
/// </summary>
public enum GameType
{
	Coop,
	TDM
}
