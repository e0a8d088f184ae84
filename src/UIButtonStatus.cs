/// <summary>
/// Names three states for a UI button: enable, disenable and loading.
/// </summary>
public enum UIButtonStatus
{
    enable,
    disenable,
    loading
}
