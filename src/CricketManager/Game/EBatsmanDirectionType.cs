/*
 * Lists batting shot directions, with None as the last value.
 */
namespace CricketManager.Game {
	public enum EBatsmanDirectionType {
		Glance,
		Hook,
		Pull,
		OnDrive,
		StraightDrive,
		OffDrive,
		CoverDrive,
		SquareCut,
		LateCut,
		ByeArea,
		None
	}
}
