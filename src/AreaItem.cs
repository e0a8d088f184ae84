using System.Collections.Generic;

/// <summary>
/// One map area (a room) of AreaConfig: shown once its active task is finished (an empty task
/// means from the start), complete when its finish tasks are. Its locked and unlocked views are
/// the bundle prefabs HopEnv/Areas/{name}/{name}.prefab (Areas_s on low-memory devices, as the
/// area's skins), named after the area id, with "Lock" added for the locked view.
/// </summary>
public class AreaItem
{
    public string id;
    public int order;
    public string activeTask = string.Empty;
    public List<string> finishTasks = new List<string>();

    public AreaItem(string id_)
    {
        id = id_;
    }

    public bool IsActive(UserModel user)
    {
        return user.IsActive(activeTask);
    }

    public string UnlockResourceName()
    {
        return id;
    }

    public string LockResourceName()
    {
        return id + "Lock";
    }

    public string UnlockResourcePath()
    {
        return ResourcePath(UnlockResourceName());
    }

    public string LockResourcePath()
    {
        return ResourcePath(LockResourceName());
    }

    private static string ResourcePath(string name)
    {
        string folder = GameConfig.IsLowMemoryDevice() ? "Areas_s" : "Areas";
        return string.Format("Assets/Art/AbResources/HopEnv/{0}/{1}/{1}.prefab", folder, name);
    }
}
