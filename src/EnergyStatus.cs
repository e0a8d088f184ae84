/*
 * Tracks one user's energy and unlimited-energy time. Energy regenerates one unit per
 * recoverInterval seconds when RecoverLife is called; while energy is full, RecoverLife instead
 * spends elapsed real time from the unlimited-energy balance. Positive unlimited-time grants are
 * held in a cache and are only added to the balance, together with a refill, by
 * UpdateUnlimitedEnergyTime. State is saved to and loaded from JSON, and changes are announced
 * through ModelBinder.
 */
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Track;

public class EnergyStatus
{
    private UserModel _user;
    private int _energy;
    private long _lastEnergyTime;
    private int _unLimitEnergyRemainTime;
    private long _lastUnLimitEnergyTime;
    private int _offlineEnergyRecover;
    /// <summary>
    /// Seconds until the next energy unit, set by RecoverLife and restarted when energy drops from
    /// full.
    /// </summary>
    public int lastEnergyCount = 0;
    private int _cachedUnlimitedEnergyTime;

    /// <summary>
    /// Set by Energy changes for the current user; RecoverLife uses it to update the life
    /// notification once, then clears it.
    /// </summary>
    private bool dirty = false;
    private bool _hasShowUnLimitEnergyTips = false;
    private bool _needShowUnLimitEnergyTips = false;

    public EnergyStatus(UserModel user)
    {
        this._user = user;
        Reset();
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // Missing keys keep current values. Energy is loaded before LastEnergyTime so a timer
        // restart from the Energy setter is replaced by the stored time.
        Energy = curJson.GetInt("energy", Energy);
        LastEnergyTime = TimeUtil.GetFixUTCTimestamp(curJson.GetLong("lastEnergyTime", LastEnergyTime));
        UnLimitEnergyRemainTime = curJson.GetInt("unLimitEnergyRemainTime", UnLimitEnergyRemainTime);
        LastUnLimitEnergyTime = TimeUtil.GetFixUTCTimestamp(curJson.GetLong("lastUnLimitEnergyTime", LastUnLimitEnergyTime));
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject ret = MTJSONObject.CreateDict();
        ret.Set("energy", _energy);
        // Timestamps are written as strings.
        ret.Set("lastEnergyTime", _lastEnergyTime.ToString());
        ret.Set("unLimitEnergyRemainTime", _unLimitEnergyRemainTime);
        ret.Set("lastUnLimitEnergyTime", _lastUnLimitEnergyTime.ToString());
        return ret;
    }

    public void Reset()
    {
        _offlineEnergyRecover = 0;
        lastEnergyCount = 0;
        Energy = 0;
        LastEnergyTime = 0;
        UnLimitEnergyRemainTime = 0;
        LastUnLimitEnergyTime = 0;

        _hasShowUnLimitEnergyTips = false;
    }

