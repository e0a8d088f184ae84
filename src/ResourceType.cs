/// <summary>
/// Five values: Text 0, Json 1, Bin 2, Texture 3 and Prefab 4.
/// </summary>
public enum ResourceType {
	Text,
	Json,
	Bin,
	Texture,
	Prefab
}
