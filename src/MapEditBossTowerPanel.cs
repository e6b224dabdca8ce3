/*
 * Editor panel for the BossTower on the first selected grid object. TweenFinished copies the
 * tower's values into the inputs. Each change handler then parses its own input and writes the
 * result back to the tower. The tower is looked up again on every access, so edits always go to
 * whatever is selected at that moment.
 */
using UnityEngine;


public class MapEditBossTowerPanel : MonoBehaviour {
	[SerializeField] UIInput attackPower;
	[SerializeField] UIInput hitPointsInput;
	[SerializeField] UIInput singleAttackRangeInput;
	[SerializeField] UIInput areaAttackRangeInput;
	[SerializeField] UIInput areaAttackMinRangeInput;
	[SerializeField] UIInput zoneAttackRangeInput;
	[SerializeField] UIInput skillNameInput;
	[SerializeField] UIInput skillRangeInput;
	[SerializeField] UIInput skillMultiplierInput;
	[SerializeField] UIInput skillConditionInput;

	[SerializeField] UIInput spriteFrame;

	[SerializeField]
	UIToggle randomizeHeroToggle;

	/// <summary>
	/// Null when nothing is selected. Also null when the first selected object has no BossTower.
	/// </summary>
	public BossTower bossTower {
		get {
			if (GridObject.HasSelection) {
				return GridObject.GetSelection ()[0].GetComponent<BossTower> ();
			}
			return null;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Fills every input from the tower. If nothing is selected, the inputs keep their previous
	/// text.
	/// </summary>
	public void TweenFinished() {
		BossTower tower = bossTower;
		if (tower != null) {
			hitPointsInput.value = tower.maxHitPoints.ToString();
			attackPower.value = tower.attackPower.ToString();
			singleAttackRangeInput.value = tower.singleTargetAttackRange.ToString();
			areaAttackRangeInput.value = tower.areaAttackRange.ToString();
			areaAttackMinRangeInput.value = tower.areaMinAttackRange.ToString();
			zoneAttackRangeInput.value = tower.zoneAreaAttackRange.ToString();
			skillNameInput.value = tower.skillName;
			skillMultiplierInput.value = tower.skillAttackMultiplier.ToString();
			skillRangeInput.value = tower.skillAttackRange.ToString();
			skillConditionInput.value = tower.skillRequirementMultiplier.ToString();
			randomizeHeroToggle.value = tower.randomHero;
			spriteFrame.value = tower.towerFrame.ToString();
		}
	}

	public void TowerFrameChanged() {
		// Any exception is swallowed, whether from unparsable text or from an empty selection, so
		// the tower keeps its old value. The float handlers below follow the same pattern.
		try {
			// The frame must be an integer. Text such as "2.5" fails to parse and is ignored.
			bossTower.towerFrame = int.Parse(spriteFrame.value);
		} catch {
		}
	}

	public void AttakcPowerChanged() {
		try {
			bossTower.attackPower = float.Parse (attackPower.value);
		} catch {
		}
	}

	public void SingleAttackRangeChanged() {
		try {
			bossTower.singleTargetAttackRange = float.Parse(singleAttackRangeInput.value);
		} catch {
		}
	}

	public void AreaAttackRangeChanged() {
		try {
			bossTower.areaAttackRange = float.Parse(areaAttackRangeInput.value);
		} catch {
		}
	}

	public void AreaAttackMinRangeChanged() {
		try {
			bossTower.areaMinAttackRange = float.Parse(areaAttackMinRangeInput.value);
		} catch {
		}
	}

	public void ZoneAttackRangeInput() {
		try {
			bossTower.zoneAreaAttackRange = float.Parse(zoneAttackRangeInput.value);
		} catch {
		}
	}

	public void SkillRangeInput() {
		try {
			bossTower.skillAttackRange = float.Parse(skillRangeInput.value);
		} catch {
		}
	}

	public void SkillMultiplierInput() {
		try {
			bossTower.skillAttackMultiplier = float.Parse(skillMultiplierInput.value);
		} catch {
		}
	}

	public void SkillConditionInput() {
		try {
			bossTower.skillRequirementMultiplier = float.Parse(skillConditionInput.value);
		} catch {
		}
	}

	/// <summary>
	/// Stored unparsed, so this handler and the toggle handler check for a missing tower explicitly
	/// instead of relying on the catch.
	/// </summary>
	public void SkillNameInput(){
		if(bossTower != null) {
			bossTower.skillName = skillNameInput.value;
		}
	}

	public void RandomizeHeroToggle() {
		if(bossTower != null && randomizeHeroToggle != null) {
			bossTower.randomHero = randomizeHeroToggle.value;
		}
	}
}
