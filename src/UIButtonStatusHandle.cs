/*
 * Shows one of up to three child views for the button status and spins the loading view while
 * loading. SetStatus stores the status and refreshes the views. Awake caches the enable view's
 * Selectable and applies the serialized status.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ui按钮状态
/// </summary>
public class UIButtonStatusHandle : MonoBehaviour
{
    public UIButtonStatus status;
    public GameObject enableView;
    public GameObject disenableView;
    public GameObject loadingView;

    private Selectable _enableViewSelectable;
    public Vector3 loadingRotateSpeed = new Vector3(0, 0, 360);

    public void SetStatus(UIButtonStatus status_)
    {
        status = status_;
        UpdateView();
    }

    //刷新显示
    public void UpdateView()
    {
        // Disabled with no dedicated view shows the enable view but non-interactive. Enable shows
        // it interactive. Loading, or disabled when a disable view exists, hides it.
        if (enableView != null)
            if (status == UIButtonStatus.disenable && disenableView == null)
            {
                enableView.SetActive(true);
                if (_enableViewSelectable != null)
                {
                    enableView.GetComponent<Selectable>().interactable = false;
                }
            }
            else if (status == UIButtonStatus.enable)
            {
                enableView.SetActive(true);
                if (_enableViewSelectable != null)
                {
                    enableView.GetComponent<Selectable>().interactable = true;
                }
            }
            else
                enableView.SetActive(false);
        if (disenableView != null)
            disenableView.SetActive(status == UIButtonStatus.disenable);
        if (loadingView != null)
            loadingView.SetActive(status == UIButtonStatus.loading);
    }

    void Awake()
    {
        if (enableView != null)
        {
            _enableViewSelectable = enableView.GetComponent<Selectable>();
        }
        UpdateView();
    }

    void Update()
    {
        if (status == UIButtonStatus.loading && loadingView != null)
        {
            // Turns by minus the speed per second, one full turn per second around z at the
            // default.
            loadingView.transform.Rotate(-Time.deltaTime*loadingRotateSpeed);
        }
    }
}
