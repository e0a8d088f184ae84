/*
 * Side button for mail that is shown while the mail manager's count is above zero and hidden
 * otherwise, rechecked on each MailUpdateEvent, and opens the mail box UI on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class HopUIMailBoxEntry : MapButtonEntry
{
    protected override void Awake()
    {
        base.Awake();

        // The same method is unregistered in OnDestroy, so a destroyed entry stops receiving the
        // event.
        QuabeRex.EventManager.RegisterEvent("MailUpdateEvent", CheckMailCount);

        CheckMailCount();
    }

    public override void OnClick()
    {
        base.OnClick();
        MailManager.current.ShowMailBoxUI();
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent("MailUpdateEvent", CheckMailCount);
    }

    private void CheckMailCount()
    {
        SetMailCount(MailManager.current.MailCount);
    }

    private void SetMailCount(int count)
    {
        if (count > 0)
            Show();
        else
            Hide();
    }
}
