/// <summary>
/// One growth stage of the wishing tree (its skin is treeVersion). The stage lasts from minTaps,
/// the previous stage's maxTaps, up to maxTaps, adding a ribbon every tapsPerRibbon taps on top of
/// realRibbonCountMin, the ribbons the earlier stages gave.
/// </summary>
public class WishingTreeConfigItem
{
    public int treeVersion;
    public int minTaps;
    public int maxTaps;
    public int tapsPerRibbon;
    public int realRibbonCountMin;
}
