/// <summary>
/// Nothing aliases None at 0, so CollectionCollect is 1 and MusicNoteMove is 7.
/// </summary>
public enum EliminateResult {
	None,
	Nothing = None,
	CollectionCollect,
	ObstacleBreak,
	JamSpread,
	CottonCandyCollect,
	FlyMobCollect,
	TargetElementCollect,
	MusicNoteMove,
}
