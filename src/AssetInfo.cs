/// <summary>
/// One asset of the bundle server's asset list: its file name, size in bytes and content hash, and
/// whether a good copy is on the device (set again once its download completes).
/// </summary>
public class AssetInfo
{
	public readonly string name;
	public readonly int size;
	public readonly string hash;
	public bool exists;

	public AssetInfo(string name, int size, string hash, bool exists) {
		this.name = name;
		this.size = size;
		this.hash = hash;
		this.exists = exists;
	}
}
