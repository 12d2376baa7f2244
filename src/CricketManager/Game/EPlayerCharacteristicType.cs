namespace CricketManager.Game {
	public enum EPlayerCharacteristicType {
		Strength,
		Agility,
		Speed,

		// The characteristics under the names a training slot reports them by
		strength = Strength,
		passing = Agility,
		speed = Speed
	}
}
