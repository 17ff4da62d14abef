using UnityEngine.UI;
/// <summary>
/// Plain holder for one leaderboard row's Text fields. It isn't a component.
/// </summary>
public class LeaderboardUserModel
{
    public Text Name { get; set; }

    public Text Kill { get; set; }
    public Text Kda { get; set; }
}
