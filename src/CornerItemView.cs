/*
 * Pairs a corner id with a GameObject; both are set once by the constructor.
 */
using UnityEngine;

public class CornerItemView
{
    public GameObject itemView;
    public int id;

    public CornerItemView(int id, GameObject obj)
    {
        this.id = id;
        itemView = obj;
    }
}
