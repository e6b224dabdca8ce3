using UnityEngine;

namespace OBREZA.UI
{
	/// <summary>
	/// Battle HUD of the AttackGui scene. Shows the experience the secretary earns when the battle
	/// controller says it should be shown.
	/// </summary>
	public class AttackUI : MonoBehaviour
	{
		private static AttackUI _instance;
		public static AttackUI instance { get { return _instance; } }

		public UILabel experienceLabel;

		void Awake()
		{
			_instance = this;
		}

		void OnDestroy()
		{
			if(_instance == this) _instance = null;
		}

		public void SetExperience(int exp)
		{
			experienceLabel.text = exp.ToString();
			experienceLabel.gameObject.SetActive(Game.instance.battleController.shouldShowExpGet);
		}
	}
}
