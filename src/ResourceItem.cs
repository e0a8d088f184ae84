/// <summary>
/// A resource queued on ResourceManagerSingleton: the name it is cached under, its type, the url it
/// loads from, and whether the loaded bytes are XXTEA-encrypted.
/// </summary>
public class ResourceItem
{
	public readonly string name;
	public readonly ResourceType type;
	public readonly string url;
	public readonly bool isEncrypted;

	public ResourceItem(string name, ResourceType type, string url, bool isEncrypted) {
		this.name = name;
		this.type = type;
		this.url = url;
		this.isEncrypted = isEncrypted;
	}
}
