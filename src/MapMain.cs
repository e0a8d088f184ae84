/*
 * Shows the next playable level, the user's CurrMaxLevel plus one, on a label. It refreshes
 * whenever the UserLevel model property changes through ModelBinder. The play button opens the
 * start box for that level.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class MapMain : MonoBehaviour
{
    public GameObject buttonHome;
    public GameObject buttonPlay;
    public Text levelNum;
    /// <summary>
    /// Stays 1 whenever GameManager or its user is missing when the view updates.
    /// </summary>
    private int _level = 1;

    private void Awake()
    {
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }

    private void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }
    
    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }
    
    public void OnHomeClick()
    {
    }
    
    public void OnPlayClick()
    {
        TutorManager.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(_level, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
    }

    void UpdateView()
    {
        if (GameManager.Instance != null && GameManager.Instance.User != null)
        {
            // CurrMaxLevel 4 makes the label show 5.
            _level = GameManager.Instance.User.CurrMaxLevel + 1;
        }
        levelNum.text = string.Format("{0}", _level);
    }
}
