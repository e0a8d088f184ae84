/// <summary>
/// Two values, Resource as 0 and AssetsBundle as 1.
/// </summary>
public enum PoolObjectResource
{
    Resource,
    AssetsBundle
}
