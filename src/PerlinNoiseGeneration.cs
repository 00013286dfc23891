/*
 * Samples layered Perlin noise at a 2D point.
 */
using UnityEngine;

public static class PerlinNoiseGeneration
{
    /// <summary>
    /// Amplitude-weighted mean of the octaves' Perlin noise, in [0, 1).
    /// </summary>
    public static float GetNoiseValue(Vector2 position, PerlinNoiseOctave[] octaves)
    {
        float noise = 0f;
        float amplitude_sum = 0f;
        foreach (PerlinNoiseOctave octave in octaves)
        {
            noise += octave.amplitude * Mathf.PerlinNoise(position.x * octave.frequency, position.y * octave.frequency);
            amplitude_sum += octave.amplitude;
        }

        // A total amplitude of zero or less, as with no octaves, gives 0. Example: amplitudes 1
        // and 3 sampling 0.2 and 0.6 give 2.0 / 4 = 0.5.
        return amplitude_sum > 0f ? Mathf.Clamp(noise / amplitude_sum, 0f, 0.9999f) : 0f;
    }
}
