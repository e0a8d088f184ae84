/*
 * Adds a ModalOverlay and a Canvas that overrides sorting onto the "UILoading" layer, plus its own
 * MTGraphicRaycaster.
 */
using UnityEngine;
using QuabeRex.UI;

public class UILoadingOverlay : MonoBehaviour
{
    ModalOverlay _overlay;

    void Awake()
    {
        _overlay = gameObject.AddComponent<ModalOverlay>();

        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "UILoading";
        gameObject.AddComponent<MTGraphicRaycaster>();
    }
}
