/*
 * Shows one selectable cell in a paged grid. A caller sets a target local position, and Tick eases
 * the cell toward it over 0.24 s; the first placement, and any call that is not animated, snaps
 * the cell there instead. Setting Selected stamps the time, so Tick can rock a selected cell about
 * Z and slerp an unselected one back to originalRotation. IsScrolling reports whether the ease is
 * still inside its window, and PerformAction passes the select sound's clip length on when
 * entering a new world.
 */
using UnityEngine;

public class GridCell : MasterBehaviour
{
    public BoxCollider Colli;

    const float animationDuration = 0.24f;

    /// <summary>
    /// Starts one duration before time zero, so once Time.time is at or past zero the ratio in Tick
    /// is at least 1 and an untouched cell sits at its target instead of lerping.
    /// </summary>
    float animationStartTime = -animationDuration;
    float selectedTime;
    bool selected;
    Vector3 startLocalPosition;
    Vector3 targetLocalPosition;
    protected Quaternion originalRotation = Quaternion.Euler(0, 180, 0);
    protected bool newlyLoaded = true;

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
            // The time is stamped on every set, deselection included, so the wobble phase restarts
            // from zero at each selection.
            selectedTime = Time.time;
        }
    }

    public void SetTargetLocalPositionAnimated(Vector3 targetLocalPosition, bool animated)
    {
        this.targetLocalPosition = targetLocalPosition;
        // No start position exists before the first placement, so the first call snaps and clears
        // newlyLoaded; later calls with animated true then ease.
        if (newlyLoaded || !animated)
        {
            newlyLoaded = false;
            transform.localPosition = targetLocalPosition;
        }
        else
        {
            // The ease starts from the current position, so retargeting mid-animation carries on
            // from wherever the cell is.
            startLocalPosition = transform.localPosition;
            animationStartTime = Time.time;
        }
    }

    public virtual bool Active
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public bool IsScrolling
    {
        get
        {
            var ratio = (Time.time - animationStartTime) / animationDuration;
            // The test is inclusive, so a ratio of exactly 1 still counts as scrolling.
            return ratio <= 1f;
        }
    }

    public virtual void SetDeleteMode(bool deleteMode)
    {
    }

    public override void Init()
    {
        InitComponent(ref Colli);
    }

    public virtual void PerformAction()
    {
        float soundDuration = 0;
        var worldSelectSound = JelliesAudioHubWorldSelect.Instance.SelectWorld;
        // When PlayEffect returns null, a duration of 0 is passed on.
        var worldSelectSource = WorldSelect.Audio.PlayEffect(worldSelectSound, 1, -1);
        if(worldSelectSource != null)
        {
            soundDuration = worldSelectSource.Source.clip.length;
        }

        WorldSelect.EnterNewWorld(soundDuration);
    }

    public override void Tick()
    {
        var ratio = (Time.time - animationStartTime) / animationDuration;
        if (ratio < 1f)
        {
            // Sin(ratio·π/2) eases out: at ratio 0.5 the cell is about 0.71 of the way there.
            transform.localPosition = Vector3.Lerp(startLocalPosition, targetLocalPosition, Mathf.Sin(ratio * Mathf.PI / 2));
        }
        else
        {
            transform.localPosition = targetLocalPosition;
        }

        // sin(t·3)·70 clamped to ±15 degrees holds near ±15 and swings quickly between them,
        // applied on top of originalRotation; the slerp by deltaTime·5 smooths both directions.
        transform.rotation = Quaternion.Slerp(transform.rotation, !Selected ? originalRotation :
                              Quaternion.Euler(0, 0, Mathf.Clamp(Mathf.Sin((Time.time - selectedTime) * 3) * 70, -15, 15)) * originalRotation,
                              Time.deltaTime * 5);

    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
