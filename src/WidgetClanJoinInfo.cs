using UnityEngine;

/// <summary>
/// Details of a clan the player may join, filled by ClanPanel.ClanItemSelected; grid holds its members.
/// </summary>
public class WidgetClanJoinInfo : MonoBehaviour
{
    public UILabel clanName;
    public UILabel clanDescription;
    public UISprite clanIcon;
    public UILabel clanInformation;
    public GameObject btn_Join;
    public Transform grid;
}
