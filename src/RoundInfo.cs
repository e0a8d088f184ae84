/// <summary>
/// What has happened in the round being played, from the board leaving its rest to its next rest.
/// The flags keep each round-end step to once a round; a swap or bomb tap marks the round before
/// it starts, so End, not Start, clears them. step counts the rounds played.
/// </summary>
public class RoundInfo
{
    public int step;

    public int collapseTimes;

    public bool isSwapDoneThisRound;

    public bool isAnyBombExploded;

    public bool isCameraMoved;

    public bool isClimberMoved;

    public bool isClimberGenerated;

    public bool isConveyorMoved;

    public bool isDyeRugsTakEffect;

    public bool isAlternaterChanged;

    public bool isLittleMushroomGrowuped;

    public bool isBubbleMoved;

    public bool isHoneyJarCreate;

    public bool isFlyMobActioned;

    public bool isCottonSprawled;

    public bool isCottonEliminated;

    public bool isClockChecked;

    public void Start()
    {
        collapseTimes = 0;
    }

    public void End()
    {
        step++;
        collapseTimes = 0;
        isSwapDoneThisRound = false;
        isAnyBombExploded = false;
        isCameraMoved = false;
        isClimberMoved = false;
        isClimberGenerated = false;
        isConveyorMoved = false;
        isDyeRugsTakEffect = false;
        isAlternaterChanged = false;
        isLittleMushroomGrowuped = false;
        isBubbleMoved = false;
        isHoneyJarCreate = false;
        isFlyMobActioned = false;
        isCottonSprawled = false;
        isCottonEliminated = false;
        isClockChecked = false;
    }
}
