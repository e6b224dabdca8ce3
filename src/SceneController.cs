using UnityEngine;

/// <summary>
/// The controller of a scene; LevelLoader runs its loading coroutines on it when no loader exists.
/// </summary>
public class SceneController : MonoBehaviour
{
}
