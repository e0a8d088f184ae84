/// <summary>
/// Three keys: MaxTaps 0, TreeVersion 1 and TapsPerRibbon 2.
/// </summary>
public enum KeyWishingTreeConfEnum
{
    MaxTaps,
    TreeVersion,
    TapsPerRibbon
}
