/*
 * Hides grid content outside the playable area using stencil values. A main quad the size of the
 * camera's grid follows the viewport centre and writes stencil 2, while hole quads write 0 over
 * runs of invalid cells. Masked materials get _MaskStencilRef 2 to match the main quad. Init must
 * run first, since it creates the material copies, the main quad and the camera subscriptions;
 * every move then re-centres the main quad and rebuilds the holes from FindHoleRects.
 * MaskGameObject and UnmaskGameObject swap sprite and Spine materials between the two variants,
 * caching Spine copies in static dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using Spine.Unity;

public class GridMask : MonoBehaviour
{
	/// <summary>
	/// Keyed by "GridMasked_" plus the original name and holds the shader-swapped copies. It is
	/// static, so every GridMask shares it.
	/// </summary>
	private static Dictionary<string, Material> spineMaskedMaterials = new Dictionary<string, Material> ();
	/// <summary>
	/// Keyed by the original Spine material name and holds that original, so UnmaskGameObject can
	/// restore it.
	/// </summary>
	private static Dictionary<string, Material> spineUnmaskedMaterials = new Dictionary<string, Material> ();

	private const int MASK_FLAG = 2;
	private const int MASK_HOLE_FLAG = 0;

	public const int MASK_FOAM = 14;
	public const int MASK_FOAM_PLUS = 15;

	public const int MASK_COLOR_LINE_OVER = 17;
	public const int MASK_COLOR_LINE_UNDER = 18;

	public Texture2D maskTexture;
	public Material maskMaterial;
	public Material maskedMaterial;
	public Material unmaskedMaterial;
	public Shader spineMaskedShader;
	public GridCamera gridCamera;

	private Material maskMainMaterial;
	private Material maskHoleMaterial;

	private GameObject maskMain;
	private List<GameObject> maskHoles;

	public void Init ()
	{
		maskedMaterial = Instantiate (maskedMaterial) as Material;
		maskedMaterial.SetFloat ("_MaskStencilRef", MASK_FLAG);
		maskedMaterial.name = "GridMaskedMaterial";

		maskMainMaterial = Instantiate (maskMaterial) as Material;
		maskMainMaterial.SetFloat ("_StencilRef", MASK_FLAG);
		maskMainMaterial.name = "GridMaskMainMaterial";

		maskHoleMaterial = Instantiate (maskMaterial) as Material;
		maskHoleMaterial.SetFloat ("_StencilRef", MASK_HOLE_FLAG);
		maskHoleMaterial.name = "GridMaskHoleMaterial";

		maskMain = CreateMask ("Main", maskMainMaterial);
		maskMain.transform.localScale = new Vector3 (
			LevelController.Current.level.currentGrid.cameraColCount,
			LevelController.Current.level.currentGrid.cameraRowCount,
			1f
		);
		maskMain.transform.SetParent (transform, false);

		maskHoles = new List<GameObject> ();

		gridCamera.MoveStartEvent += OnGridMoveStart;
		gridCamera.MovingEvent += OnGridMoving;
		gridCamera.MoveCompleteEvent += OnGridMoveComplete;
	}

	public void MaskGameObject (GameObject go)
	{
		SpriteRenderer[] sprites = go.GetComponentsInChildren<SpriteRenderer> ();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites [i].sharedMaterial = maskedMaterial;
		}

		SkeletonAnimation[] skelAnis = go.GetComponentsInChildren<SkeletonAnimation> ();
		for (int j = 0; j < skelAnis.Length; j++)
		{
			MeshRenderer skelRenderer = skelAnis [j].gameObject.GetComponent<MeshRenderer> ();
			Material[] mats = skelRenderer.sharedMaterials;
			for (int k = 0; k < mats.Length; k++)
			{
				Material mat = mats [k];

				if (mat == null)
				{
					continue;
				}

				// A material whose name is already a masked key is left alone, so masking an
				// object twice changes nothing.
				if (spineMaskedMaterials.ContainsKey (mat.name))
				{
					continue;
				}

				// The first time a name is seen, the material is cloned once with the masked
				// shader; later objects using the same name reuse that clone.
				if (!spineUnmaskedMaterials.ContainsKey (mat.name))
				{
					spineUnmaskedMaterials.Add (mat.name, mat);

					Material maskedMat = Instantiate (mat) as Material;
					maskedMat.shader = spineMaskedShader;
					maskedMat.SetFloat ("_MaskStencilRef", MASK_FLAG);
					maskedMat.name = "GridMasked_" + mat.name;
					spineMaskedMaterials.Add (maskedMat.name, maskedMat);

					mats [k] = maskedMat;
				}
				else
				{
					mats [k] = spineMaskedMaterials ["GridMasked_" + mat.name];
				}
			}
			// sharedMaterials hands back a copy of the array, so the edited array must be assigned
			// back.
			skelRenderer.sharedMaterials = mats;
		}
	}

	public void UnmaskGameObject (GameObject go)
	{
		SpriteRenderer[] sprites = go.GetComponentsInChildren<SpriteRenderer> ();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites [i].sharedMaterial = unmaskedMaterial;
		}

		SkeletonAnimation[] skelAnis = go.GetComponentsInChildren<SkeletonAnimation> ();
		for (int j = 0; j < skelAnis.Length; j++)
		{
			MeshRenderer skelRenderer = skelAnis [j].gameObject.GetComponent<MeshRenderer> ();
			Material[] mats = skelRenderer.sharedMaterials;
			for (int k = 0; k < mats.Length; k++)
			{
				Material mat = mats [k];

				if (mat == null)
				{
					continue;
				}

				if (spineUnmaskedMaterials.ContainsKey (mat.name))
				{
					continue;
				}

				if (!spineMaskedMaterials.ContainsKey (mat.name))
				{
					continue;
				}

				// Strips the prefix added by MaskGameObject to look up the original by its name.
				string umaskMatName = mat.name.Substring ("GridMasked_".Length);

				if (spineUnmaskedMaterials.ContainsKey (umaskMatName))
				{
					Material umaskedMat = spineUnmaskedMaterials [umaskMatName];
					mats [k] = umaskedMat;
				}
			}
			skelRenderer.sharedMaterials = mats;
		}
	}

	void OnGridMoveStart (Vector3 position)
	{

	}

	void OnGridMoving (Vector3 position)
	{
		UpdateMain ();
		UpdateHoles ();
	}

	void OnGridMoveComplete (Vector3 position)
	{
		UpdateMain ();
		UpdateHoles ();
	}

	void UpdateMain ()
	{
		GridViewport vp = GridCamera.current.viewport;
		maskMain.transform.SetPositionXY (
			vp.centerX,
			vp.centerY,
			true
		);
	}

	void UpdateHoles ()
	{
		List<Rect> holes = FindHoleRects ();

		int i = 0;
		for (; i < holes.Count; i++)
		{
			Rect hole = holes [i];

			// Hole objects are reused by index and created only when more holes are needed than
			// before; any left over are hidden below.
			if (maskHoles.Count <= i)
			{
				maskHoles.Add (CreateMask ("Hole" + i, maskHoleMaterial));
				maskHoles [i].transform.SetParent (this.transform, false);
			}

			// Hole rects carry their right and top edges in width and height, so the scale is
			// right minus left. Cells are centred on integer coordinates, so a hole from x 2 to 5
			// gets scale 3 and centre (5 + 2 - 1) / 2 = 3, the middle of cells 2 to 4.
			maskHoles [i].transform.localScale = new Vector3 (hole.width - hole.x, hole.height - hole.y, 1f);
			maskHoles [i].transform.localPosition = new Vector3 ((hole.width + hole.x - 1) * 0.5f, (hole.height + hole.y - 1) * 0.5f, -0.0001f);
			maskHoles [i].SetActive (true);
		}

		for (; i < maskHoles.Count; i++)
		{
			maskHoles [i].SetActive (false);
		}
	}

	List<Rect> FindHoleRects ()
	{
		const float tolerance = 0f;

		GridViewport vp = GridCamera.current.viewport;
		GridPosition start = vp.start;
		GridPosition end = vp.end;

		List<Rect> holes = new List<Rect> ();
		// Covers start up to but not including end, so the end row and end column are not scanned
		// here.
		bool[,] foundMap = new bool[end.row - start.row, end.col - start.col];

		for (int i = start.row; i < end.row; i++)
		{
			for (int j = start.col; j < end.col; j++)
			{
				if (foundMap [i - start.row, j - start.col])
				{
					continue;
				}

				if (!vp.IsCellValid (i, j))
				{
					// 碰到第一个没有被遮挡的格子
					Rect hole = new Rect (j, i, 1, 1);

					// 如果格子在这些位置出现了角，就表明移动的路线和这个角所在位置的对角被挡住了。
					// 如果格子可以移动到这个角 那么这个角所在位置的对角也可以移动到这个格子的相同角位置
					bool hitLeft = false;
					bool hitRight = false;
					bool hitTop = false;
					bool hitBottom = false;

					// If IsVisableAt holds for any diagonal, this invalid cell becomes a
					// single-cell hole. With tolerance at 0, its edges are not trimmed.
					if (vp.IsVisableAt (i, j, DirectionUtil.dirToV2 (Direction.LeftDown)))
					{
						hitLeft = true;
						hitBottom = true;
					}
					if (vp.IsVisableAt (i, j, DirectionUtil.dirToV2 (Direction.RightDown)))
					{
						hitBottom = true;
						hitRight = true;
					}
					if (vp.IsVisableAt (i, j, DirectionUtil.dirToV2 (Direction.LeftUp)))
					{
						hitTop = true;
						hitLeft = true;
					}
					if (vp.IsVisableAt (i, j, DirectionUtil.dirToV2 (Direction.RightUp)))
					{
						hitTop = true;
						hitRight = true;
					}
						
					if (hitLeft || hitTop || hitRight || hitBottom)
					{
						// 缩减小孔 切掉边角部分
						float realBottom = hole.y + (hitBottom ? tolerance : 0);
						float realTop = hole.y + hole.height - (hitTop ? tolerance : 0);
						float realLeft = hole.x + (hitLeft ? tolerance : 0);
						float realRight = hole.x + hole.width - (hitRight ? tolerance : 0);

						// Built as (left, bottom, right, top) to follow the
						// right/top-in-width/height layout that UpdateHoles reads.
						hole = new Rect (realLeft, realBottom, realRight, realTop);

						holes.Add (hole);

						foundMap [i - start.row, j - start.col] = true;

						continue;
					}

					// 到这里表示碰到了一个完整格子，且它不是角所在的位置
					// 寻找当前所有空格子的连通区域
					int span = 1;
					bool hitW = false;
					bool hitH = false;

					// Growth runs only along row i and column j. A square tries both directions;
					// otherwise the longer side keeps growing until it is blocked. Once both are
					// blocked, the shorter side drops to 1, so the hole is a one-cell-wide strip.
					// For example, with cells j to j+2 invalid and (i+1, j) valid, height stops at
					// 1, width reaches 3, and a 3 by 1 strip is kept.
					while (true)
					{
						if (hole.width == hole.height)
						{
							if ((j + span < end.col)
							    && !vp.IsCellValid (i, j + span) && !vp.HasVisableAngle (i, j + span)
							    && !foundMap [i - start.row, j - start.col + span])
							{
								hole.width++;
							}
							else
							{
								hitW = true;
							}
							if ((i + span < end.row)
							    && !vp.IsCellValid (i + span, j) && !vp.HasVisableAngle (i + span, j)
							    && !foundMap [i - start.row + span, j - start.col])
							{
								hole.height++;
							}
							else
							{
								hitH = true;
							}
						}
						else if (hole.width > hole.height)
						{
							if ((j + span < end.col)
							    && !vp.IsCellValid (i, j + span) && !vp.HasVisableAngle (i, j + span)
							    && !foundMap [i - start.row, j - start.col + span])
							{
								hole.width++;
							}
							else
							{
								hitW = true;
							}
						}
						else
						{
							if ((i + span < end.row)
							    && !vp.IsCellValid (i + span, j) && !vp.HasVisableAngle (i + span, j)
							    && !foundMap [i - start.row + span, j - start.col])
							{
								hole.height++;
							}
							else
							{
								hitH = true;
							}
						}

						if ((hitH && hitW))
						{
							if (hole.height >= hole.width)
							{
								hole.width = 1;
							}
							else
							{
								hole.height = 1;
							}
							break;
						}

						span++;
					}

					// Marks the covered cells so later positions in the scan skip them.
					for (int n = 0; n < hole.width; n++)
					{
						for (int m = 0; m < hole.height; m++)
						{
							foundMap [i - start.row + m, j - start.col + n] = true;
						}
					}

					// Converts to the right/top-edge form that UpdateHoles uses.
					hole.width = hole.x + hole.width;
					hole.height = hole.y + hole.height;
					holes.Add (hole);
				}
			}
		}

		return holes;
	}

	GameObject CreateMask (string name, Material material)
	{
		GameObject go = new GameObject (name);
		SpriteRenderer sr = go.AddComponent<SpriteRenderer> ();
		// Cuts a 100 by 100 pixel region at (3, 3) with a centred pivot. At Sprite.Create's
		// default of 100 pixels per unit this is one unit square, so localScale counts cells.
		Sprite sprite = Sprite.Create (maskTexture, new Rect (3, 3, 100, 100), new Vector2 (0.5f, 0.5f));
		sr.sprite = sprite;
		sr.sharedMaterial = material;
		return go;
	}

	/// <summary>
	/// With mask true, returns a stencil-writing copy of maskMaterial with _StencilRef set. With
	/// mask false, returns a copy of maskedMaterial with _MaskStencilRef set. The name records the
	/// reference value.
	/// </summary>
	public Material CreateSpriteMask (bool mask, int stencilRef)
	{
		Material mat;

		if (mask)
		{
			mat = Instantiate (maskMaterial) as Material;
			mat.SetFloat ("_StencilRef", stencilRef);
			mat.name = "MaskMat_" + stencilRef;
		}
		else
		{
			mat = Instantiate (maskedMaterial) as Material;
			mat.SetFloat ("_MaskStencilRef", stencilRef);
			mat.name = "MaskedMat_" + stencilRef;
		}

		return mat;
	}
}
