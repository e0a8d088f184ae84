/// <summary>
/// Thirty-two keys numbered 0 to 31, from id to useProp; showContinue at 20 and showContinuebtn at
/// 29 are separate members, and inserting any key renumbers every later one.
/// </summary>
public enum KeytutoConfEnum
{
    id,
    actLv,
    actScene,
    tutoIndex,
    nextIndex,
    actNext,
    delayActive,
    isBlock,
    trigger,
    tiggermove,
    resetIndex,
    isMask,
    touchDelay,
    tutoType,
    delayShow,
    hightCells,
    ctrlCells,
    gameObjNames,
    introPos,
    introOffest,
    showContinue,
    continuePos,
    arrowDir,
    showCenterBox,
    title,
    desc,
    img,
    npc,
    npcPos,
    showContinuebtn,
    isShowOnce,
    useProp
}
