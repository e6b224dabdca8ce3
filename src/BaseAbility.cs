/*
 * Provides a cooldown-gated ability that sibling components trigger through Activate. Activate
 * resets the cooldown timer and starts the DoRun coroutine, which marks the ability as running
 * while it waits on Run, the coroutine that subclasses override. Update counts the timer down by
 * GameTime.deltaTime, so the ability is ready again once the timer reaches zero or below. The
 * damage values come from whichever owner is found first: a Character, a GridObject, or a
 * BossTower on the parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBREZA;

public class BaseAbility : MonoBehaviour {

   [BitMask(typeof(SpecialAttackType))]
   public SpecialAttackType specialAttackFlags;

   public float cooldown = 1f;
   public float specialAttackMultiplier = 1f;
   /// <summary>
   /// Cached sibling components, each filled on first access by the matching property below.
   /// </summary>
   private Character _character;
   private GridObject _gridObject;
   private BossTower _parentBossTower;
   private Targeter  _targeter;
   protected float _cooldownTimer;
   protected bool _running = false;

   public Character character {
      get {
         // Fetched lazily and cached. Unity's boolean check on a destroyed component is false, so
         // a destroyed cache is fetched again.
         if( !_character )
         {
            _character = GetComponent<Character>();
         }
         
         return _character;
      }
   }

   public GridObject gridObject {
        get {
           if( !_gridObject )
           {
              _gridObject = GetComponent<GridObject>();
           }
           
           return _gridObject;
        }
    }
   
   public BossTower bossTower {
      get {
         // Looked up on the parent rather than on this object. With no parent it stays null and
         // the lookup is retried on every access.
         if( _parentBossTower == null && transform.parent != null )
         {
            _parentBossTower = transform.parent.GetComponent<BossTower>();
         }

         return _parentBossTower;
      }
   }

   public Targeter targeter {
   	get {
   		if( !_targeter) {
   			_targeter = GetComponent<Targeter>();
   		}

   		return _targeter;
   	}
   }

   public float damage {
      get {
         float d = 0f;

         // The order of the checks decides the source when several owners exist; a Character wins
         // over a GridObject, which wins over a BossTower.
         if( character != null ) {
            d = character.attackPower;
         }
         else if( gridObject != null ){
            d = gridObject.unitDefinition.GetProperty( UnitPropertyType.Damage, gridObject.level );
         }
         else if( bossTower != null ){
            d = bossTower.attackPower;
         }

         return d;
      }
   }

   public float areaDamage {
       get {
           float d = 0f;

        

           if( character )
           {
               // Heroes reuse their attack power as area damage; other characters read the
               // AreaDamage property for their level.
               d = character.hero ? character.attackPower : character.unitDefinition.GetProperty(UnitPropertyType.AreaDamage, character.level); }
           else if( gridObject ) {
               d = gridObject.unitDefinition.GetProperty( UnitPropertyType.AreaDamage, gridObject.level );
           }

           return d;
       }
   }

   public virtual bool IsReady {
      get {
         return _cooldownTimer <= 0;
      }
   }

   public bool IsRunning {
      get {
         return _running;
      }
   }

   public float cooldownRemaining
   {
   	// Fraction of the cooldown still to run, clamped to 0..1; for example, 0.25 seconds left of a
   	// 1 second cooldown gives 0.25.
   	get { return Mathf.Clamp01(_cooldownTimer / cooldown); }
   }

   public void StartCooldown() {
      _cooldownTimer = cooldown;
   }

   public virtual void UpdateWillSkillDef( SkillDefinition def )
   {
      
   }

   public virtual void UpdateParameters( string param1, string param2 ) {

   }

   protected virtual void Update ()
   {
      if( _cooldownTimer > 0) {
         _cooldownTimer -= GameTime.deltaTime;
      }
   }
   public void Cancel() {
      // Stopping by name matches the string Activate uses to start DoRun.
      StopCoroutine("DoRun");
      _running = false;
   }

   public virtual bool Activate()
   {
      bool triggered = false;
      // Refuses while cooling down or while a previous run is still in progress, and returns false
      // so callers can tell nothing started.
      if( IsReady && !IsRunning )
      {
         _cooldownTimer = cooldown;
         StartCoroutine("DoRun");
         triggered = true;
      }

      return triggered;
   }

   protected virtual IEnumerator DoRun()
   {
      _running = true;
      
      // Run is nested inside DoRun so that _running stays true until the subclass coroutine has
      // finished.
      yield return StartCoroutine(Run());
      
      _running = false;
   }

   protected virtual IEnumerator Run() {
      yield break;
   }
}
