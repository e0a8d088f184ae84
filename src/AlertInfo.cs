using System;

/// <summary>
/// What an Alert shows and what its buttons and the back key do; a null handler does nothing
/// before the alert closes.
/// </summary>
public class AlertInfo
{
    public string content = string.Empty;
    public Action onEnsure;
    public Action onCancel;
    public Action onClose;
    public Action escapeEvent;
}
