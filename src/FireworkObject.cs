/*
 * Plays a firework when it is tapped, caught in a blast or triggered by magic. The object shakes
 * while its fuse burns, the rocket child rises, a blast hits objects and jellies around where it
 * stopped, and the rocket regrows at its launch spot. ExplodeCo runs FuseCo, MoveCo,
 * PerformExplosion and RestoreCo in that order. The exploding flag covers the whole chain, so
 * repeat triggers are ignored and Tick leaves the fuse burning.
 */
using System.Collections;
using UnityEngine;

public class FireworkObject : JObjectView
{
    public ParticleSystem fuse;
    public SALoop fuseSound;
    public Transform StickTransform;
    public Transform FireworkTransform;
    public int UpwardsMovement = 5;
    private BombVictimCollector bombVictimCollector = new BombVictimCollector();
    private SASource fuseSoundSource;
    /// <summary>
    /// Set first thing in ExplodeCo and cleared only after the rocket has regrown.
    /// </summary>
    private bool exploding;
    private const float MOVE_DURATION = 1f;

    public override void Tick()
    {
        base.Tick();
        if (!exploding && fuse != null)
        {
            fuse.Stop();
        }
    }

    public override void OnTap()
    {
        if (TriggerOnTap)
        {
            // A tap gives a 1 s fuse, a chained blast 0.5 s and magic 0.75 s; every trigger rises
            // for 1 s.
            Explode(MOVE_DURATION, MOVE_DURATION);
        }
    }

    private void Explode(float fuseDuration, float moveDuration)
    {
        if (exploding)
        {
            return;
        }
        
        // Coroutines already running on this component are cancelled first. ExplodeCo sets
        // exploding before its first yield, so a second trigger in the same frame already returns
        // early.
        StopAllCoroutines();
        StartCoroutine(PrepareDeleteAnimation(0.3f));
        StartCoroutine(ExplodeCo(fuseDuration, moveDuration));
    }

    private IEnumerator FuseCo(float fuseDuration)
    {
        if (fuse != null)
        {
            fuse.Play();
        }
        
        float time = 0.0f;
        Vector3 orgPos = transform.position;

        while (time < fuseDuration)
        {
            fuseSoundSource = Jellies.Audio.PlayLoop(fuseSound, fuseSoundSource);
            // The shake is up to 0.05 on x and y around the spot captured at the start, and that
            // spot is restored exactly once the fuse time has passed.
            transform.position = orgPos + new Vector3(rand(), rand(), 0);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        transform.position = orgPos;
    }
    
    private IEnumerator MoveCo(float moveDuration)
    {
        Vector3 fireworkOrgLocalPos = FireworkTransform.localPosition;
        float moveStartTime = Time.time;
        bool collided = false;
        
        while (Time.time - moveStartTime < moveDuration)
        {
            fuseSoundSource = Jellies.Audio.PlayLoop(fuseSound, fuseSoundSource);
            float progress = Mathf.Clamp01((Time.time - moveStartTime) / moveDuration);
            
            // Height grows with progress cubed, so the rise starts slow and speeds up, while the
            // shake fades linearly. With UpwardsMovement 5 at progress 0.5, the rocket is 0.625 up
            // with a shake of at most 0.025.
            FireworkTransform.localPosition = fireworkOrgLocalPos +
                Vector3.up * UpwardsMovement * Mathf.Pow(progress, 3) +
                new Vector3(rand(), rand(), 0) * (1 - progress);

            // Stops rising early when the rocket touches what a character collides with (jelly, the
            // world, a blocking object or a platform); the explosion then happens where it stopped.
            if (Jellies.CollisionSystem.HitTest((Vector2)FireworkTransform.position, CollisionLayerMask.CharacterLayerMask))
            {
                collided = true;
                break;
            }
            
            yield return null;
        }
        
        // Fallback to ensure movement completes
        if (!collided)
        {
            FireworkTransform.localPosition = fireworkOrgLocalPos + Vector3.up * UpwardsMovement;
        }
    }
    
    private void PerformExplosion(Vector3 explosionPosition)
    {
        RootBehaviour<Jellies>.Instance.particles.FireEffect(
            ref RootBehaviour<Jellies>.Instance.particles.FireworkExplosion, 
            explosionPosition + new Vector3(0,0,-2));
        
        Jellies.Audio.PlayEffect(TriggerSound);
        
        // The hit area is the grid cell of the blast point, sized like the root object and widened
        // by Expand(1f); colliders of objects and jellies inside it are collected, then exploded
        // together.
        Rect explosionRect = new Rect(
            GridUtils.PositionToGridPosition(explosionPosition),
            rootObject.Size
        );
        explosionRect = explosionRect.Expand(1f);
        
        bombVictimCollector.Reset();
        Jellies.CurrentWorld.CurrentRealm.CollisionSystem.VisitCollidersWithinRect(
            explosionRect,
            CollisionLayerMask.ObjectsAndJelliesMask,
            bombVictimCollector,
            Vector2.zero);
        bombVictimCollector.Explode();
    }
    
    private IEnumerator RestoreCo(Vector3 originalPosition)
    {
        float startScale = 0.1f;
        float targetScale = 1f;
        float respawnStartTime = Time.time;
        float respawnDuration = 0.3f;
        
        // Stop fuse
        if (fuse != null && fuse.isPlaying)
        {
            fuse.Stop();
        }
        
        // Restore firework
        while (Time.time - respawnStartTime < respawnDuration)
        {
            float progress = Mathf.Clamp01((Time.time - respawnStartTime) / respawnDuration);
            float scale = Mathf.Lerp(startScale, targetScale, progress);
            FireworkTransform.localScale = Vector3.one * scale;
            // Position scales with size, so the rocket grows outward from its parent's origin to
            // its launch spot; halfway through the 0.3 s, both factors are 0.55.
            FireworkTransform.localPosition = originalPosition * scale;
            yield return null;
        }
        
        FireworkTransform.localScale = Vector3.one;
        FireworkTransform.localPosition = originalPosition;
    }

    private IEnumerator ExplodeCo(float fuseDuration, float moveDuration)
    {
        Locked = true;
        exploding = true;
        
        // Phase 1: Fuse
        yield return StartCoroutine(FuseCo(fuseDuration));
        
        // Phase 2: Move Upwards
        Vector3 fireworkOrgLocalPos = FireworkTransform.localPosition;
        // The launch spot was read before this rise, so RestoreCo regrows the rocket there rather
        // than at the blast point.
        yield return StartCoroutine(MoveCo(moveDuration));
        
        // Phase 3: Explode
        Vector3 explosionPosition = FireworkTransform.position;
        PerformExplosion(explosionPosition);
        
        // Phase 4: Respawn
        yield return StartCoroutine(RestoreCo(fireworkOrgLocalPos));
        
        Locked = false;
        exploding = false;
    }

    private float rand()
    {
        return Random.Range(-0.05f, 0.05f);
    }

    public override void HandleExplosion()
    {
        Explode(0.5f, MOVE_DURATION);
    }
    
    public override void MagicTrigger()
    {
        if (TriggerOnMagic)
        {
            Explode(0.75f, MOVE_DURATION);
            FireMagicEffect();
        }
    }
}
