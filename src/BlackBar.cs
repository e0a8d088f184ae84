/// <summary>
/// The black bars over the screen while a blocking cutscene plays, never without one (a box
/// closing asks for them back). The cutscene's skip button shows and hides with them.
/// </summary>
public class BlackBar : ContentUIBase<BlackBar>
{
    public override void Show()
    {
        if (CutsceneManager.Current.Get(CutsceneStartType.Block) == null)
        {
            return;
        }
        base.Show();
        SkipButton.Current.Show();
    }

    public override void Hide()
    {
        base.Hide();
        SkipButton.Current.Hide();
    }

    private void Awake()
    {
        // Starts hidden; the skip button hides itself in its own Awake.
        base.Hide();
    }
}
