/// <summary>
/// Shared enums for request outcomes as set by WWWWorker, languages bounded by NONE and END,
/// resource groups spaced by hundreds, resource types, and reward types whose numbers match
/// CmnDef's reward codes.
/// </summary>
public enum eHttpState
{
	Success,
	Failed,
	Cancel,
	TimeOut,
}

public enum eLanguage
{
	NONE,
	JAPANESE,
	ENGLISH,
	END,
}

public enum eResGroup
{
	None = 0,
	Resident = 1,
	Field = 100,
	Puzzle = 200,
	TutorialPage = 300,
	Editor = 99999,
}

public enum eResType
{
	None,
	Sound,
	Scene,
	Menu,
	TutorialPgae,
	Chara,
	Gimmick,
	Effect,
}

public enum eRewardType
{
	NONE,
	HEART,
	COIN,
	SAPPHIRE,
	PUZZLE_ITEM,
	CROWN,
	AVATOR,
	SET = 99,
}
