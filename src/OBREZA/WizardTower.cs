/*
 * Controls a wizard tower targeter that stays idle until EnterAttackMode moves it to the battle
 * layers and enables its target tracker. Each frame, Update shows either the wizard or the
 * takenoko model according to the map object. It then keeps or drops the current target by
 * distance, picks a new target when needed, turns the models toward it and activates the ability
 * when it is ready. Death disables both this component and the tracker.
 */
using UnityEngine;
using PathologicalGames;

namespace OBREZA
{
   public class WizardTower : Targeter {

      public Transform wizard;
      public Transform takenoko;


      private GridObject _gridObject;
      private Health _health;



      public GridObject gridObject
      {
         get {
            if( _gridObject == null )
            {
               _gridObject = gameObject.GetComponent<GridObject>();
            }
         
            return _gridObject;
         }
      }

      public MapObject mapObject
      {
         get {
            return gridObject.mapObject;
         }
      }
      public Health health
      {
         get {
            if( _health == null ) {
               _health = GetComponent<Health>();
            }
         
            return _health;
         }
      }

      private void Awake() {

         if( targetTracker != null ) {
            targetTracker.enabled = false;
            // Starts with the tracker disabled and no target layers, so nothing is tracked until
            // battle setup names the player layer as the target.
            targetTracker.targetLayers = (LayerMask)0;
            targetTracker.perimeterLayer = gameObject.layer;
         }

         if( health != null ) {
            health.OnDeath += HandleOnDeath;
         }
      }


      void Start () {

         if( gridObject.unitDefinition != null && gridObject.unitDefinition.HasProperty( UnitPropertyType.AttackRange ) == true ) {

            // Level 1 is used when there is no map object.
            int level = 1;
            if( mapObject != null ) {
               level = mapObject.level;
            }
            float attackRange = gridObject.unitDefinition.GetProperty( UnitPropertyType.AttackRange, level );
            // The same value on all three axes makes the tracker's range uniform.
            targetTracker.range = new Vector3( attackRange, attackRange, attackRange );
         }
      }

      // Update is called once per frame
      void Update() {

         if( mapObject != null && mapObject.isTakenoko == true ) {
            takenoko.gameObject.SetActive( true );
            wizard.gameObject.SetActive( false );
         }
         else {
            takenoko.gameObject.SetActive( false );
            wizard.gameObject.SetActive( true );
         }

         // Targeting waits while the building is under construction.
         if( targetTracker != null && targetTracker.enabled == true && mapObject.underConstruction == false ) {
            if( target != null ) {
               // Full 3D distance compared against the x component of the tracker range.
               if( Vector3.Distance( target.position, transform.position ) > targetTracker.range.x ) {
                  target = null;
               }
            }

            if( target == null ) {
               target = SelectTarget();
            }

            if( target != null && ability != null && ability.IsReady == true ) {
               FaceWizard( target );
               ability.Activate();
            }
         }

      }

      void FaceWizard(Transform lookAtTarget) {
         Vector3 newDirection = lookAtTarget.position - transform.position;
         // Flattened to the horizontal plane so the models turn only around the vertical axis.
         newDirection.y = 0;
         newDirection.Normalize();
         wizard.rotation = Quaternion.LookRotation( newDirection, Vector3.up );
         takenoko.rotation = wizard.rotation;
      }

      void InitForVillage() {
         gameObject.layer = LayerMask.NameToLayer( "PlayerUnit" );

         targetTracker.perimeterLayer = LayerMask.NameToLayer( "PlayerUnit" );
         targetTracker.targetLayers = (LayerMask)0;
      }

      void InitForBattle() {
         gameObject.layer = LayerMask.NameToLayer( "EnemyUnit" );

         targetTracker.perimeterLayer = LayerMask.NameToLayer( "EnemyUnit" );
         // In battle the tower sits on the enemy layer and targets only the player unit layer.
         targetTracker.targetLayers = (LayerMask)( 1 << LayerMask.NameToLayer( "PlayerUnit" ) );
      }

      public override void EnterAttackMode() {
         InitForBattle();

         targetTracker.enabled = true;
      }

      void HandleOnDeath( Health health ) {
         // Disabling this component stops Update, so the tower no longer picks targets or fires.
         this.enabled = false;

         targetTracker.enabled = false;
      }
   }
}
