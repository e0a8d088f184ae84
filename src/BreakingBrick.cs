#region

using QuabeRex;

#endregion

using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Holds a conveyor's form; ChangeForm toggles between 0 and 1.
/// </summary>
public class ConveyorView : MonoBehaviour
{
    const int WIND_FLOW = 0;
    const int WATER_FLOW = 1;

    public int form;
    public Conveyor model;

    public void ChangeForm() {
        form = 1 - form;
    }
}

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

/// <summary>
/// Progress toward one collection target, empty until it is filled in.
/// </summary>
public class BookTargetData
{
    public bool beCollected;
    public ElementColor color;
    public int numRequire;
    public int numCollected;
    public ElementModel model;

    public BookTargetData()
    {
        beCollected = false;
        color = ElementColor.None;
        numRequire = 0;
        numCollected = 0;
    }
}
