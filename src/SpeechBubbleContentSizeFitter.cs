using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Resizes a UI.Graphic to fit the size of its content.
/// The size can be made to fit either the minimum size or the preferred size of the content as provided by an ILayoutElement component.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
[RequireComponent(typeof(RectTransform))]
public class SpeechBubbleContentSizeFitter : UIBehaviour, ILayoutSelfController
{
    /// <summary>
    /// Content size fitter that narrows the bubble to its text's real width.
    /// </summary>
    public enum FitMode
    {
        Unconstrained,
        MinSize,
        PreferredSize,
    }

    [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;

    /// <summary>
    /// The fit mode to use to determine the width.
    /// </summary>
    public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; SetDirty(); } }

    [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

    /// <summary>
    /// The fit mode to use to determine the height.
    /// </summary>
    public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; SetDirty(); } }

    [System.NonSerialized] private RectTransform m_Rect;
    private DrivenRectTransformTracker m_Tracker;

    LayoutGroup m_LayoutGroup;
    Text m_Text;

    protected SpeechBubbleContentSizeFitter()
    {
    }

    private RectTransform rectTransform
    {
        get
        {
            if (m_Rect == null)
                m_Rect = GetComponent<RectTransform>();

            return m_Rect;
        }
    }

    protected override void OnEnable()
    {
        m_LayoutGroup = GetComponent<LayoutGroup>();
        m_Text = GetComponentInChildren<Text>();
        SetDirty();
    }

    protected override void OnDisable()
    {
        m_Tracker.Clear();
    }

    private void HandleSelfFittingAlongAxis(int axis)
    {
        FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);
        if (fitting == FitMode.Unconstrained)
        {
            return;
        }

        // Drives size and position on this axis so the inspector shows them as controlled.
        m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY)
												 | (axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY));

        // Set size and position to match the preferred size of the alert's Text child object
        // Ignore preferred width from Text generation.
        // Calculate from multi-line texts.
        Vector2 anchorMax = rectTransform.anchorMax;
        // Collapsing the anchors on this axis makes sizeDelta the full size.
        anchorMax[axis] = rectTransform.anchorMin[axis];
        rectTransform.anchorMax = anchorMax;
        Vector2 sizeDelta = rectTransform.sizeDelta;
        if (fitting == FitMode.MinSize)
        {
            sizeDelta[axis] = LayoutUtility.GetMinSize(m_Rect, axis);
        }
        else
        {
            sizeDelta[axis] = LayoutUtility.GetPreferredSize(m_Rect, axis);
            
            // Ignore large lengths in one title.
            // +1 is for one white space between words.
            float prefferedWidth = GetTextPreferredWidth() + 1;
            // Shrinks only; the preferred width can be wider than the text for long single-word
            // lines.
            if (prefferedWidth < LayoutUtility.GetPreferredSize(m_Rect, 0))
                sizeDelta[0] = prefferedWidth;
        }
        rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Calculates the Horizontal layout of the RectTransform
    /// </summary>
    public void SetLayoutHorizontal()
    {
        // Only the horizontal pass clears the tracker, since it runs before the vertical one.
        m_Tracker.Clear();
        HandleSelfFittingAlongAxis(0);
    }

    /// <summary>
    /// Calculates the vertical layout of the RectTransform
    /// </summary>
    public void SetLayoutVertical()
    {
        HandleSelfFittingAlongAxis(1);
    }

    protected void SetDirty()
    {
        // Inactive objects skip the rebuild; OnEnable marks it again.
        if (!IsActive())
            return;

        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
    }
    
    float GetTextPreferredWidth()
    {
        TextGenerator generator = new TextGenerator();
        // Uses the text's current rect, so the measurement follows the width before fitting.
        TextGenerationSettings settings = m_Text.GetGenerationSettings(m_Text.rectTransform.rect.size);

        // Requires a LayoutGroup on this object; without one this throws.
        float prefferedWidth = m_LayoutGroup.padding.left + m_LayoutGroup.padding.right;
        prefferedWidth += generator.GetPreferredWidth(m_Text.text, settings);
        return prefferedWidth;
    }
}
