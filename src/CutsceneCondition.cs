/*
 * Base cutscene condition: satisfied whenever a CutsceneManager exists.
 */
using UnityEngine;

public class CutsceneCondition : MonoBehaviour
{
    public virtual bool IsSatisfy()
    {
        if (CutsceneManager.Current == null)
            return false;
        return true;
    }
}
