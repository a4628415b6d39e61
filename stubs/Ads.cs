// Stand-in for the rewarded-video ad service, which is not rebuilt: every ad counts as watched to the
// end unless a test sets rewarded to false.
public class Ads {
    public static readonly Ads Instance = new Ads();

    public bool rewarded = true;

    public bool RewardAds() => rewarded;
}
