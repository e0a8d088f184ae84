/*
 * Places a speech-bubble arrow on the top or bottom edge of a background image. It follows the
 * given direction horizontally within the edge margins and mirrors itself by negative scale to
 * point that way.
 */
using UnityEngine;

public class SpeechBubbleArrow : MonoBehaviour
{

    #region Attributes and variables

    [SerializeField, Tooltip("Arrow's position is related to Relative Point on this image.")]
    RectTransform _backgroundImage;

    [SerializeField, Tooltip("Offset add to Relative Point.")]
    Vector2 _offset;

    RectTransform rectTransform;

    // Last input direction check.
    Vector2 lastDirection = Vector2.zero;

    #endregion

    #region Functions

    void Awake()
    {
        rectTransform = transform.GetComponent<RectTransform>();
    }

    public void UpdateViews(Vector2 dirction)
    {
        // If input direction isn't change, return.
        if (Mathf.Abs(dirction.x - lastDirection.x) < 1 &&
            Mathf.Abs(dirction.y - lastDirection.y) < 1)
            return;
        // lastDirection changes only when the 1-unit threshold is passed. Small drifts therefore
        // add up until they trigger, and a first call with a zero direction is skipped.
        lastDirection = dirction;

        Vector2 position = Vector2.zero;
        Vector2 flip = Vector2.one;
        
        // The direction's x is measured from the background's centre. With width 200 and x -30 the
        // arrow sits at 70, clamped to the range from _offset.x to 200 minus _offset.x.
        position.x = dirction.x + _backgroundImage.sizeDelta.x / 2;
        if (position.x < _offset.x)
            position.x = _offset.x;
        else if (position.x > _backgroundImage.sizeDelta.x - _offset.x)
            position.x = _backgroundImage.sizeDelta.x - _offset.x;
        
        // A positive y puts the arrow on the top edge, flipped upside down; otherwise it sits on
        // the bottom edge.
        if (dirction.y > 0)
        {
            position.y = _backgroundImage.sizeDelta.y - _offset.y;
            flip.y = -1;
        }
        else
            position.y = _offset.y;

        // A positive x mirrors the arrow horizontally.
        if (dirction.x > 0)
            flip.x = -1;

        rectTransform.anchoredPosition = _backgroundImage.anchoredPosition + position;
        rectTransform.localScale = new Vector3(flip.x, flip.y, 1);
    }
    #endregion
}
