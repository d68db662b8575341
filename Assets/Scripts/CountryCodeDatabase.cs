using System.Linq;

/// <summary>
/// The flag sprite for a two-letter country code: "flag_" and the code in lower case. An unknown
/// code, "UN" among them, has none.
/// </summary>
public static class CountryCodeDatabase
{
    private static readonly string[] countryCodes = (
        "AD AE AF AG AI AL AM AO AR AS AT AU AW AZ BA BB BD BE BF BG BH BI BJ BM BN BO BR BS BT BW BY BZ " +
        "CA CD CF CG CH CI CK CL CM CN CO CR CU CV CY CZ DE DJ DK DM DO DZ EC EE EG ER ES ET FI FJ FM FO FR " +
        "GA GB GD GE GH GI GL GM GN GQ GR GT GU GW GY HK HN HR HT HU ID IE IL IN IQ IR IS IT JM JO JP KE KG " +
        "KH KI KM KN KP KR KW KY KZ LA LB LC LI LK LR LS LT LU LV LY MA MC MD ME MG MH MK ML MM MN MO MR MT " +
        "MU MV MW MX MY MZ NA NE NG NI NL NO NP NR NZ OM PA PE PG PH PK PL PR PS PT PW PY QA RO RS RU RW SA " +
        "SB SC SD SE SG SI SK SL SM SN SO SR SS ST SV SY SZ TD TG TH TJ TL TM TN TO TR TT TV TW TZ UA UG US " +
        "UY UZ VA VC VE VG VN VU WS YE ZA ZM ZW").Split(' ');

    public static string GetNationalFlagName(string countryCode)
    {
        if (string.IsNullOrEmpty(countryCode) || !countryCodes.Contains(countryCode.ToUpperInvariant()))
            return string.Empty;

        return "flag_" + countryCode.ToLowerInvariant();
    }
}
