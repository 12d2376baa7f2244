/*
 * Marks a skill as active or passive.
 */
namespace CricketManager.Game {
	public enum ESkillActivityType {
		Active,
		Passive
	}
}
