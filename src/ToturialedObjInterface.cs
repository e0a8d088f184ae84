/// <summary>
/// Two parameterless void members, Begin and End, for each implementer to supply.
/// </summary>
public interface ToturialedObjInterface
{
    void Begin();
    void End();
}
