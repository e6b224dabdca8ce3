using GameSparks.Core;

public class MissionPanel : AnimatedPanel
{
    /// <summary>
    /// Claims the reward of the achievement shortCode from the backend.
    /// </summary>
    public void GetAchievementReward(string shortCode)
    {
        GSRequestData data = new GSRequestData();
        data.AddString("shortCode", shortCode);
        GameClient.SendEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", data, false);
    }
}
