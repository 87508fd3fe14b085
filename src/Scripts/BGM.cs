/// <summary>
/// Holds string constants that name each background music track, each equal to its own identifier.
/// names lists the same 22 strings in the same order so all tracks can be enumerated. The array
/// repeats the literals instead of referring to the constants, so a new track has to be added in
/// both places to appear in both.
/// </summary>
public class BGMName{
 public const string battle01 = "battle01";
 public const string battle02 = "battle02";
 public const string battle03 = "battle03";
 public const string ev_bastet01 = "ev_bastet01";
 public const string ev_comical01 = "ev_comical01";
 public const string ev_crisis01 = "ev_crisis01";
 public const string ev_dotabata01 = "ev_dotabata01";
 public const string ev_goodstory01 = "ev_goodstory01";
 public const string ev_kindly01 = "ev_kindly01";
 public const string ev_kindly02 = "ev_kindly02";
 public const string ev_love01 = "ev_love01";
 public const string ev_radio01 = "ev_radio01";
 public const string ev_strange01 = "ev_strange01";
 public const string ev_unrest01 = "ev_unrest01";
 public const string gacha = "gacha";
 public const string home = "home";
 public const string othermap01 = "othermap01";
 public const string result_lose = "result_lose";
 public const string result_win = "result_win";
 public const string shiran = "shiran";
 public const string shop01 = "shop01";
 public const string storymap01 = "storymap01";

 public static readonly string[] names = new string[]{ "battle01","battle02","battle03","ev_bastet01","ev_comical01","ev_crisis01","ev_dotabata01","ev_goodstory01","ev_kindly01","ev_kindly02","ev_love01","ev_radio01","ev_strange01","ev_unrest01","gacha","home","othermap01","result_lose","result_win","shiran","shop01","storymap01" };

}
