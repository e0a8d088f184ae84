/// <summary>
/// Three members with no defaults, so every implementer supplies Execute, Interrupt and IsDone.
/// </summary>
public interface IBehaviour
{
	void Execute();
	void Interrupt();
	bool IsDone();
}
