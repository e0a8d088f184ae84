// Stand-in for the Adjust SDK's AdjustEnvironment: where tracked events would be sent.
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
