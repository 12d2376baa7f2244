/*
 * Marks a promo action as a sale or a gift.
 */
namespace CricketManager.Game {
	public enum EPromoActionType {
		Sale,
		Gift
	}
}
