/*
 * Turns a generator config into a list of weighted element entries and rolls a new ElementModel
 * from them on demand. GenerateElement first applies round gating and then drops types that
 * AI.Instance forbids. It picks an entry by weight and then picks a colour by weight, avoiding a
 * repeat of the last colour. The shared field _lastColorIndex carries that last colour between
 * calls. AverageJellyColor and AddExtraCorlor rewrite the entries' weights in place. They change
 * the lists used by later GenerateElement calls.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class GeneratorModel
{
   
	public static int[] DefaultColorWeight;

	public int generatorId=-1;

	/// <summary>
	/// If loopRound is zero or less, every call may generate. If it is positive, generation happens
	/// only every loopRound steps, counting from step loopStart.
	/// </summary>
	public int loopRound;
	public int loopStart;
	/// <summary>
	/// Set after the first generation on an allowed step, so later calls on that same step return
	/// null.
	/// </summary>
	private bool loopRoundCreatedOnRound;
	
	public List<GenerateElementModel> elementModels;
	public GeneratorConfig conf;

	/// <summary>
	/// Starting at -1 means the first colour pick is never treated as a repeat.
	/// </summary>
	private int _lastColorIndex=-1;
	/// <summary>
	/// GenRandomColor stops re-rolling once its depth passes this value, which allows at most five
	/// draws.
	/// </summary>
	private int MAX_RECURSION=3;
	
	/// <summary>
	/// Leaves conf and elementModels null. isGift and GenerateElement rely on the config
	/// constructor having set them.
	/// </summary>
	public GeneratorModel()
	{
		generatorId=-1;

		loopRound=0;	
		loopStart=0;	
		loopRoundCreatedOnRound=false;
	}

	public GeneratorModel (GeneratorConfig conf)
	{
		this.conf = conf;

		generatorId=conf.generatorId;

		loopRound=conf.loopRound;
		loopStart=conf.loopStart;
		loopRoundCreatedOnRound=false;
		
		elementModels=new List<GenerateElementModel>();
		if(conf.elements!=null)
		{
			elementModels =new List<GenerateElementModel>();
			for(int i=0;i<conf.elements.Length;i++)
			{
				elementModels.Add(new GenerateElementModel(conf.elements[i]));
			}
		}
	}

	/// <summary>
	/// Turns every entry into an equal-weight Jelly. Non-Jelly entries become Jelly subtype 0 with
	/// weight 1000. Each colour that was already enabled in the first six slots gets weight 1000,
	/// so all surviving colours become equally likely. colorWeights must be non-null.
	/// </summary>
	public void AverageJellyColor()
	{
		for(int i=0;i<elementModels.Count;i++)
		{
			GenerateElementModel element=elementModels[i];
			if(element.type!=ElementType.Jelly)
			{
				element.type=ElementType.Jelly;
				element.subType=0;
				element.weight=1000;
			}
			int[] colorWeights=element.colorWeights;

			for(int colorindex=0;colorindex<colorWeights.Length;colorindex++)
			{
				// Slots from index 6 up are always zeroed, even when they held a weight.
				if(colorWeights[colorindex]!=0&&colorindex<6)
				{
					
					colorWeights[colorindex]=1000;
					
				}
				else
				{
					colorWeights[colorindex]=0;
				}
			}


		}
	}

	/// <summary>
	/// For each entry, enables the first disabled colour among the first six slots with weight
	/// 1000. This adds at most one colour per entry. If all six are enabled, nothing changes.
	/// </summary>
	public void AddExtraCorlor()
	{
		for(int i=0;i<elementModels.Count;i++)
		{
			GenerateElementModel element=elementModels[i];
			int[] colorWeights=element.colorWeights;

			for(int colorindex=0;colorindex<colorWeights.Length;colorindex++)
			{
				// The break stops after one slot. For weights {1000,0,0,...}, only slot 1 turns
				// on.
				if(colorindex<6&&colorWeights[colorindex]==0)
				{
					colorWeights[colorindex]=1000;
					break;
				}
			}
		}
	}

	public bool isGift()
	{
		return conf.isGift;
	
	}
	
	public ElementModel GenerateElement()
	{
		bool flag=false;
		//检测是否闯关次数
		if(loopRound>0)
		{
			flag=true;
			
			int round=Engine.Instance.round.step;
			// Example: with loopStart 2 and loopRound 3, steps 2, 5 and 8 match. On step 5 the
			// first call generates and later calls return null. A call on any non-matching step
			// clears the flag.
			if(round>=loopStart&&(round-loopStart)%loopRound==0)
			{
				if(!loopRoundCreatedOnRound)
				{
					flag=false;
				}
				// The flag is cleared only by a call made on a non-matching step. If no call
				// happens between steps 5 and 8, step 8 is also treated as already used.
				loopRoundCreatedOnRound=true;
			}
			else
			{
				loopRoundCreatedOnRound=false;
			}
		}
		
		if(flag)
		{
			return null;
		}
		
		//判断权值
		bool weightZeroFlag=true;
		// Entries whose type AI.Instance.CanGenerateType rejects get weight 0, so they can never
		// be picked.
		int[] weights=new int[elementModels.Count];
		for(int weightIndex=0;weightIndex<elementModels.Count;weightIndex++)
		{
			if(AI.Instance.CanGenerateType(elementModels[weightIndex].type))
			{
				weights[weightIndex]=elementModels[weightIndex].weight;
				if(weights[weightIndex]!=0)
				{
					weightZeroFlag=false;
				}
			}
			else
			{
				weights[weightIndex]=0;
			}
		}
		
		// Returns null when no entry has a non-zero weight, including when elementModels is empty.
		if(weightZeroFlag)
		{
			return null;
		}
		
		int index=MathUtil.RandomByWeight(weights);
		
		ElementType type=elementModels[index].type;
		int[] weightList=elementModels[index].colorWeights;
		// An entry built from a config without colour weights yields no element.
		if(weightList==null)
		{
			return null;
		}
		int count=weightList.Length;
		// Works on a copy, so that CanGenerateMusic and the colour roll see adjusted weights
		// without the entry's own array being passed out.
		int[] copyedList=new int[count];
		for(int i=0;i<count;i++)
		{
			copyedList[i]=weightList[i];
		}
		
		if(type==ElementType.MusicNote)
		{
			AI.Instance.CanGenerateMusic(copyedList);
		}
		
		
		int randomIndex = GenRandomColor(copyedList,_lastColorIndex);
		_lastColorIndex = randomIndex;
		// Colour index 0 maps to ElementColor value 1. For example, index 2 becomes
		// (ElementColor)3.
		ElementColor randomColor=(ElementColor)(randomIndex + 1);
		
		ElementConfig conf=new ElementConfig();
		conf.type=type;
		conf.color=randomColor;
		conf.subType=elementModels[index].subType;
		// Bomb subtype 3 and FireWork elements start with 2 hp. Every other element keeps the
		// ElementConfig default.
		if(conf.type==ElementType.Bomb&&conf.subType==3)
		{
			conf.hp=2;
		}
		
		if(conf.type==ElementType.FireWork)
		{
			conf.hp=2;
		}
		
		AI.Instance.RecodeCreate(conf.type,Engine.Instance.round.step);

		return new ElementModel(conf);
		
	}

	public ElementModel GenerateCommonElement(ElementColor color)
	{
	
		return new ElementModel(new ElementConfig(){
			type=ElementType.Jelly,
			color=color
		});
	
	}


	/// <summary>
	/// Rolls a colour index by weight. If the roll equals forbidNum, it rolls again, recursing with
	/// a higher depth counter.
	/// </summary>
	private int GenRandomColor(int[] colorWeightList,int forbidNum,int curRecursion=0)
	{
		int rnd = MathUtil.RandomByWeight(colorWeightList);
		// Random.Range(-10,10) with ints returns -10 to 9, so values 6 to 9 accept a repeat about
		// 4 times in 20. A depth above MAX_RECURSION always accepts.
		if (rnd != forbidNum || Random.Range(-10,10)>5 || curRecursion > MAX_RECURSION)
		{
			return rnd;
		}
		return GenRandomColor(colorWeightList,forbidNum,++curRecursion);
	}
	
	public static ElementModel GenerateDefaultElement()
	{
		// The int Range excludes its maximum, so the colour is any enum value from 1 to the last
		// and never value 0.
		ElementColor eleColor = (ElementColor)Random.Range(1, System.Enum.GetNames(typeof(ElementColor)).Length);
		return ElementModel.CreateJelly(eleColor);
	}
}
