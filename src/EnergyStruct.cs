/// <summary>
/// Plain pair of num and time, used as energy delay-info payload.
/// </summary>
public struct EnergyStruct
{
    public int num;
    public int time;

    public EnergyStruct(int num, int time)
    {
        this.num = num;
        this.time = time;
    }
}
