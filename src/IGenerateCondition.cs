/// <summary>
/// Implementers supply five members, among them Setup, which takes two bools and returns a bool.
/// </summary>
public interface IGenerateCondition
{
    bool IsConditionMet();
    int GetPriority();
    ElementPrototype GenerateElementPrototype(GridPosition pos);
    void OnDestroy();
    bool Setup(bool startDone, bool basedOnSwap);
}
