// Stand-in for Unity's DrivenTransformProperties: flags naming the RectTransform values a layout drives.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties
    {
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192
    }
}
