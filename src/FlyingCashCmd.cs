using UnityEngine;

/// <summary>
/// A bomb going off in the final bonus show pays its reward: the coins show where it went off and
/// reach the coin counter after FLY_TIME.
/// </summary>
public class FlyingCashCmd : BaseCommand
{
    private const float FLY_TIME = 0.5f;

    private int _reward;
    private Vector3 _position;
    private float _time;

    public FlyingCashCmd(int reward, Vector3 position)
    {
        _reward = reward;
        _position = position;
    }

    public override void Start()
    {
        base.Start();
        GameObject effect = EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Gold/Gold_arrived", Vector3.zero, 0f, FLY_TIME);
        if (effect != null)
        {
            effect.transform.position = _position;
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _time += deltaTime;
        if (_time >= FLY_TIME)
        {
            Done();
            LevelTopBar.Current.AddCash(_reward);
        }
    }
}
