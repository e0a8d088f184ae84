/// <summary>
/// Starts at Tiles 1, so the default 0 matches no member; GridEffects is 14.
/// </summary>
public enum GridHolderType
{
	Tiles = 1,
	Conveyors,
	DyeRug,
	Road,
	Jams,
	Addition,
	Elements,
	Foams,
	Obstacles,
	Locks,
	Borders,
	Guides,
	OutElements,
	GridEffects
}
