/*
 * Runs a bomb's fuse countdown and then its blast. Tapping, magic or being caught in another
 * explosion starts the countdown, each with a different length. During the countdown the bomb
 * jitters in place, shows fuse particles and keeps a fuse loop playing. Afterwards it fires the
 * explosion effect, calls the base explosion handling and plays the trigger sound. It then passes
 * every object or jelly collider in a widened area around itself to the shared victim collector,
 * which explodes them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Math = System.Math;

public class BombObject : JObjectView
{
    bool exploding;
    public ParticleSystem fuse;
    public SALoop fuseSound;


    SASource fuseSoundSource;

    BombVictimCollector bombVictimCollector = new BombVictimCollector();
    
    public override void OnTap()
    {
        if (TriggerOnTap)
        {
            Expolde(2);
        }
    }


    void Expolde(float duration)
    {

        // Once a countdown is running, later triggers are ignored, so a chain reaction reaching
        // this bomb again does not restart its fuse.
        if (exploding) return;
        // Any other coroutine on this behaviour is halted before the delete animation and the
        // countdown start.
        StopAllCoroutines();
        StartCoroutine(PrepareDeleteAnimation(.3f));
        StartCoroutine(ExpoldeCo(duration));
    }


    IEnumerator ExpoldeCo(float duration)
    {
        Locked = true; // so it doesn't block the spawning of the explosion
        exploding = true;

        if (fuse != null)
            fuse.Play();

        float time = 0;
        // Each frame's jitter is added to the start position, so the offsets of up to ±0.05 on x
        // and y never build up.
        var orgPos = transform.position;
        while (time < duration)
        {
            // Called every frame with the previous source passed back in.
            fuseSoundSource = Jellies.Audio.PlayLoop(fuseSound, fuseSoundSource);

            transform.position = orgPos + new Vector3(rand(), rand(), 0);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        RootBehaviour<Jellies>.Instance.particles.FireEffect(
            ref RootBehaviour<Jellies>.Instance.particles.BombExplotion, // particle prefab
            rootObject.Center + new Vector3(0, 0, -2) // position
            );
        base.HandleExplosion();
        Jellies.Audio.PlayEffect(TriggerSound, 1, -1);

        // kill all enmies around!


        Rect explosionArea = new Rect(rootObject.Center - rootObject.Size / 2, rootObject.Size);
        explosionArea = explosionArea.Expand(1.0f);
        // The collector is reused between explosions, so it is cleared before the visit and only
        // told to explode after all colliders have been gathered.
        bombVictimCollector.Reset();
        Jellies.CurrentWorld.CurrentRealm.CollisionSystem.VisitCollidersWithinRect(explosionArea, CollisionLayerMask.ObjectsAndJelliesMask, bombVictimCollector);
        bombVictimCollector.Explode();


    }


    float rand()
    {
        return UnityEngine.Random.Range(-.05f, .05f);
    }


    /// <summary>
    /// A blast from elsewhere gives a 0.5 s fuse, against 2 s for a tap and 0.75 s for magic.
    /// </summary>
    public override void HandleExplosion()
    {
        Expolde(.5f);
    }

    public override void MagicTrigger()
    {
        if (TriggerOnMagic)
        {
            Expolde(.75f);
            FireMagicEffect();
        }
    }




}
