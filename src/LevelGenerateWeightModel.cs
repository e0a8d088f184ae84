using QuabeRex.Utils;

/// <summary>
/// The level's colour weights for a play, indexed from red (index 0 is colour 1).
/// </summary>
public class LevelGenerateWeightModel
{
    public int[] levelColorWeight;

    public LevelGenerateWeightModel(LevelGenerateWeightConfig conf)
    {
        levelColorWeight = (int[])conf.colorWeights.Clone();
    }

    /// <summary>
    /// A colour drawn by weight, or no colour when every weight is 0.
    /// </summary>
    public ElementColor CreateRandomColor()
    {
        int index = MathUtil.RandomByWeight(levelColorWeight);
        return index < 0 ? ElementColor.None : (ElementColor)(index + 1);
    }
}
