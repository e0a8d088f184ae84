/*
 * Holds a conveyor model and a form value that ChangeForm flips between 0 and 1.
 */
#region

using QuabeRex;

#endregion

using UnityEngine;
using UnityEngine.Rendering;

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
