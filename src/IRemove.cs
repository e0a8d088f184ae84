/// <summary>
/// A single parameterless Remove method with no return value.
/// </summary>
public interface IRemove
{
    void Remove();
}
