namespace CricketManager.Game {
	public enum ETrainingType {
		None,
		Skill,
		Stat,

		// A characteristic (body attribute) training is a stat training; an unknown one is none
		Characteristic = Stat,
		BodyAttribute = Stat,
		Unknown = None
	}
}
