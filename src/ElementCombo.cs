/// <summary>
/// None is -1, while Fish aliases Normal at 2 and Dye aliases Color at 32.
/// </summary>
public enum ElementCombo
{
	None = -1,
	Invalid = 0,
	Bomb = 1,
	Normal = 2,
	Fish = 2,
	Square = 4,
	Striped = 8,
	Cross = 16,
	Color = 32,
	Dye = 32
}
