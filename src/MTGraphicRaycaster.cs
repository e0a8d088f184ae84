using UnityEngine.UI;

/// <summary>
/// The raycaster that UIManager puts on each UI layer's own canvas (and the loading overlay on
/// its), so touches are tested against that layer's graphics in its sorting order.
/// </summary>
public class MTGraphicRaycaster : GraphicRaycaster
{
}
