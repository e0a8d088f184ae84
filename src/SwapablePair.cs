/*
 * Describes one candidate swap between two cells: its SwapType, the match info each side would
 * form, and a weight computed once in the constructor. GetSwapType classifies a pair of cells:
 * missing or unswappable cells give None, two bombs map to named combos, a bomb next to a normal
 * element gets a type only when GameConfig.HOP_TYPE is 0, and anything left over falls to codes
 * built from the element combo values.
 */
using UnityEngine;
using QuabeRex;

public class SwapablePair
{
	SwapType _type;

	string _id;

	CellModel _activeCell;

	CellModel _passiveCell;

	public MatchInfo activeMatchInfo;

	public MatchInfo passiveMatchInfo;

	int _weight;

	/// <summary>
	/// Initializes a new instance of the <see cref="SwapablePair"/> class.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="activeCell">Active cell.</param>
	/// <param name="passiveCell">Passive cell.</param>
	/// <param name="active">Active.</param>
	/// <param name="passive">Passive.</param>
	public SwapablePair(SwapType type, CellModel activeCell, CellModel passiveCell, MatchInfo active = null, MatchInfo passive = null)
	{
		_activeCell = activeCell;
		_passiveCell = passiveCell;
		_type = type;

		activeMatchInfo = active;
		passiveMatchInfo = passive;

		// The weight reads _type and both match infos, so all of them must be assigned before this
		// call.
		_weight = CalculateWeight();
	}

	/// <summary>
	/// 两个cell交换类型
	/// </summary>
	/// <returns>The swap type.</returns>
	/// <param name="activeCell">Active cell.</param>
	/// <param name="passiveCell">Passive cell.</param>
	public static SwapType GetSwapType(CellModel activeCell, CellModel passiveCell)
	{
		if (activeCell == null || !activeCell.isSwappable || passiveCell == null || !passiveCell.isSwappable)
		{
			return SwapType.None;
		}

		// For two bombs the checks run in order and the first match wins; a pair that matches none
		// of them drops to the combo code below.
		if (activeCell.element.type == ElementType.Bomb && passiveCell.element.type == ElementType.Bomb)
		{
			if (activeCell.element.isCrossBomb && passiveCell.element.isCrossBomb)
			{
				return SwapType.Cross_Cross;
			}

			if ((activeCell.element.isCrossBomb && passiveCell.element.isSquareBomb) ||
				(passiveCell.element.isCrossBomb && activeCell.element.isSquareBomb))
			{
				return SwapType.Cross_Square;
			}

			if ((activeCell.element.isCrossBomb && passiveCell.element.isStripedBomb) ||
				(passiveCell.element.isCrossBomb && activeCell.element.isStripedBomb))
			{
				return SwapType.Cross_Striped;
			}

			if ((activeCell.element.isColorBomb && passiveCell.element.isCrossBomb) ||
				(passiveCell.element.isColorBomb && activeCell.element.isCrossBomb))
			{
				return SwapType.Color_Cross;
			}

			if (activeCell.element.isColorBomb && passiveCell.element.isColorBomb)
			{
				return SwapType.Color_Color;
			}

			if ((activeCell.element.isColorBomb && passiveCell.element.isStripedBomb) ||
				(passiveCell.element.isColorBomb && activeCell.element.isStripedBomb))
			{
				return SwapType.Color_Striped;
			}

			if ((activeCell.element.isColorBomb && passiveCell.element.isSquareBomb) ||
				(passiveCell.element.isColorBomb && activeCell.element.isSquareBomb))
			{
				return SwapType.Color_Square;
			}

			if (activeCell.element.isStripedBomb && passiveCell.element.isStripedBomb)
			{
				return SwapType.Striped_Striped;
			}

			if (activeCell.element.isSquareBomb && passiveCell.element.isSquareBomb)
			{
				return SwapType.Square_Square;
			}

			if ((activeCell.element.isSquareBomb && passiveCell.element.isStripedBomb) ||
				(activeCell.element.isStripedBomb && passiveCell.element.isSquareBomb))
			{
				return SwapType.Square_Striped;
			}
		}
		else if (activeCell.element.type == ElementType.Bomb || passiveCell.element.type == ElementType.Bomb)
		{
			// With any other HOP_TYPE, a bomb next to a normal element skips straight to the combo
			// code.
			if (GameConfig.HOP_TYPE == 0)
			{
				if (activeCell.element.isSquareBomb || passiveCell.element.isSquareBomb)
				{
					return SwapType.Square_Normal;
				}

				if (activeCell.element.isCrossBomb || passiveCell.element.isCrossBomb)
				{
					return SwapType.Cross_Normal;
				}

				if (activeCell.element.isStripedBomb || passiveCell.element.isStripedBomb)
				{
					return SwapType.Striped_Normal;
				}

				if ((activeCell.element.isColorBomb && passiveCell.element.isSwappableWithColorBomb()) ||
					(passiveCell.element.isColorBomb && activeCell.element.isSwappableWithColorBomb()))
				{
					return SwapType.Color;
				}
			}
		}

		int comboActive = (int)activeCell.element.combo;
		int comboPassive = (int)passiveCell.element.combo;

		int cMin = Mathf.Min(comboActive, comboPassive);
		int cMax = Mathf.Max(comboActive, comboPassive);

		// A combo of -1 on either side makes the pair unswappable.
		if (cMin == -1)
		{
			return SwapType.None;
		}

		if (cMin == 0)
		{
			// A plain element (combo 0) paired with combo 4 gives Normal, but paired with combo 32
			// or more gives None.
			if (cMax >= 32)
			{
				return SwapType.None;
			}
			return SwapType.Normal;
		}

		if (cMin == 2 && cMax < 32)
		{
			return SwapType.Normal;
		}

		// Packs both combos into one value, e.g. combos 4 and 8 give (8 << 1) + 4 = 20, which is
		// cast to SwapType.
		int code = (cMax << 1) + cMin;
		return (SwapType) code;
	}

