using UnityEngine;
using OBREZA;

/// <summary>
/// The inferno tower: in attack mode its beam holds the nearest enemies in range (one in single
/// target mode, where the damage ramps up), spending a round per shot. It registers with the
/// online battle, which reports its ammo.
/// </summary>
public class InfernoTower : Targeter
{
    public enum Mode
    {
        SingleTarget,
        MultiTarget
    }

    public float maxRounds = 1500.0f;
    public float rounds = 1500.0f;

    bool attackMode = false;
    GridObject _gridObject;

    public GridObject gridObject
    {
        get
        {
            if (_gridObject == null)
                _gridObject = GetComponent<GridObject>();
            return _gridObject;
        }
    }

    BeamAttack beam { get { return (BeamAttack)ability; } }

    void Awake()
    {
        if (OnlineBattleController.instance != null)
            OnlineBattleController.instance.listInfernoTowers.Add(this);
        GetComponent<Health>().OnDeath += HandleOnDeath;
    }

    void Start()
    {
        if (gridObject.mapObject)
            rounds = gridObject.mapObject.ammoLeft;
    }

    void HandleOnDeath(Health health)
    {
        enabled = false;
        targetTracker.enabled = false;
        beam.StopBeam();
    }

    public override void EnterAttackMode()
    {
        attackMode = true;
        CanTargetAir = true;
        CanTargetGround = true;
        targetTracker.range = new Vector3(beam.range, beam.range, beam.range);
        targetTracker.perimeterLayer = gameObject.layer;
        targetTracker.targetLayers = (LayerMask)(1 << (gameObject.layer == GameConfig.PlayerUnitLayer ? GameConfig.EnemyUnitLayer : GameConfig.PlayerUnitLayer));
        targetTracker.enabled = true;
    }

    void Update()
    {
        MapObject mapObject = gridObject.mapObject;
        if (!attackMode || rounds <= 0 || mapObject.underConstruction)
            return;

        beam.isSingleTargetMode = mapObject.infernoMode == Mode.SingleTarget;
        target = SelectTarget();
        if (target != null && beam.canAcceptTarget && !beam.ContainsTarget(target))
            beam.AddTarget(target);
        if (beam.targetCount > 0 && beam.Activate())
            rounds--;
    }
}