    // 体力
    public int Energy
    {
        get
        {
            return _energy;
        }
        set
        {
            bool wasFull = IsFull;
            // Bounded through MathUtil.Between with 0 and MaxEnergy; dropping from full restarts
            // the regeneration timer at the current time with a full countdown.
            _energy = (int)MathUtil.Between(0, MaxEnergy, value);
            if (wasFull && wasFull != IsFull)
            {
                LastEnergyTime = TimeUtil.GetUTCTimestamp();
                lastEnergyCount = MaxEnergyTime;
            }
            if (_user.CurrUser)
            {
                dirty = true;
                ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString());
            }
        }
    }

    // 无尽体力剩余时间，秒
    public int UnLimitEnergyRemainTime
    {
        get
        {
            if (Singleton<GameManager>.Instance.User == null)
            {
                return 0;
            }
            return _unLimitEnergyRemainTime;
        }
        set
        {
            // The delta broadcast is the requested change, taken before the value is floored at 0.
            int deltaT = value - _unLimitEnergyRemainTime;
            _unLimitEnergyRemainTime = System.Math.Max(0, value);
            ModelBinder.OnPropChanged(ModelPropKey.UserUnlimitedEnergy.ToString(), deltaT);
        }
    }

    // 上一次无尽体力的计算剩余时间的时间
    public long LastUnLimitEnergyTime
    {
        get
        {
            return _lastUnLimitEnergyTime;
        }
        set
        {
            _lastUnLimitEnergyTime = value;
        }
    }

    public bool HasShowUnLimitEnergyTips
    {
        get { return _hasShowUnLimitEnergyTips; }
    }

    public bool NeedShowUnLimitEnergyTips
    {
        get { return _needShowUnLimitEnergyTips; }
        set { _needShowUnLimitEnergyTips = value; }
    }

    public int OfflineEnergyRecover
    {
        get { return _offlineEnergyRecover; }
    }

    // 上一次能量增加的时间
    public long LastEnergyTime
    {
        get
        {
            return _lastEnergyTime;
        }
        set
        {
            _lastEnergyTime = value;
        }
    }

    public void FullEnergy()
    {
        int delta = System.Math.Max(0, MaxEnergy - Energy);
        AddEnergy(delta, TrackGotSource.Recharge, true);
    }

    public void RecoverLife(bool login)
    {
        if (IsFull)
        {
            if (UnLimitEnergyRemainTime > 0)
            {
                long now = TimeUtil.GetUTCTimestamp();
                // Elapsed seconds since the last check are subtracted from the unlimited balance,
                // and the check time moves to now.
                long time = System.Math.Max(now - LastUnLimitEnergyTime, 0);
                LastUnLimitEnergyTime = now;
                if (time >= 1)
                {
                    UnLimitEnergyRemainTime -= (int)time;
                }
            }
        }
        else
        {
            long now = TimeUtil.GetUTCTimestamp();

            long time = System.Math.Max(now - LastEnergyTime, 0);
            // Whole intervals elapsed become energy; LastEnergyTime moves to now minus the
            // remainder so partial progress carries over. With an 1800 s interval and 4000 s
            // elapsed, two units are added, LastEnergyTime becomes now - 400 and lastEnergyCount
            // becomes 1400.
            int quotient = (int)System.Math.Floor((double)(time / MaxEnergyTime));
            int remainder = (int)(time % MaxEnergyTime);
            if (quotient > 0)
            {
                this.LastEnergyTime = now - remainder;
                
                if (login)
                {
                    int origin = Energy;
                    AddEnergy(quotient, TrackGotSource.OffLine);
                    // Records what was actually gained after clamping, so a near-full login
                    // reports only the real offline gain.
                    _offlineEnergyRecover = UnityEngine.Mathf.Max(Energy - origin, 0);
                }
                else
                {
                    AddEnergy(quotient, TrackGotSource.OnLine);
                }
            }
            lastEnergyCount = MaxEnergyTime - remainder;

            if (dirty)
            {
                Singleton<NotificationManager>.Instance.UpdateLifeLocalNotification(this);
                dirty = false;
            }
            ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString());
        }
    }

    public void AddEnergy(int num, TrackGotSource trackSource, bool playSound = false)
    {
        // The tracked amount is the change after clamping: at 4 of 5 energy, adding 3 tracks 1.
        // Only the current user is tracked.
        int origin = Energy;
        Energy += num;
        if (_user.CurrUser)
        {
            Tracker.Instance.TrackGetEnergy(Energy - origin, trackSource);
        }

        if (playSound)
        {
            SoundManager.Instance.GainLife();
        }
    }

    public void ReduceEnergy(int num)
    {
        // No energy is spent while unlimited time remains.
        if (IsUnLimitEnergy)
        {
            return;
        }
        Energy -= num;
    }

    public bool IsFull
    {
        get
        {
            return Energy >= MaxEnergy;
        }
    }

    public bool IsUnLimitEnergy
    {
        get
        {
            return UnLimitEnergyRemainTime > 0;
        }
    }

    public int MaxEnergy
    {
        get
        {
            return CommonConfig.energyMax;
        }
    }

    public int MaxEnergyTime
    {
        get
        {
            return CommonConfig.recoverInterval;
        }
    }

    public void AddUnLimitTime(int seconds, TrackGotSource trackSource)
    {
        if (Singleton<GameManager>.Instance.User == null)
        {
            return;
        }
        //非领取礼包
        if (seconds < 0)
        {
            // A negative amount reduces the running balance directly, floored at 0 by the setter.
            UnLimitEnergyRemainTime += seconds;
        }
        else
        {
            _hasShowUnLimitEnergyTips = false;
            if (HasShowUnLimitEnergyTips)
            {
                if (UnLimitEnergyRemainTime == 0)
                {
                    UnLimitEnergyRemainTime = seconds;
                    this.LastUnLimitEnergyTime = TimeUtil.GetUTCTimestamp();
                    if (Energy < MaxEnergy)
                    {
                        AddEnergy(MaxEnergy - Energy, trackSource);
                    }
                }
                else
                {
                    UnLimitEnergyRemainTime += seconds;
                }
            }
            else
            {
                // Flags the tip for display and stores the grant in the cache, replacing the cache
                // when no unlimited time is running and adding to it otherwise.
                _hasShowUnLimitEnergyTips = true;
                _needShowUnLimitEnergyTips = true;
                
                if (UnLimitEnergyRemainTime == 0)
                {
                    _cachedUnlimitedEnergyTime = seconds;
                }
                else
                {
                    _cachedUnlimitedEnergyTime += seconds;
                }
            }
        }
    }

    /// <summary>
    /// Applies the cached grant: the countdown starts now, energy is filled to MaxEnergy, and the
    /// cache is added to the balance and cleared.
    /// </summary>
    public void UpdateUnlimitedEnergyTime(TrackGotSource trackSource)
    {
        this.LastUnLimitEnergyTime = TimeUtil.GetUTCTimestamp();
        if (Energy < MaxEnergy)
        {
            AddEnergy(MaxEnergy - Energy, trackSource);
        }
        UnLimitEnergyRemainTime += _cachedUnlimitedEnergyTime;
        _cachedUnlimitedEnergyTime = 0;
    }
}
