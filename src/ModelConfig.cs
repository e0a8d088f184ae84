/// <summary>
/// Holds one static flag, ShowDebug, which starts out false.
/// </summary>
public static class ModelConfig
{
    public static bool ShowDebug = false;
}
