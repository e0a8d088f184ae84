/*
 * Once per second of unscaled time, scans every UI Text in the scene and makes any text whose
 * content does not fit its rect fully transparent, so overflowing translations show up on screen.
 * For best-fit texts the check is done at the minimum font size, and the best-fit settings and
 * size are then put back.
 */
using UnityEngine;
using UnityEngine.UI;


class CheckLangConfig : MonoBehaviour {
    float checkMultiLangAutoGapTime = 1;
    public void Update() {
        // Unscaled time keeps the check running while timeScale is zero.
        checkMultiLangAutoGapTime -= Time.unscaledDeltaTime;
        if (checkMultiLangAutoGapTime < 0) {
            checkMultiLangAutoGapTime = 1;
            var allTexts = GameObject.FindObjectsOfType<Text>();
            foreach (var t in allTexts) {
                if (t.resizeTextForBestFit) {
                    int oldValue = t.fontSize;
                    int minValue = t.resizeTextMinSize;
                    int maxValue = t.resizeTextMaxSize;
                    t.resizeTextForBestFit = false;
                    // Measuring at resizeTextMinSize tests the smallest size best fit could reach;
                    // if even that overflows, the text cannot fit.
                    t.fontSize = t.resizeTextMinSize;
                    RectTransform trans = t.GetComponent<RectTransform>();
                    if (t.preferredHeight > trans.rect.size.y || t.preferredWidth > trans.rect.size.x) {
                        // The color is not put back later, so a flagged text stays invisible.
                        t.color = new Color(0, 0, 0, 0);
                    }
                    t.resizeTextForBestFit = true;
                    t.resizeTextMinSize = minValue;
                    t.resizeTextMaxSize = maxValue;
                    t.fontSize = oldValue;
                }
                else {
                    RectTransform trans = t.GetComponent<RectTransform>();
                    if (t.preferredHeight > trans.rect.size.y || t.preferredWidth > trans.rect.size.x) {
                        t.color = new Color(0, 0, 0, 0);
                    }
                }
            }
        }
    }
}
