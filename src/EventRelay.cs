/*
 * Receives animation events and forwards them: the end of the rise animation fires
 * OnRiseAnimationEnd, and footstep events ask the shared FootprintService to stamp a print.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventRelay : MonoBehaviour
{
    public UnityEvent OnRiseAnimationEnd;
    
    public enum AnimationType
    {
        RiseAnimation,
        SitAnimation
    }
    #region Animations
    public void EndAnimation(AnimationType anim)
    {
        switch (anim)
        {
            case AnimationType.RiseAnimation:
                OnRiseAnimationEnd.Invoke();
                break;
            // The sit animation's end has no listener and is ignored.
            default:
                break;
        }
    }
    #endregion

    #region Footprint
    public void Footprint(Foot foot)
    {
        FootprintService.Instance.MakeFootprint(foot);
    }
    #endregion
}

public enum Foot
{
    Left, Right
}
