/// <summary>
/// Global is 4095, all twelve low bits set, so it includes the Map 1 and Level 2 bits.
/// </summary>
public enum PoolPlace
{
	None = 0,
	Global = 4095,
	Map = 1,
	Level = 2
}
