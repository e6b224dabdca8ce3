using UnityEngine;

namespace OBREZA
{
    /// <summary>
    /// The air defence part of a boss tower: in attack mode it fires its ability at the nearest
    /// flying enemy in range.
    /// </summary>
    public class AirDefence : Targeter
    {
        bool attackMode = false;

        public override void EnterAttackMode()
        {
            attackMode = true;
            CanTargetAir = true;
            CanTargetGround = false;
            targetTracker.perimeterLayer = gameObject.layer;
            targetTracker.targetLayers = (LayerMask)(1 << (gameObject.layer == GameConfig.PlayerUnitLayer ? GameConfig.EnemyUnitLayer : GameConfig.PlayerUnitLayer));
            targetTracker.enabled = true;
        }

        void Update()
        {
            if (!attackMode)
                return;
            target = SelectTarget();
            if (target != null)
                ability.Activate();
        }
    }
}
