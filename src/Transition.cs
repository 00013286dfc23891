/*
 * Serializable set of three durations for a screen fade: fading in, waiting, then fading out. The
 * constructor sets all three.
 */
using System;
using UnityEngine;

[Serializable]
public class Transition
{
    public float fadeInDuration;
    public float waitDuration;
    public float fadeOutDuration;

    public Transition(float fade_in_duration, float wait_duration, float fade_out_duration)
    {
        fadeInDuration = fade_in_duration;
        waitDuration = wait_duration;
        fadeOutDuration = fade_out_duration;
    }
}
