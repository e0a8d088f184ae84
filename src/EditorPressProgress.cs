/*
 * Shows a fill bar at a given screen point, sets how full it is, and hides it again; the instance
 * that most recently ran Awake is reachable through Current.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorPressProgress : MonoBehaviour {

    private static EditorPressProgress _current;
    public static EditorPressProgress Current
    {
        get
        {
            return _current;
        }
    }
    public Image bar;
    RectTransform rt;
    void Awake()
    {
        _current = this;
        rt = transform.GetComponent<RectTransform>();
        Hide();
    }

	void Start () {
	}
	

	void Update () {
	
	}

    public void Show(Vector2 screenPos)
    {
        // Screen pixels are divided by the canvas scale factor to get canvas units, so (300, 600)
        // at scale 2 becomes (150, 300).
        Vector2 pos = screenPos / bar.canvas.scaleFactor;
        rt.anchoredPosition = pos;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void UpdatePrograss(float progress)
    {
        bar.fillAmount = progress;
    }
}
