/// <summary>
/// A game event a tutorial listens for: its type and the string that comes with it (a tutorial,
/// cutscene or view name, or a HopEnvStatus name). Equal events give equal keys.
/// </summary>
[System.Serializable]
public class TutorialManagerEventInfo
{
    public TutorialManagerTiggerEventType eventType = TutorialManagerTiggerEventType.None;
    public string stringParam = string.Empty;

    public string Key()
    {
        return Key(eventType, stringParam);
    }

    public static string Key(TutorialManagerTiggerEventType type, string stringParam)
    {
        return type + ":" + stringParam;
    }
}
