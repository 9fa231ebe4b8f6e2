/*
 * Drives a modifier icon through its lifetime. While a fade-in animation plays, the icon tracks
 * its owner in world space. Once animEnd is set, it is moved to the GUI layer and GUI camera at
 * the same screen spot, then glides to finalTarget. Separately, each frame counts timeline down
 * from the modifier's duration, plays the fade-out so it finishes as time runs out, and destroys
 * the object at zero.
 */
using UnityEngine;
using System.Collections;

public class ModifierApplier : MonoBehaviour
{
    public float iconMoveSpeed = 75f;
    public ComponentModifier modifier;
    public bool childComponents;
    public string modifierBehavior;
    public Transform finalTarget;
    public AnimationClip fadeInAnimation;
    public AnimationClip fadeOutAnimation;

    [HideInInspector] public GameObject owner;
    /// <summary>
    /// Remaining seconds. It is set in Start and counted down by UpdateTime.
    /// </summary>
    [HideInInspector] public float timeline;

    private Animator anim;
    /// <summary>
    /// Gates FollowOwner's loop. It is set by EndAnimation, or in Start when there is no fade-in
    /// clip.
    /// </summary>
    private bool animEnd;

    #region Private functions

    IEnumerator FollowOwner()
    {
        while (!animEnd)
        {
            // A null owner leaves the icon where it is, but the loop keeps waiting for animEnd.
            if (owner != null)
            {
                transform.position = owner.transform.position;
            }
            yield return null;
        }

        // Going through screen coordinates keeps the icon at the same visible spot when it
        // switches to the GUI camera.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        SetLayer(LayerMask.NameToLayer("GUI"));

        Camera guiCam = GameObject.Find("GUI-Camera").camera;
        gameObject.transform.position = guiCam.ScreenToWorldPoint(screenPos);
        yield return StartCoroutine(GotoTarget());
    }

    private void SetLayer(int layer)
    {
        gameObject.layer = layer;
        // Only direct children are relabelled; deeper descendants keep their layer.
        foreach (Transform child in transform)
        {
            child.gameObject.layer = layer;
        }
    }

    IEnumerator GotoTarget()
    {
        if (finalTarget != null)
        {
            // MoveTowards never overshoots, so the loop ends within 0.01 units. At speed 75 and 60
            // frames per second, the icon moves 1.25 units per frame.
            while (Vector3.Distance(finalTarget.position, transform.position) > 0.01)
            {
                transform.position = Vector3.MoveTowards(
                    transform.position,
                    finalTarget.position,
                    Time.deltaTime * iconMoveSpeed);

                yield return null;
            }
        }

        yield return null;
    }

    #endregion

    #region Public functions

    public void EndAnimation()
    {
        animEnd = true;
    }

    private void UpdateTime()
    {
        // A non-positive timeline means no countdown, so a zero duration never destroys the object
        // here.
        if (timeline <= 0)
            return;

        timeline -= Time.deltaTime;
        if (timeline <= 0)
        {
            timeline = 0;
            Destroy(gameObject);
            return;
        }

        // End effect
        if (fadeOutAnimation != null && timeline - fadeOutAnimation.length <= 0)
        {
            anim.Play(fadeOutAnimation.name);
            fadeOutAnimation = null;
        }
    }

    #endregion

    void Start()
    {
        anim = GetComponent<Animator>();
        if (fadeInAnimation != null)
        {
            anim.Play(fadeInAnimation.name);
        }
        else
        {
            animEnd = true;
        }

        // Start runs before the first Update, so the countdown begins from the full duration.
        timeline = modifier.duration;

        StartCoroutine(FollowOwner());
    }

    void Update()
    {
        UpdateTime();
    }
}
