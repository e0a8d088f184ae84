/// <summary>
/// One changed asset of an assets update: its name, the hashed file name it downloads as, its size,
/// and how many of its bytes are downloaded so far.
/// </summary>
public class UpdateInfo
{
	public readonly string name;
	public readonly string dlName;
	public readonly int size;
	public int dlSize;

	public UpdateInfo(string name, string dlName, int size, int dlSize) {
		this.name = name;
		this.dlName = dlName;
		this.size = size;
		this.dlSize = dlSize;
	}

	public bool dlComplete {
		get { return dlSize == size; }
	}
}
