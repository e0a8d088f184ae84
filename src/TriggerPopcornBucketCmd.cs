using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popcorn buckets that are ready burst: each throws popcorn at up to its spawn number of plain
/// pieces, which turn into popcorn when it lands, and starts filling up again.
/// </summary>
public class TriggerPopcornBucketCmd : BaseCommand
{
    private List<CellModel> _buckets;

    public TriggerPopcornBucketCmd(List<CellModel> buckets)
    {
        _buckets = buckets;
    }

    public override void Start()
    {
        base.Start();
        int amount = GameConfig.GetSpawnNumber(ElementType.PopcornBucket);
        for (int i = 0; i < _buckets.Count; i++)
        {
            ElementModel bucket = _buckets[i].element;
            if (bucket == null || bucket.type != ElementType.PopcornBucket)
            {
                continue;
            }
            CellModel[] targets = Engine.Instance.GetReplaceablePopcornTarget(bucket.position, amount);
            bucket.ResetTriggerCD();
            Element view = gridView.GetElement(bucket);
            if (view != null)
            {
                view.ShowTriggerAnim(targets);
            }
            for (int j = 0; j < targets.Length; j++)
            {
                float flyTime = EffectController.Current.PopcornFlyCurve(new Vector2(bucket.col, bucket.row), targets[j].pos);
                Engine.Instance.ChangePopcorn(targets[j].element, flyTime);
            }
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        DoneAfterRecvDelay(deltaTime);
    }
}
