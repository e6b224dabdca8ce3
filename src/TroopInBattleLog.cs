using UnityEngine;

/// <summary>
/// A troop cell of a battle log row: icon (unit id + "_1"), count and level.
/// </summary>
public class TroopInBattleLog : MonoBehaviour
{
    public UISprite troopIcon;
    public UILabel countLabel;
    public UILabel levelLabel;

    public void SetInfo(string troopType, int count, int level)
    {
        troopIcon.spriteName = troopType + "_1";
        countLabel.text = "x" + count;
        levelLabel.text = "Lv." + level;
    }
}
