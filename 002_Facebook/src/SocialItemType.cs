/// <summary>
/// Kinds of social items: invites, lives, moves, eggs, thanks, overtakes, gifts.
/// </summary>
public enum SocialItemType
{
	Invite,
	Life,
	LifeThank,
	LifeRequest,
	AddMoves,
	Egg,
	Thanks,
	Overtake,
	InviteGift
}
