/*
 * Runs in the editor as well as in play mode. On Awake it sets the bubble parent canvas, registers
 * the two bubble prefab paths, and initializes each config singleton in turn, so scenes can use
 * config data while editing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LoadConfigInEditMode : MonoBehaviour
{

    public Canvas bubbleRootCanvas;
    void Awake()
    {
        BubbleExtension.SetBubbleParent(FindObjectOfType<Canvas>().transform, bubbleRootCanvas);

        BubbleExtension.RegisterBubbleResoucePath<ImaginationBubble>("Bubbles/ImaginationBubble");
        BubbleExtension.RegisterBubbleResoucePath<SpeechBubble>("Bubbles/SpeechBubble");

        LangConfig.Current.Init();
        TaskConfig.Current.Init();
        TalkConfig.Current.Init();

        SkinConfig.Current.Init();
        MapPointConfig.Current.Init();
        ClickFeedbackConfig.Current.Init();
        CloseupConfig.Current.Init();
        CharactorMoveAnimConfig.Current.Init();
        MapObjectConfig.Current.Init();

        AreaConfig.Current.Init();

        FeedbackConfig.Current.Init();
    }
}
