using UnityEngine;
using SimpleJSON;

/// <summary>
/// One row of a clan list; its button hands the row to ClanPanel.ClanItemSelected.
/// </summary>
public class WidgetClanListItem : MonoBehaviour
{
    public UILabel clanName;
    public UISprite clanIcon;
    public UILabel totalTrophy;
    public UILabel totalMembers;

    public string clanId;
    public JSONNode clanJson;

    public void UpdateJSON(JSONNode clan)
    {
        clanJson = clan;
        clanId = clan["teamId"].Value;
        clanName.text = clan["clanName"].Value;
        clanIcon.spriteName = clan["clanIconSpriteName"].Value;
        totalTrophy.text = clan["totalTrophy"].Value;
        totalMembers.text = clan["totalMembers"].Value + "/50";
    }
}
