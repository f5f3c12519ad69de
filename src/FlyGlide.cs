/*
 * Sets the animator bool "flying?" at random, true with about even odds.
 */
using UnityEngine;

public class FlyGlide : MonoBehaviour
{
    public Animator Mator;
    public void RandomAnimation(){
        Mator.SetBool("flying?",Random.value>.5f);
    }
}
