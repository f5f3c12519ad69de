/*
 * Gives several Animators the same pause, resume and frame-step controls at once. Each
 * ReferredAnimator[j] is paired with ReferredClip[j] by index. Start records each animator's
 * initial speed in AnimatorSpeed.
 */
using UnityEngine;

public class AnimClipControllerArray : MonoBehaviour
{
    public Animator[] ReferredAnimator;
    public AnimationClip[] ReferredClip;
    private float[] AnimatorSpeed;

    // Start is called before the first frame update
    public void Start()
    {
        AnimatorSpeed = new float[ReferredAnimator.Length];
        for (var j = 0; j < ReferredAnimator.Length; j++)
        {
            AnimatorSpeed[j] = ReferredAnimator[j].speed;
        }
    }

    public void JumpToFrame(int frame)
    {
        for (int j = 0; j < ReferredAnimator.Length; j++)
        {
            for (int i = 0; i < ReferredAnimator[j].GetCurrentAnimatorClipInfo(0).Length; i++)
            {
                // ReferredClip is indexed with the same j. It therefore needs at least as many
                // entries as ReferredAnimator, or this line throws IndexOutOfRangeException.
                if (ReferredAnimator[j].GetCurrentAnimatorClipInfo(0)[i].clip.name.Equals(ReferredClip[j].name))
                {
                    // Pause stops every animator, not only animator j. A match on any one animator
                    // therefore freezes the whole set, and animators without a match stay at their
                    // current time.
                    Pause();
                    var clip = ReferredAnimator[j].GetCurrentAnimatorClipInfo(0)[i].clip;
                    var normalizedTime = frame / (clip.frameRate * clip.length);
                    ReferredAnimator[j].Play(ReferredAnimator[j].GetCurrentAnimatorStateInfo(0).fullPathHash, -1,
                        normalizedTime);
                }
            }
        }
    }

    void AdjacentFrame(bool next = true)
    {
        for (int j = 0; j < ReferredAnimator.Length; j++)
        {
            for (int i = 0; i < ReferredAnimator[j].GetCurrentAnimatorClipInfo(0).Length; i++)
            {
                if (ReferredAnimator[j].GetCurrentAnimatorClipInfo(0)[i].clip.name.Equals(ReferredClip[j].name))
                {
                    Pause();
                    var clip = ReferredAnimator[j].GetCurrentAnimatorClipInfo(0)[i].clip;
                    // Each animator's frame is read from its own state and clip. Animators at
                    // different times each move one frame from where they are, not to a shared
                    // frame.
                    var curFrame = (int)Mathf.Round(
                        ReferredAnimator[j].GetCurrentAnimatorStateInfo(0).normalizedTime *
                        clip.length * clip.frameRate);
                    curFrame = next ? curFrame + 1 : curFrame - 1;
                    var normalizedTime = curFrame / (clip.frameRate * clip.length);
                    ReferredAnimator[j].Play(ReferredAnimator[j].GetCurrentAnimatorStateInfo(0).fullPathHash, -1,
                        normalizedTime);
                }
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
        // Each animator toggles based on its own speed. In a mixed set where some are stopped and
        // some are moving, the states swap instead of all pausing or all playing.
        for (int i = 0; i < ReferredAnimator.Length; i++)
        {
            if (ReferredAnimator[i].speed == 0)
                ReferredAnimator[i].speed = 1;
            else
                ReferredAnimator[i].speed = 0;
        }
    }

    public void Pause()
    {
        for (int i = 0; i < ReferredAnimator.Length; i++)
        {
            ReferredAnimator[i].speed = 0;
        }
    }

    public void Play()
    {
        for (int i = 0; i < ReferredAnimator.Length; i++)
        {
            ReferredAnimator[i].speed = 1;
        }
    }
}
