/*
 * Fades a full-screen Image's alpha along a curve, then destroys its object after changeTime
 * seconds. It only runs after the menu scene; otherwise it destroys itself in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenFadeIn : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve _curve;

    private Image _image;

    float passedTime = 0f; // for fade in/out
    private Color _initColor;

    [SerializeField]
    private float changeTime = 0.8f;

    void Awake()
    {

        if (GameManager.Instance.LastSceneType != SceneType.Menu)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _image = GetComponent<Image>();
            _initColor = _image.color;
        }
    }

    void Update()
    {
        passedTime += Time.deltaTime;
        // Alpha is the curve's value at the elapsed time, for example curve(0.4) at 0.4 s; RGB
        // stays as read in Awake.
        _initColor.a = _curve.Evaluate(passedTime);
        _image.color = _initColor;
        if (passedTime >= changeTime)
        {
            Destroy(this.gameObject);
        }
    }
}
