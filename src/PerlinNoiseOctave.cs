/*
 * One noise layer: coordinate scale and weight in the blend.
 */
using System;

[Serializable]
public class PerlinNoiseOctave
{
    public float frequency = 0.1f;
    public float amplitude = 1f;
}
