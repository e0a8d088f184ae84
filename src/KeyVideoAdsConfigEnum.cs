/// <summary>
/// Holds one key, Value, numbered 0.
/// </summary>
public enum KeyVideoAdsConfigEnum
{
    Value
}
