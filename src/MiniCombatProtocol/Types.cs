/*
 * Shared protocol enums; most reserve 0 for None, so an unset field reads as None.
 */
namespace MiniCombatProtocol
{
	public enum Nation
	{
		None = 0,
		USA,
		DEU,
	}

	public enum CardGrade
	{
		None = 0,
		Normal,
		Rare,
		Epic,
		Legendary,
		Artifact,
	}

	public enum StoreInfo
	{
		None,
		AppleAppStore,
		GooglePlayStore,
	}

	/// <summary>
	/// Unlike the other enums here, value 0 is a real flag, FirstNameSetting, not None.
	/// </summary>
	public enum EventFlag
	{
		FirstNameSetting = 0,
		FirstPurchase,
		FirstTrainingMatch,
		FirstBattleMatch,
		FirstReplay,
	}

	public enum CrateId
	{
		None = 0,
		Free,
		Win,
		Bronze,
		Silver,
		Gold,
		Rare,
		Epic,
		Legendary,
		Artifact,
	}

	public enum LoginFailReason
	{
		None, NoPlayerData, NeedAppUpdate, InvalidGuidFormat
	}
}
