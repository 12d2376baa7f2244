/*
 * Eight element colors whose implicit values 0-7 match the trailing comments, so reordering would
 * change them.
 */
namespace CricketManager.Game {
	public enum EElementColor {
		White,              //0
		Yellow,              //1
		Orange,             //2
		Red,                  //3
		Green,              //4
		Blue,                 //5
		Grey,                 //6
		Black                 //7
	}
}
