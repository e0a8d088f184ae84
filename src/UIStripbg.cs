/*
 * Mesh effect that writes each vertex's position, scaled by the strip size and wrapped into 0..1,
 * into the red and green channels of the vertex colour. Blue and alpha are kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStripbg : BaseMeshEffect
{
    public int stripWidth = -1;
    public int stripHeight = -1;
    public int stripOffsetX;
    public int stripOffsetY;
    [SerializeField]
    private RectTransform _trans;

    public override void ModifyMesh(VertexHelper vh)
    {
        // The strip is never smaller than the rect, so the default of -1 means the rect's own
        // width and height.
        float width = stripWidth < _trans.rect.width ? _trans.rect.width : stripWidth;
        float height = stripHeight < _trans.rect.height ? _trans.rect.height : stripHeight;

        UIVertex vertex;
        vertex = new UIVertex();
        for (int i = 0; i < vh.currentVertCount; ++i)
        {
            vh.PopulateUIVertex(ref vertex, i);
            // Precedence makes this x + (offset % width). With width 200 and no offset, x = -100
            // gives 0 and x = 150 gives 1.25, which wraps to 0.25.
            float fx = (vertex.position.x + stripOffsetX % width) / width + 0.5f;
            float fy = (vertex.position.y + stripOffsetY % height) / height + 0.5f;
            float repX = Mathf.Repeat(fx, 1);
            float repY = Mathf.Repeat(fy, 1);
            // The product is zero when fx is 0 or when it wraps to 0, so an exact 1.0 stays 1.0
            // instead of becoming 0.
            if (fx * repX != 0)
            {
                fx = repX;
            }
            if (fy * repY != 0)
            {
                fy =  repY;
            }
            vertex.color = new Color(fx, fy, vertex.color.b, vertex.color.a);
            vh.SetUIVertex(vertex, i);
        }
    }
}
