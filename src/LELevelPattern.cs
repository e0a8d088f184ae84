/// <summary>
/// None is 0; the values run from Paint 1 through Lights 7.
/// </summary>
public enum LELevelPattern
{
	None,
	Paint,
	Book,
	Book_Antique,
	Book_Mice,
	Book_ToyUnicorn,
	Teddy,
	Lights
}
