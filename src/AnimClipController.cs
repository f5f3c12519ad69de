/*
 * Pauses, resumes and frame-steps one Animator on layer 0, acting only when ReferredClip is among
 * the clips that layer is currently playing. Pausing sets Animator.speed to 0. Every jump or step
 * pauses first, then replays the current state at a normalized time derived from the clip's frame
 * rate and length.
 */
using UnityEngine;

public class AnimClipController : MonoBehaviour
{
    public Animator ReferredAnimator;
    public AnimationClip ReferredClip;


    // Start is called before the first frame update
    public void Start()
    {
    }

    public void JumpToFrame(int frame)
    {
        for (int i = 0; i < ReferredAnimator.GetCurrentAnimatorClipInfo(0).Length; i++)
        {
            if (ReferredAnimator.GetCurrentAnimatorClipInfo(0)[i].clip.name.Equals(ReferredClip.name))
            {
                Pause();
                var clip = ReferredAnimator.GetCurrentAnimatorClipInfo(0)[i].clip;
                // Converts the frame into normalized time: frame 30 of a 2 s clip at 30 fps gives
                // 30 / (30 * 2) = 0.5.
                var normalizedTime = frame / (clip.frameRate * clip.length);
                ReferredAnimator.Play(ReferredAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, normalizedTime);
            }
        }
    }

    void AdjacentFrame(bool next = true)
    {
        for (int i = 0; i < ReferredAnimator.GetCurrentAnimatorClipInfo(0).Length; i++)
        {
            if (ReferredAnimator.GetCurrentAnimatorClipInfo(0)[i].clip.name.Equals(ReferredClip.name))
            {
                Pause();
                var clip = ReferredAnimator.GetCurrentAnimatorClipInfo(0)[i].clip;
                // Rounding moves a time that falls between frames to the nearest frame before
                // stepping. On looping states, normalizedTime goes past 1, so the frame count
                // keeps growing across loops instead of restarting each cycle.
                var curFrame = (int)Mathf.Round(ReferredAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime *
                                                clip.length * clip.frameRate);
                curFrame = next ? curFrame + 1 : curFrame - 1;
                var normalizedTime = curFrame / (clip.frameRate * clip.length);
                ReferredAnimator.Play(ReferredAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, normalizedTime);
            }
        }
    }

    public void NextFrame()
    {
        AdjacentFrame();
    }

    public void PreviousFrame()
    {
        AdjacentFrame(false);
    }

    public void PlayPause()
    {
        // Any nonzero speed counts as playing and switches to 0, including a speed set by
        // PlayFast. Resuming always uses speed 1, not the previous speed.
        if (ReferredAnimator.speed == 0)
            ReferredAnimator.speed = 1;
        else
            ReferredAnimator.speed = 0;
    }

    public void Pause()
    {
        ReferredAnimator.speed = 0;
    }

    public void Play()
    {
        ReferredAnimator.speed = 1;
    }

    public void PlayFast(float speed)
    {
        ReferredAnimator.speed = speed;
    }
}
