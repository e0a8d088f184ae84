/*
 * Passes when a cutscene with the given name is currently tracked by the CutsceneManager or, with
 * play false, when it is not. Fails whenever no manager exists.
 */
using QuabeRex;
using UnityEngine;

public class CutsceneConditionPlay : CutsceneCondition
{
    public string cutsceneId;
    public bool play = true;

    public override bool IsSatisfy()
    {
        if (!base.IsSatisfy())
            return false;

        if (play)
            return CutsceneManager.Current.Has(cutsceneId);

        return !CutsceneManager.Current.Has(cutsceneId);
    }
}
