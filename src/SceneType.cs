/// <summary>
/// None is 0; LauncherScene 1 through Menu 5.
/// </summary>
public enum SceneType
{
	None,
	LauncherScene,
	MapScene,
	LevelScene,
	LevelEditorScene,
	Menu
}
