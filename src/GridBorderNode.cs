/*
 * Hands out pooled sprite nodes, each showing one 100x100 cell of a texture atlas laid out as a
 * 4x4 grid. GetNode pops a node from the stack for its asset id, or builds a new one. PutNode
 * deactivates a node, detaches it and pushes it back. All per-node shader values (texture offset,
 * clip rect) go through one MaterialPropertyBlock per renderer, so the shared materials stay
 * unchanged. isStable swaps between the two static materials and decides whether the stored offset
 * reaches the shader.
 */
using System.Collections;
#region

using System.Collections.Generic;
using System.IO;
using QuabeRex;

#endregion

using UnityEngine;
using UnityEngine.Rendering;

public class GridBorderNode
{
    public static Material s_stableMaterial;
    public static Material s_unstableMaterial;
    /// <summary>
    /// One stack per asset id, keys 0 to 15 only; any other id throws KeyNotFoundException in
    /// GetNode and PutNode.
    /// </summary>
    private static Dictionary<int, Stack<GridBorderNode>> pool;

    static GridBorderNode()
    {
        pool = new Dictionary<int, Stack<GridBorderNode>>();
        for (int i = 0; i < 16; i++)
        {
            pool.Add(i, new Stack<GridBorderNode>());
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
            // The block must be reapplied after each change, because the renderer keeps its own
            // copy of the values.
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
            // _isStable starts false, so setting false on a fresh node returns here and keeps the
            // construction material.
            if (_isStable == value) return;
            _isStable = value;
            if (_isStable)
            {
                _sr.sharedMaterial = s_stableMaterial;
                // Reloads the block from the renderer before editing it, so values such as the
                // clip rect are kept.
                _sr.GetPropertyBlock(_mpb);
                // The stable material gets zero offsets, but _textureOffset is left untouched so
                // the unstable branch can restore it.
                _mpb.SetFloat("_TextureX", 0);
                _mpb.SetFloat("_TextureY", 0);
                _sr.SetPropertyBlock(_mpb);
            }
            else
            {
                _sr.sharedMaterial = s_unstableMaterial;
                _sr.GetPropertyBlock(_mpb);

                textureOffset = _textureOffset;
            }
        }
    }

    public GridBorderNode(int assetId, Texture2D texture, Material material, Material materialDefault)
    {
        _assetId = assetId;
        _go = new GameObject();
        Rect spriteRect = new Rect(0, 0, 100, 100);
        // Column is id / 4 and row is id % 4 (integer maths), with a 104-pixel stride and a
        // 3-pixel margin: id 6 gives x = 3 + 1*104 = 107 and y = 3 + 2*104 = 211.
        spriteRect.x = 3 + _assetId / 4 * 104;
        spriteRect.y = 3 + _assetId % 4 * 104;
        Sprite sprite = Sprite.Create(texture, spriteRect, new Vector2(0.5f,0.5f), 100);
        _sr = _go.AddComponent<SpriteRenderer>();
        _sr.sprite = sprite;
        _sr.sharedMaterial = material;
        _mpb = new MaterialPropertyBlock();
        _sr.GetPropertyBlock(_mpb);
        // spriteRect.x is a float, so this is a float division giving a 0..1 offset, e.g. 107 /
        // 512 ≈ 0.209 for a 512-wide texture.
        textureOffset = new Vector2(spriteRect.x / texture.width, spriteRect.y / texture.height);

        // 100 pixels at 100 pixels per unit makes a 1-unit sprite, so the 1.01 scale lets
        // neighbouring nodes overlap by a sliver.
        float scale = 1.01f;
        _go.transform.localScale = new Vector3(scale, scale, 1);
    }




    /// <summary>
    /// A reused node comes back exactly as PutNode left it: inactive, unparented, and with its old
    /// material and offsets; the texture and material arguments only matter when a new node is
    /// built.
    /// </summary>
    public static GridBorderNode GetNode(int assetId, Texture2D texture, Material material, Material materialDefault)
    {
        if (pool[assetId].Count > 0)
        {
            return pool[assetId].Pop();
        }
        else
        {
            return new GridBorderNode(assetId, texture, material, materialDefault);
        }
    }

    public static void ClearPool()
    {
        // Only forgets the pooled nodes; their GameObjects are not destroyed here.
        for (int i = 0; i < 16; i++)
        {
            pool[i].Clear();
        }
    }

    public static void PutNode(GridBorderNode node)
    {
        GameObject go = node.gameObject;
        go.SetActive(false);
        go.transform.SetParent(null, false);
        // The count is read before the push, so the third node returned for id 5 is named
        // "Pool5:2".
        go.name = "Pool" + node.assetId + ":" + pool[node.assetId].Count;
        pool[node.assetId].Push(node);
    }
}
