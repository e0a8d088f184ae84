/// <summary>
/// One member, CanEscape, returning a bool that each implementer decides.
/// </summary>
public interface IEscape {
	bool CanEscape();
}
