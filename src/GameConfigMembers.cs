public partial class GameConfig
{
	/// <summary>
	/// Signature of LoadComplete, raised after DoLoad finishes parsing the package.
	/// </summary>
	public delegate void OnLoadComplete();

	public const int OpenedMapZone = 2;

	public const int CrossBombArea = 2;

	public const int AVATAR_COUNT = 10;

	public static int HOP_TYPE = 0;
}
