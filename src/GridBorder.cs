/*
 * Draws border pieces along the edge of the valid cells in the current grid viewport, redrawing on
 * every grid camera move. Draw returns the previous pieces to the GridBorderNode pool. It then
 * visits each cell corner in the viewport, builds a four-bit type from the validity of the four
 * cells around that corner, and places a pooled node wherever the corner is neither fully inside
 * nor fully outside. Fractional viewport offsets crop the texture slices of the outer two columns
 * and rows. When a move completes, the last set of pieces is flagged stable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GridBorder : MonoBehaviour
{
	/// <summary>
	/// Stencil reference values written into the border materials' _MaskStencilRef.
	/// </summary>
	public const int MASK_FIXED = 2;
	public const int MASK_DYNAMIC = 0;

	public Texture2D borderTexture;
	public Material borderMaterial;
	public Material borderMaterialDefault;
	public GridCamera gridCamera;

	public Rect borderRange;

	public bool calculateFixedBorders = true;

	/// <summary>
	/// Holds the nodes placed by the last Draw; it is emptied back into the pool at the start of
	/// the next Draw.
	/// </summary>
	private Stack<GridBorderNode> _activeNodes;

	void Awake ()
	{
		// Works on copies, so setting the stencil ref and the name leaves the assigned material
		// assets unchanged.
		borderMaterial = Instantiate (borderMaterial) as Material;
		borderMaterial.name = "GridBorderMaterial";
		borderMaterial.SetFloat ("_MaskStencilRef", MASK_DYNAMIC);

		borderMaterialDefault = Instantiate (borderMaterialDefault) as Material;
		borderMaterialDefault.name = "GridBorderMaterialDefault";
		borderMaterialDefault.SetFloat ("_MaskStencilRef", MASK_DYNAMIC); // 其实应该是MASK_FIXED 但是没有这个渲染层级，所以只能当做MASK_DYNAMIC处理

		// Both materials are handed to GridBorderNode through static fields, so every node shares
		// them.
		GridBorderNode.s_stableMaterial = borderMaterialDefault;
		GridBorderNode.s_unstableMaterial = borderMaterial;

		_activeNodes = new Stack<GridBorderNode> ();

		gridCamera.MovingEvent += OnGridMoving;
		gridCamera.MoveCompleteEvent += OnGridMoveDone;

		ClearBorderRange ();
	}

	void OnDestroy ()
	{
		// The node pool is static, so it is emptied when this component is destroyed.
		GridBorderNode.ClearPool ();
	}

	void OnGridMoving (Vector3 position)
	{
		Draw ();
	}

	void OnGridMoveDone (Vector3 position)
	{
		Draw ();
		// Only nodes from the final Draw of the move end up stable, because Draw sets the flag
		// back to false on every node it places.
		foreach (var node in _activeNodes)
		{
			node.isStable = true;
		}
	}

	void Draw ()
	{
		ClearBorderRange ();

		GridViewport vp = GridCamera.current.viewport;
		Vector3 position = new Vector3 ();

		int rowSpan = vp.totalSize.rowSpan;
		int colSpan = vp.totalSize.colSpan;

		int viewportStartRow = vp.start.row;
		int viewportEndRow = vp.end.row;

		int viewportStartCol = vp.start.col;
		int viewportEndCol = vp.end.col;

		Rect texRange = new Rect ();

		// 计算靠近左侧和右侧边界需要偏移、裁剪的分界点
		float offsetX = 0; // 左右偏移

		float totalHW = 0; // 整体截取
		float partHW = 0; // 偏移区域中截取
		float partHW2 = 0; // 偏移区域中延续原区域的截取
		float tailHW = 0;
		float tailHW2 = 0;

		float offsetY = 0; // 上下偏移

		float totalVW = 0; // 整体截取
		float partVW = 0; // 偏移区域中截取
		float partVW2 = 0; // 偏移区域中延续原区域的截取
		float tailVW = 0;
		float tailVW2 = 0;

		// C# % keeps the sign, so 2.7 gives 0.7 and -0.3 stays -0.3. For 0.7: totalHW is 0.5,
		// partHW is 0.2 and partHW2 is 0.3, then tailHW is 0.3 and tailHW2 is 0. For -0.3, only
		// partHW2 = 0.3 is set and offsetX becomes 0.
		offsetX = vp.offsetX % 1;
		if (offsetX != 0) // 滑动步长不整体
		{
			if (offsetX > 0)
			{
				totalHW = (offsetX < 0.5f) ? offsetX : (0.5f);
				partHW = offsetX - 0.5f;
				if (partHW < 0)
				{
					partHW = 0;
				}

				partHW2 = 1 - offsetX;
			}
			else
			{
				partHW2 = -offsetX;
				offsetX = 0;
			}

			// A viewport end column outside 0..colSpan gets no crop on the trailing side.
			if (viewportEndCol < 0 || viewportEndCol > colSpan)
			{
				partHW2 = 0;
			}

			if (partHW2 > 0) // 滑动后还有偏移
			{
				tailHW = (partHW2 < 0.5f) ? partHW2 : (0.5f);
				tailHW2 = partHW2 - 0.5f;
				if (tailHW2 < 0)
				{
					tailHW2 = 0;
				}
			}
		}

		// 计算上下侧的边界需要偏移、裁剪的分界点
		offsetY = vp.offsetY % 1;
		if (offsetY != 0)
		{
			if (offsetY > 0)
			{
				totalVW = (offsetY < 0.5f) ? offsetY : (0.5f);
				partVW = offsetY - 0.5f;
				if (partVW < 0)
				{
					partVW = 0;
				}
				partVW2 = 1 - offsetY;
			}
			else
			{
				partVW2 = -offsetY;
				offsetY = 0;
			}

			if (viewportEndRow < 0 || viewportEndRow > rowSpan)
			{
				partVW2 = 0;
			}

			if (partVW2 > 0)
			{
				tailVW = (partVW2 < 0.5f) ? partVW2 : (0.5f);
				tailVW2 = partVW2 - 0.5f;
				if (tailVW2 < 0)
				{
					tailVW2 = 0;
				}
			}
		}

		// Every node from the previous Draw is released before new ones are taken, so each call
		// rebuilds all pieces.
		while (_activeNodes.Count > 0)
		{
			GridBorderNode.PutNode (_activeNodes.Pop ());
		}

		for (int row = viewportStartRow; row <= viewportEndRow; row++)
		{
			for (int col = viewportStartCol; col <= viewportEndCol; col++)
			{
				// Corner (row, col) touches rows row-1 and row and columns col-1 and col. The
				// loops run one past the last cell, and the bounds tests keep lookups inside
				// 0..rowSpan-1 and 0..colSpan-1.
				int left = (col > 0 && row < rowSpan && vp.IsCellValid (row, col - 1)) ? 1 : 0;
				int topLeft = (col > 0 && row > 0 && vp.IsCellValid (row - 1, col - 1)) ? 1 : 0;
				int right = (col < colSpan && row < rowSpan && vp.IsCellValid (row, col)) ? 1 : 0;
				int topRight = (col < colSpan && row > 0 && vp.IsCellValid (row - 1, col)) ? 1 : 0;
				// The bits are left 1, right 2, top-left 4 and top-right 8, so a corner with only
				// its right cell valid gives 2. Type 0 (no valid cell) and 15 (all four valid)
				// need no border.
				int type = (left + (right << 1) + (topLeft << 2) + (topRight << 3));

				if (type != 0 && type != 15)
				{
					GridBorderNode node = GridBorderNode.GetNode (type, borderTexture, borderMaterial, borderMaterialDefault);
					_activeNodes.Push (node);

					node.isStable = false;

					GameObject go = node.gameObject;
					go.name = "B" + row + "_" + col + ":" + type;
					// Each node sits on the corner between cells, half a unit below and to the
					// left of cell (row, col).
					position.x = col - 0.5f;
					position.y = row - 0.5f;

					// The default slice is 100 pixels square in UV units. The branches below trim
					// fractions of it for the first two and last two columns and rows.
					texRange.Set (0, 0, 100f / borderTexture.width, 100f / borderTexture.height);
					if (col == viewportStartCol)
					{
						if (totalHW > 0)
						{
							// For example, a totalHW of 0.5 halves the slice width and shifts the
							// node right by offsetX.
							texRange.width -= totalHW * texRange.width;
							position.x += offsetX;
						}
					}
					else if (col == viewportStartCol + 1)
					{
						if (partHW > 0)
						{
							texRange.x = partHW * texRange.width;
							texRange.width -= texRange.x;
						}
					}
					else if (col == viewportEndCol - 1)
					{
						if (tailHW2 > 0)
						{
							texRange.width -= tailHW2 * texRange.width;
						}
					}
					else if (col == viewportEndCol)
					{
						if (tailHW > 0)
						{
							texRange.x = tailHW * texRange.width;
							texRange.width -= texRange.x;
							position.x -= partHW2;
						}
					}

					if (row == viewportStartRow)
					{
						if (totalVW > 0)
						{
							texRange.height -= totalVW * texRange.height;
							position.y += offsetY;
						}
					}
					else if (row == viewportStartRow + 1)
					{
						if (partVW > 0)
						{
							texRange.y = partVW * texRange.height;
							texRange.height -= texRange.y;
						}
					}
					else if (row == viewportEndRow - 1)
					{
						if (tailVW2 > 0)
						{
							texRange.height -= tailVW2 * texRange.height;
						}
					}
					else if (row == viewportEndRow)
					{
						if (tailVW > 0)
						{
							texRange.y = tailVW * texRange.height;
							texRange.height -= texRange.y;
							position.y -= partVW2;
						}
					}

					node.clipRect = texRange;
					go.transform.SetParent (this.transform, false);
					go.transform.localPosition = position;
					go.SetActive (true);

					// Uses the world position, so borderRange is in world space, not this object's
					// local space.
					RefreshBorderRange (new Vector2 (go.transform.position.x, go.transform.position.y));
				}
			}
		}
	}

	void ClearBorderRange ()
	{
		// Min starts high and max starts low so the first node position replaces them.
		float minVal = int.MaxValue;
		borderRange.yMin = borderRange.xMin = minVal;
		float maxVal = -int.MaxValue;
		borderRange.yMax = borderRange.xMax = maxVal;
	}

	void RefreshBorderRange (Vector2 nodePos)
	{
		// borderRange 在这里只是用来计算中心点位置的，并没有表示真正的边界
		if (nodePos.x < borderRange.xMin)
		{
			borderRange.xMin = nodePos.x;
		}
		else if (nodePos.x > borderRange.xMax)
		{
			borderRange.xMax = nodePos.x;
		}

		if (nodePos.y < borderRange.yMin)
		{
			borderRange.yMin = nodePos.y;
		}
		else if (nodePos.y > borderRange.yMax)
		{
			borderRange.yMax = nodePos.y;
		}
	}
}
