// Stand-in for the popup prefab files that PopupPanelManager loads.
using UnityEngine;
using static GameScenes;

public static class PopupContent {
    public static void Declare() {
    }
}
