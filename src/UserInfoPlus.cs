/*
 * Hides this image on every enable, then fades it in. For _hideTime (0.5 s) it stays transparent
 * and ignores clicks. It then raises alpha over _fadeInTime (0.25 s), and finally becomes opaque
 * and clickable together with the content image.
 */
using UnityEngine;

public class UserInfoPlus : MonoBehaviour {
    [SerializeField]
    private UnityEngine.UI.Image _contentImg;

    private UnityEngine.UI.Image _image;

    private float _enableTime;

    private float _hideTime = 0.5f;

    private float _fadeInTime = 0.25f;

    enum State {
        Hided,
        FadingIn,
        Showing,
    }

    private State _state;
    void OnEnable()
    {
        if(_image == null)
        {
            _image = GetComponent<UnityEngine.UI.Image>();
        }
        // Reset on every enable, so reopening the panel restarts the delay and the fade.
        _enableTime = 0;
        _image.color = new Color(1, 1, 1, 0);
        _state = State.Hided;
        _image.raycastTarget = false;
        _contentImg.raycastTarget = false;

    }

    void Update()
    {
        _enableTime += Time.deltaTime;
        switch (_state)
        {
            case State.Hided:
                if (_enableTime > _hideTime)
                {
                    // Only the state changes on this frame; alpha starts rising on the next frame.
                    _state = State.FadingIn;
                }
                break;
            case State.FadingIn:
                if (_enableTime >= _hideTime + _fadeInTime) {
                    _image.color = new Color(1, 1, 1, 1);
                    _image.raycastTarget = true;
                    _contentImg.raycastTarget = true;
                    _state = State.Showing;
                } else {
                    // At 0.6 s the alpha is (0.6 - 0.5) / 0.25 = 0.4.
                    _image.color = new Color(1, 1, 1, (_enableTime - _hideTime) / _fadeInTime);
                }
                break;
        }
    }
}
