/// <summary>
/// None is 0; LauncherScene 1 through LevelEditorScene 4.
/// </summary>
public enum SceneType
{
	None,
	LauncherScene,
	MapScene,
	LevelScene,
	LevelEditorScene
}
