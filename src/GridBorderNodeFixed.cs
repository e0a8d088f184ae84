/*
 * Pools sprite nodes that each show one 100x100 cell of a 4x4 texture atlas, keyed by asset id 0
 * to 15. GetNode reuses a pooled node for the id or builds one, and PutNode hides, unparents and
 * stacks it again. Offsets and clip rect reach the shader through a per-renderer
 * MaterialPropertyBlock rather than by changing materials. isStable switches to one of two static
 * materials; only the unstable one receives the stored texture offset.
 */
using System.Collections;
#region

using System.Collections.Generic;
using System.IO;
using QuabeRex;

#endregion

using UnityEngine;
using UnityEngine.Rendering;

public class GridBorderNodeFixed
{
    public static Material s_stableMaterial;
    public static Material s_unstableMaterial;
    /// <summary>
    /// Filled with exactly 16 stacks, keys 0 to 15; an id outside that range fails with
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, Stack<GridBorderNodeFixed>> pool;

    static GridBorderNodeFixed()
    {
        pool = new Dictionary<int, Stack<GridBorderNodeFixed>>();
        for (int i = 0; i < 16; i++)
        {
            pool.Add(i, new Stack<GridBorderNodeFixed>());
        }
    }

    private int _assetId;
    private GameObject _go;
    private SpriteRenderer _sr;
    private MaterialPropertyBlock _mpb;
    private Vector2 _textureOffset;
    private Rect _clipRect;

    private bool _isStable;

    public int assetId
    {
        get { return _assetId; }
    }

    public GameObject gameObject
    {
        get { return _go; }
    }

    public Vector2 textureOffset
    {
        get { return _textureOffset; }
        set
        {
            _textureOffset = value;
            _mpb.SetFloat("_TextureX", _textureOffset.x);
            _mpb.SetFloat("_TextureY", _textureOffset.y);
            // Pushes the edited block to this renderer only; other nodes sharing the material keep
            // their values.
            _sr.SetPropertyBlock(_mpb);
        }
    }

    public Rect clipRect
    {
        get { return _clipRect; }
        set
        {
            _clipRect = value;
            _mpb.SetFloat("_ClipRectX", _clipRect.x);
            _mpb.SetFloat("_ClipRectY", _clipRect.y);
            _mpb.SetFloat("_ClipRectW", _clipRect.width);
            _mpb.SetFloat("_ClipRectH", _clipRect.height);
            _sr.SetPropertyBlock(_mpb);
        }
    }

    public bool isStable
    {
        set
        {
            // A new node has _isStable false, so the first assignment of false changes nothing.
            if (_isStable == value) return;
            _isStable = value;
            if (_isStable)
            {
                _sr.sharedMaterial = s_stableMaterial;
                // Refreshes _mpb from the renderer before overwriting only the two offset values.
                _sr.GetPropertyBlock(_mpb);
                _mpb.SetFloat("_TextureX", 0);
                _mpb.SetFloat("_TextureY", 0);
                _sr.SetPropertyBlock(_mpb);
            }
            else
            {
                _sr.sharedMaterial = s_unstableMaterial;
                _sr.GetPropertyBlock(_mpb);
                // Reassigning the saved offset through the setter writes it into the block again
                // after the zeroing in the stable branch.
                textureOffset = _textureOffset;
            }
        }
    }

    public GridBorderNodeFixed(int assetId, Texture2D texture, Material material, Material materialFixed)
    {
        _assetId = assetId;
        _go = new GameObject();
        Rect spriteRect = new Rect(0, 0, 100, 100);
        // Integer division and remainder pick the cell: id 9 gives x = 3 + 2*104 = 211 and y = 3 +
        // 1*104 = 107.
        spriteRect.x = 3 + _assetId / 4 * 104;
        spriteRect.y = 3 + _assetId % 4 * 104;
        Sprite sprite = Sprite.Create(texture, spriteRect, new Vector2(0.5f,0.5f), 100);
        _sr = _go.AddComponent<SpriteRenderer>();
        _sr.sharedMaterial = material;
        _sr.sprite = sprite;
        _mpb = new MaterialPropertyBlock();
        _sr.GetPropertyBlock(_mpb);
        // Offset in 0..1 texture space, e.g. 211 / 1024 ≈ 0.206 on a 1024-wide atlas.
        textureOffset = new Vector2(spriteRect.x / texture.width, spriteRect.y / texture.height);

        float scale = 1.01f;
        // Enlarges the 1-unit sprite (100 px at 100 px per unit) by 1%, so adjacent nodes slightly
        // overlap.
        _go.transform.localScale = new Vector3(scale, scale, 1);
    }




    /// <summary>
    /// Nodes from the pool keep their previous state and stay inactive until the caller activates
    /// them; the material arguments are used only when a node has to be built.
    /// </summary>
    public static GridBorderNodeFixed GetNode(int assetId, Texture2D texture, Material material, Material materialFixed)
    {
        if (pool[assetId].Count > 0)
        {
            return pool[assetId].Pop();
        }
        else
        {
            return new GridBorderNodeFixed(assetId, texture, material, materialFixed);
        }
    }

    public static void ClearPool()
    {
        // Clears references only; pooled GameObjects stay in the scene.
        for (int i = 0; i < 16; i++)
        {
            pool[i].Clear();
        }
    }

    public static void PutNode(GridBorderNodeFixed node)
    {
        GameObject go = node.gameObject;
        go.SetActive(false);
        go.transform.SetParent(null, false);
        // Labels the node with its id and the stack depth before the push, e.g. "Pool3:0" for the
        // first node of id 3.
        go.name = "Pool" + node.assetId + ":" + pool[node.assetId].Count;
        pool[node.assetId].Push(node);
    }
}
