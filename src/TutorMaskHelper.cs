using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dimming layer of the tutorial overlay. The objects a tutorial points at are lifted into its
/// holder, above the dimming, until the holder is cleared, which puts them back where they were.
/// unmaskedObj says what was lifted last (the targets, the moves or something else).
/// </summary>
public class TutorMaskHelper : MonoBehaviour
{
    public Image maskedMain;
    public Transform maskHolder;
    public TOTUR_UNMASKED_OBJECT unmaskedObj = TOTUR_UNMASKED_OBJECT.Other;

    private List<Transform> _lifted = new List<Transform>();
    private List<Transform> _homes = new List<Transform>();
    private List<int> _siblingIndexes = new List<int>();

    public void SetMaskedMainAlpha(float alpha)
    {
        Color color = maskedMain.color;
        color.a = alpha;
        maskedMain.color = color;
    }

    public void Unmask(GameObject obj, TOTUR_UNMASKED_OBJECT kind)
    {
        Transform lifted = obj.transform;
        _lifted.Add(lifted);
        _homes.Add(lifted.parent);
        _siblingIndexes.Add(lifted.GetSiblingIndex());
        lifted.SetParent(maskHolder, true);
        unmaskedObj = kind;
    }

    public void ClearMaskHolder()
    {
        for (int i = _lifted.Count - 1; i >= 0; i--)
        {
            if (_lifted[i] != null)
            {
                _lifted[i].SetParent(_homes[i], true);
                _lifted[i].SetSiblingIndex(_siblingIndexes[i]);
            }
        }
        _lifted.Clear();
        _homes.Clear();
        _siblingIndexes.Clear();
        unmaskedObj = TOTUR_UNMASKED_OBJECT.Other;
    }
}
