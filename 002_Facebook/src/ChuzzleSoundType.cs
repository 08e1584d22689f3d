/// <summary>
/// Numeric ids for puzzle sounds, mostly grouped by tens: moves at 10, matches at 20, drops at 30,
/// goals at 40, game flow at 50, obstacles at 60, boosters at 90, voices from 110 and bonuses at
/// 150. The gaps leave room for new ids inside each group.
/// </summary>
public enum ChuzzleSoundType
{
	// 0
	Theme = 0,
	
	// 10
	Move = 10,
	NoMove = 11,
	
	// 20
	Match1 = 20,
	Match2 = 21,
	Match3 = 22,

	// 30
	Drop = 30,

	// 40
	GoalReached = 40,
	GoalProgress = 41,

	// 50
	GameStart = 50,

	GameWin = 51,
	GameFail = 52,

	ChocoAppear = 60,
	ChocoCrash = 61,
	BoxCrash = 62,
	IceCrash = 63,
	UnderJellyFree = 64,

	// 90
	AppearBooster = 90,
	LineBooster = 91,
	BoomBooster = 92,
	CrossBooster = 93,
	SwirlBoosterRays = 94,
	SwirlBoosterEnds = 95,
	SwirlBoosterDouble = 96,

	// 110
	FriendBonus = 110,
	
	/// <summary>
	/// Sits at 111 inside the 110 group, right after FriendBonus.
	/// </summary>
	FiveStepLeft = 111,
	
	/// <summary>
	/// Win and fail voices each have two takes, with ids 120 to 123.
	/// </summary>
	LevelWinVoice = 120,
	LevelWinVoice1 = 121,

	LevelFailVoice = 122,
	LevelFailVoice1 = 123,
	
	ExclamExcellentVoice = 124,
	ExclamYummyVoice = 125,
	ExclamSuperbVoice = 126,
	ExclamPerfectVoice = 127,
	ExclamSplendidVoice = 128,
	ExclamJustAwesomeVoice = 129,
	ExclamHowSweetVoice = 130,
	ExclamJustAwesome2Voice = 131,
	ExclamRecipesPassionVoice = 132,
	
	// 150
	BonusHummer = 150,
	BonusNapkinsAppear = 151,
	BonusNapkinsDisappear = 152,
	BonusReplaceBegin = 153,
	BonusReplaceMiddle = 154,
	BonusReplaceEnd = 155,
}
