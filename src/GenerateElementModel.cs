/*
 * Holds one weighted entry of a generator: an element type, subtype, pick weight and per-colour
 * weights. It is built either by copying a GeneratorElementConfig or with Jelly defaults.
 */
using UnityEngine;

[System.Serializable]
public class GenerateElementModel
{
    
    public ElementType type;
    public int subType;
    public int weight;
    public bool useCustom;
    /// <summary>
    /// Slot i holds the weight of ElementColor value i + 1, because GeneratorModel adds one to the
    /// picked index.
    /// </summary>
    public int[] colorWeights;

    public GenerateElementModel(GeneratorElementConfig conf)
    {
        this.type = conf.type;
        this.subType = conf.subType;
        this.weight = conf.weight;
        this.useCustom = conf.useCustom;

        // A null array in the config leaves colorWeights null rather than empty.
        if (conf.colorWeights != null)
        {
            this.colorWeights = new int[conf.colorWeights.Length];
            for (int i = 0; i < conf.colorWeights.Length; i++)
            {
                this.colorWeights[i] = conf.colorWeights[i];
            }
        }
    }

	public GenerateElementModel()
	{
		type =ElementType.Jelly;
		weight=1;
		useCustom=false;
		// One slot per enum name minus one, matching the index + 1 mapping, with every weight at
		// zero.
		int listlength=System.Enum.GetNames(typeof(ElementColor)).Length-1;
        colorWeights = new int[listlength];
		for(int i=0;i<listlength;i++)
		{
			colorWeights[i]=0;
		}
	}
}
