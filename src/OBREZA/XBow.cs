/*
 * Controls a crossbow tower that fires its ability at a selected target while it has rounds left.
 * The mode selects air-and-ground targeting at 11 units or ground-only targeting at 14 units.
 * Start reads the mode and remaining ammo from the map object, and enables the tracker only if
 * EnterAttackMode was called earlier and construction is finished. Each shot spends one round, and
 * Reload refills the rounds after charging elixir in proportion to the share used.
 */
using UnityEngine;
using PathologicalGames;

namespace OBREZA
{
   public class XBow : Targeter {

      public enum Mode{
         Ground,
         AirAndGround
      }

      /// <summary>
      /// Setting the mode updates the target flags and the tracker range together; Start writes
      /// _mode directly and repeats the same switch itself.
      /// </summary>
      public Mode mode{
         get{ return _mode; }
         set{
            _mode = value;
            switch( _mode ){
            case Mode.AirAndGround:
               CanTargetAir = true;
               CanTargetGround = true;
               break;
            case Mode.Ground:
               CanTargetAir = false;
               CanTargetGround = true;
               break;
            }

            targetTracker.range = new Vector3( attackRange, attackRange, attackRange );
         }
      }
      private Mode _mode;

      public float maxRounds = 1500.0f;
      public float rounds = 1500.0f;

      public float reloadCost{
         get{
            float cost = 0;
            if( gridObject ) {
               int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
               // Cost scales with the share of rounds used, rounded up. With 750 of 1500 rounds
               // left and a rearm cost of 100, it is ceil(0.5 * 100) = 50; full ammo costs
               // nothing.
               cost = Mathf.Ceil( ( 1f - rounds / maxRounds ) * gridObject.unitDefinition.GetProperty( UnitPropertyType.RearmCost, level ) );
            }
            return cost;
         }
      }

      public GridObject gridObject{
         get{
            if( _gridObject == null )
            {
               _gridObject = GetComponent<GridObject>();
            }
            
            return _gridObject;
         }
      }

      public int level{
         get{
            return gridObject.mapObject 
                     ? gridObject.mapObject.level
                     : 1;
         }
      }

      private GridObject _gridObject;
   

      /// <summary>
      /// Ground-only mode gives up air targets in exchange for a longer range.
      /// </summary>
      float attackRange{
         get{
            switch( _mode ){
            case Mode.AirAndGround:
               return 11.0f;
            case Mode.Ground:
               return 14.0f;
            default:
               return 11.0f;
            }
         }
      }

      bool attackMode = false;
      Transform myTarget;
      Health health;

      void Awake() {
         health = GetComponent<Health>();
         
         if( OnlineBattleController.instance != null ) {
            // Registers with the battle controller when one exists.
            OnlineBattleController.instance.listXBows.Add(this);
         }
      }

      void Start()
      {
         if( gridObject.mapObject != null )
         {
            _mode = gridObject.mapObject.XbowMode;
            rounds = gridObject.mapObject.ammoLeft;
         } else
         {
            _mode = Mode.AirAndGround;
         }

         targetTracker.range = new Vector3( attackRange, attackRange, attackRange );

         health.OnDeath += HandleOnDeath;

         switch( _mode )
         {
         case Mode.AirAndGround:
            CanTargetAir = true;
            CanTargetGround = true;
            break;
         case Mode.Ground:
            CanTargetAir = false;
            CanTargetGround = true;
            break;
         }

         // The tracker is enabled here only when EnterAttackMode has already set attackMode.
         if( attackMode )
         {
            if( gridObject.mapObject.underConstruction == false )
            {
               EnableTracker();
            }
         }
         else
         {
            DisableTracker();
         }
      }


      void HandleOnDeath( Health health )
      {
         this.enabled = false;
         DisableTracker();

         // Disabling the ability stops its Update, which freezes its cooldown.
         ability.enabled = false;
      }



      void Update()
      {
     
         if( attackMode == false || rounds <= 0f ) {
            return;
         }

         // Retargets when the target is gone or has moved beyond horizontal range.
         if( myTarget == null || InAttackRange( myTarget ) == false ) {
            myTarget = SelectTarget();
         }

         if( myTarget != null && ability.IsReady == true ) {
            // The target is handed to the ability's targeter before activation, and one round is
            // spent for each shot.
            ability.targeter.target = myTarget;
            ability.Activate();
            rounds--;
         }
      }


      bool InAttackRange( Transform attackTarget ) {
         if( attackTarget == null ) {
            return false;
         }

         Vector3 towerpos = transform.position;
         Vector3 targetpos = attackTarget.position;
         towerpos.y = 0.0f;
         targetpos.y = 0.0f;
         if( Vector3.Distance( towerpos, targetpos ) > attackRange ) {
            return false;
         }

         return true;
      }

      public void EnableTracker() {
         targetTracker.perimeterLayer = gameObject.layer;
         // Targets the side opposite to whichever layer the tower is on.
         if( gameObject.layer == GameConfig.PlayerUnitLayer ) {
            targetTracker.targetLayers = (LayerMask)( 1 << GameConfig.EnemyUnitLayer );
         }
         else {
            targetTracker.targetLayers = (LayerMask)( 1 << GameConfig.PlayerUnitLayer );
         }

         targetTracker.enabled = true;
      }
      public void DisableTracker() {
         // The range is refreshed here as well, so it matches the current mode.
         targetTracker.range = new Vector3( attackRange, attackRange, attackRange );
         targetTracker.enabled = false;
      }


      public void SwitchMode()
      {
         // Toggles between the two modes; assigning through the property refreshes the flags and
         // the range.
         Mode newMode = mode == Mode.AirAndGround ? Mode.Ground : Mode.AirAndGround;
         mode = newMode;

         Debug.Log( "Switched X-Bow to " + mode + " mode." );
         MasterAudio.PlaySoundAndForget( "UI Buy" );
      }

      public void Reload()
      {
         // Rounds are refilled only if the charge succeeds; the cost is kept for the log, since
         // reloadCost falls to zero once rounds is reset.
         float cost = reloadCost;
         bool success = Game.instance.ChargeResource( ResourceType.Elixir, cost );

         if( success == true ) {
            rounds = maxRounds;
            Debug.Log( "Recharged x-bow for " + cost+ " elixir." );
            MasterAudio.PlaySoundAndForget( "UI Buy" );
         } else {
            Debug.Log( "Recharging x-bow requires " + reloadCost + " elixir." );
            MasterAudio.PlaySoundAndForget( "UI Error" );
         }
      }
      public override void EnterAttackMode() {
         attackMode = true;
      }
   }
}
