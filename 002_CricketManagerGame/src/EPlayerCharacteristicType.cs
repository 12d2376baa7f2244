namespace CricketManager.Game {
	public enum EPlayerCharacteristicType {
		Strength,
		Agility,
		Speed
	}
}
