/// <summary>
/// Holds one string constant per achievement, each named after the achievement's goal, to pass
/// wherever an achievement identifier is needed.
/// </summary>
public static class GPGSIds
{
    public const string achievement_conclude_1_contract = "YOUR_ACHIEVEMENT_ID_CONCLUDE_1_CONTRACT";
    public const string achievement_buy_5_players = "YOUR_ACHIEVEMENT_ID_BUY_5_PLAYERS";
    public const string achievement_win_20_friendly_matches = "YOUR_ACHIEVEMENT_ID_WIN_20_FRIENDLY_MATCHES";
    public const string achievement_win_20_matches_in_career = "YOUR_ACHIEVEMENT_ID_WIN_20_MATCHES_IN_CAREER";
    public const string achievement_sell_10_players = "YOUR_ACHIEVEMENT_ID_SELL_10_PLAYERS";
}
