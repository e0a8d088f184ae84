/*
 * Draws one day slot of the daily bonus strip. SetState switches six child objects to show a
 * closed box, the highlighted current day, or an opened box with a check mark.
 */
using UnityEngine;

public class HopUIDailyBonusCell : MonoBehaviour
{

    public GameObject bgSelected;
    public GameObject boxOpened;
    public GameObject boxClosed;
    public GameObject checkMark;
    public GameObject titleNormal;
    public GameObject titleSelected;
    private State _state;

    public enum State
    {
        Closed,
        CurrentDaySelected,
        Opened
    }

    public void SetState(State state)
    {
        _state = state;
        // Every case sets all six objects, so a cell can move between any two states without
        // leftovers. Closed and CurrentDaySelected differ only in the background highlight and the
        // title variant. Opened swaps to the open box and shows the check mark.
        switch (_state)
        {
            case State.Closed:
                bgSelected.SetActive(false);
                boxOpened.SetActive(false);
                boxClosed.SetActive(true);
                checkMark.SetActive(false);
                titleNormal.SetActive(true);
                titleSelected.SetActive(false);
                break;
            case State.CurrentDaySelected:
                bgSelected.SetActive(true);
                boxOpened.SetActive(false);
                boxClosed.SetActive(true);
                checkMark.SetActive(false);
                titleNormal.SetActive(false);
                titleSelected.SetActive(true);
                break;
            case State.Opened:
                bgSelected.SetActive(false);
                boxOpened.SetActive(true);
                boxClosed.SetActive(false);
                checkMark.SetActive(true);
                titleNormal.SetActive(true);
                titleSelected.SetActive(false);
                break;
        }
    }
}