	public SwapType type
	{
		get { return _type; }
	}

	public string id
	{
		get { return _id; }
	}

	public CellModel activeCell
	{
		get { return _activeCell; }
	}

	public CellModel passiveCell
	{
		get { return _passiveCell; }
	}

	public int weight
	{
		get { return _weight; }
	}

	/// <summary>
	/// Calculates the weight.
	/// </summary>
	/// <returns>The weight.</returns>
	private int CalculateWeight()
	{
		// Weight is built in decimal places: every non-None type contributes its enum value times
		// 10000, and Normal also adds each side's complex combo times 100 and each side's match
		// cell count. Example: a Normal swap whose active side has complex combo 4 and 3 matched
		// cells, and no passive side, weighs Normal * 10000 + 400 + 3.
		int weight = 0;
		// 0位：无效
		if (_type == SwapType.None)
		{
			weight = 0;
		}
		else if (_type == SwapType.Normal)
		{
			// 1-3位：交换对类型
			weight += (int)_type * 10000;

			// 10-12位：eliminator的复合杂质等级
			int sameCount = 0;

			if (activeMatchInfo != null)
			{
				ElementModel com = activeMatchInfo.complex;
				if (com != null)
				{
					weight += (int) com.combo * 100;
				}

				// 7-8位：eliminator中同色元素的个数
				weight += activeMatchInfo.matchCells.Count;

				sameCount++;
			}

			if (passiveMatchInfo != null)
			{
				// Adds 1000 only when the active side also had match info, so swaps that match on
				// both sides rank above one-sided ones.
				weight += sameCount * 1000;
				
				ElementModel com = passiveMatchInfo.complex;
				if (com != null)
				{
					weight += (int) com.combo * 100;
				}

				// 7-8位：eliminator中同色元素的个数
				weight += passiveMatchInfo.matchCells.Count;
			}
		}
		else
		{
			// 1-3位：交换对类型
			weight += (int)_type * 10000;
		}

		return weight;
	}

	public override string ToString()
	{
		// Reads both cells' elements, so both must be non-null.
		string a = "[" + _activeCell.element.color + "->" + _passiveCell.element.color + "]"; 
		string b = activeMatchInfo != null ? activeMatchInfo.ToString() : "null";
		string c = passiveMatchInfo != null ? passiveMatchInfo.ToString() : "null";
		return string.Format("[SwapablePair: type={0}, id={1}, {2}, aEliminator={3}, pEliminator={4}", _type, _id, a, b, c);
	}
}
