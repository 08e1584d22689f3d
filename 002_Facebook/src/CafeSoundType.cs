/// <summary>
/// Numeric ids for cafe sounds, set by hand and contiguous from 0 to 18; some voice sounds have
/// numbered variants with their own ids.
/// </summary>
public enum CafeSoundType
{
	// 0
	Theme = 0,
	
	BubbleAppear = 1,
	AppearVisitor = 2,
	AppearVip = 3,
	
	SomethingNew = 4,
	
	HelloVoice = 5,
	HelloVoice1 = 6,

	NewRecipeVoice = 7,
	NewRecipeVoice1 = 8,

	NewDeviceVoice = 9,

	NewStarVoice = 10,
	NewStarVoice1 = 11,
	
	MollyClickVoice = 12,
	MollyClickVoice1 = 13,
	MollyClickVoice2 = 14,
	MollyClickVoice3 = 15,
	
	// Cafe result
	RandomboxLever = 16,
	RandomboxSlot = 17,
	GetCoins = 18,

}
