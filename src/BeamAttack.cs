/*
 * Drives a tower that holds up to one target per LineRenderer and damages every held target each
 * time Run executes. Each frame, Update drops targets that are destroyed or out of range. It then
 * draws each beam from the source to a point on the camera ray through the target, places a pooled
 * hit effect in that beam's slot, and hides the unused slots. In single-target mode an activation
 * switches the beam on and beamTime accumulates, so damageScalingCurve scales the damage by how
 * long the beam has been held. StopBeam clears the targets and switches the beam off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using OBREZA;

public class BeamAttack : BaseAbility {

   public LineRenderer[] beams;

   public float range = 9.0f;
 
   public Transform source;

   List<Transform> targets = new List<Transform>();

   public AnimationCurve damageScalingCurve;

   bool beamIsOn = false;
   float beamTime = 0f;

   Damage _damage;

   /// <summary>
   /// One target per beam renderer, so the length of the beams array is the multi-target limit.
   /// </summary>
   public int maxTargets{
      get{
         return beams.Length;
      }
   }

   public int targetCount{
      get{
         return targets.Count;
      }
   }

   public bool canAcceptTarget {
      get {
         if( isSingleTargetMode ) {
            return targetCount < 1;
         }
         else {
            return targetCount < maxTargets;
         }
      }
   }

   public bool isSingleTargetMode { get; set; }

   public Vector3 sourcePt{
      get{
         Vector3 src = Vector3.zero;
         if( source != null ){
            src = source.position;
         }
         return src;
      }
   }

   public Damage damage{
      get{
         if( !_damage )
         {
            _damage = GetComponent<Damage>();
         }

         return _damage;
      }
   }


   public void AddTarget( Transform target ) {
      // Adding a target restarts the damage curve. Stale targets are pruned before the capacity
      // check, so a dead target frees its slot for the new one.
      beamTime = 0f;
      UpdateTargets();
      if( targetCount < maxTargets ) {
         targets.Add( target );
      }
   }

   public bool ContainsTarget( Transform target ) {
      return targets.Contains( target );
   }

   public override bool Activate()
   {
      bool success = base.Activate();

      // beamTime resets only when the beam first turns on. Later activations while it stays on
      // keep accumulating, so the curve keeps advancing under continuous fire.
      if( success && isSingleTargetMode && beamIsOn == false ) {
         beamIsOn = true;
         beamTime = 0f;
      }

      return success;
   }

   Camera _beamCamera;
   Transform[] hitEffects = new Transform[5];
   protected override void Update ()
   {
      base.Update();

      if( _beamCamera == null ) {

         // The camera is looked up by layer once and cached; the beam geometry below projects
         // through it.
         _beamCamera = NGUITools.FindCameraForLayer(gameObject.layer);
      }


      if( beamIsOn ) {
         beamTime += GameTime.deltaTime;
      }

      if( targets.Count > 0 )
      {
         UpdateTargets();
         if( targets.Count <= 0 )
         {
            DisableBeams();
            return;
         }

         for (int i = 0; i < targets.Count; i++)
         {
            Transform target = targets[i];
            beams[i].gameObject.SetActive(true);

            Vector3 targetOffset = Vector3.zero;
            BoxCollider box = target.GetComponent<BoxCollider>();
            // Aims at the centre of the box collider when there is one, otherwise at the
            // transform's origin.
            if (box != null)
            {
               targetOffset = box.center;
            }

            if (hitEffects[i] == null)
            {
               // Hit effects are pooled once per beam slot and reused; hitEffects holds 5 slots, so
               // more than 5 beams would overflow it.
               hitEffects[i] = PoolManager.Pools["main"].Spawn("InfernoTower_BeamHit", target.position, Quaternion.Euler(-90f, 0f, 0f));
            }

            Vector3 targetPt = target.position + targetOffset;

            Vector3 beamAngle = new Vector3(-0.5f, -0.7f, 0.5f).normalized;
            Vector3 beamAngleInv = beamAngle * -1f;


            Ray beamRay = _beamCamera.ScreenPointToRay( _beamCamera.WorldToScreenPoint( targetPt ) );
            Ray sourceRay = _beamCamera.ScreenPointToRay( _beamCamera.WorldToScreenPoint( sourcePt ) );


            // The camera-to-source distance is reused along the target's ray, so the beam ends at
            // the same depth from the camera as the source. The hit effect sits half a unit nearer
            // the camera than the beam's end.
            float distFromCamToBeam = Vector3.Distance( sourceRay.origin, sourcePt );

            

            Vector3 beamHitPoint = beamRay.GetPoint( distFromCamToBeam );
            Vector3 particleHitPoint = beamRay.GetPoint( distFromCamToBeam - 0.5f );


            float deltaY = (targetPt.y - sourcePt.y)  / beamAngle.y;

            targetPt += beamAngleInv * deltaY;


            float PLANE_DISTANCE = 25f;

            beams[i].SetPosition(0, sourcePt);
            beams[i].SetPosition(1, beamHitPoint);

            hitEffects[i].position = particleHitPoint;

            if( beams[i].gameObject.activeSelf == false ) {
               beams[i].gameObject.SetActive( true );
            }

            if( hitEffects[i].gameObject.activeSelf == false ) {
               hitEffects[i].gameObject.SetActive( true );
            }

            // The texture repeats once per 25 units of beam length; a 50 unit beam tiles it twice
            // instead of stretching it.
            beams[i].GetComponent<Renderer>().material.mainTextureScale	= new Vector2( Vector3.Distance( sourcePt, beamHitPoint ) / PLANE_DISTANCE, 1f);


         }

         // Slots beyond the current target count are hidden so beams of dropped targets vanish.
         for (int i = targets.Count; i < beams.Length; i++)
         {
            beams[i].gameObject.SetActive(false);
            if (hitEffects[i] != null)
            {
               hitEffects[i].gameObject.SetActive(false);
            }
         }
      }
      else
      {
         // With no targets the beam switches off, so the next single-target activation restarts
         // beamTime.
         beamIsOn = false;
         DisableBeams();
      }
   }

   private void OnDisable()
   {
      for (int i = 0; i < hitEffects.Length; i++)
      {
         if (hitEffects[i] != null)
         {
            // Pooled effects go back to the pool, and Update spawns them again once enabled.
            if (PoolManager.Pools.ContainsKey("main")) PoolManager.Pools["main"].Despawn(hitEffects[i]);
            hitEffects[i] = null;
         }
      }
   }

   public void StopBeam() {
      beamIsOn = false;
      targets.Clear();
      DisableBeams();
   }

   /// <summary>
   /// Rebuilds the list in order, keeping only live targets in range. In any inferno mode other
   /// than MultiTarget only the first surviving target is kept.
   /// </summary>
   void UpdateTargets() {
      List<Transform> newTargets = new List<Transform>();
      foreach( Transform target in targets )
      {
         if( target != null && InAttackRange( target ) ) {

            if(  gridObject.mapObject.infernoMode == InfernoTower.Mode.MultiTarget )
            {
               newTargets.Add( target );
            } else if( newTargets.Count < 1 )
            {
               newTargets.Add( target );
            }
         }
      }
      targets = newTargets;
   }


   /// <summary>
   /// Measured on the ground plane, ignoring height, so a target high above the tower is judged by
   /// horizontal distance only.
   /// </summary>
   bool InAttackRange( Transform target ) {
      Vector3 towerpos = transform.position;
      Vector3 targetpos = target.position;
      towerpos.y = 0.0f;
      targetpos.y = 0.0f;
      if( Vector3.Distance( towerpos, targetpos ) > range ) {
         return false;
      }

      return true;
   }

   void DisableBeams() {
      for( int i = 0; i < beams.Length; i++ ) {
         beams[i].gameObject.SetActive( false );
      }

      for( int i = 0; i < hitEffects.Length; i++ )
      {
         if( hitEffects[i] != null )
         {
            hitEffects[i].gameObject.SetActive( false );
         }
      }
   }


   protected override IEnumerator Run() {
      UpdateTargets();

      for (int i = 0; i< targets.Count; i++)
      {
         var target = targets[i];
         if (isSingleTargetMode && beamIsOn)
         {
            // The scale is read from the curve at the seconds the beam has been on; if the curve
            // reads 2 at 3 seconds, damage is doubled at that point.
            float scaleFactor = damageScalingCurve.Evaluate(beamTime);
            damage.DealDamage(target, scaleFactor);
         }
         else
         {
            // Outside single-target beam mode every held target takes unscaled damage.
            damage.DealDamage(target, 1f);
         }


         MasterAudio.PlaySoundAndForget("se_070");

      }

      yield break;
   }
}
