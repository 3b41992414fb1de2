/// <summary>
/// Enums for StayInScene places, notice tags, coin reward kinds and entry points.
/// </summary>
public enum StayInScene
{
	Null,
	Home,
	Game,
	Menu,
	Credits,
	Store,
	Iap,
	Intro,
	BossReward,
	Worm,
	Fail,
	Revive,
	Alert
}

public enum NoticeTag
{
	Select,
	Skip
}

public enum CoinRewardType
{
	Normal,
	Worm
}

public enum Entry
{
	StoreBtn
}
