// Stand-in for the Adjust SDK's AdjustLogLevel: how much the SDK logs.
namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose,
        Error
    }
}
