/// <summary>
/// Controller of the OtherVillage scene; the visited player is handed over through playerId.
/// </summary>
public class OtherVillageSceneController : SceneController
{
    public static string playerId;
}
