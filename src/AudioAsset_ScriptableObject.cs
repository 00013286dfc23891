/*
 * Holds the settings for one sound as an asset created from the editor menu: the clips to choose
 * from, volume and pitch ranges, mixer routing, and how the sound fades with distance in 3D. It
 * only stores values and plays nothing itself.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAudioAsset", menuName = "Drone Explorers/Audio Asset")]
public class AudioAsset_ScriptableObject : ScriptableObject
{
    public AudioClip[] audioClips;
    public bool loop = false;
    [Range(0, 1)] public float spacialMix = 0f;
    /// <summary>
    /// Unity's AudioSource priority runs from 0 (most important) to 256 (least), with 128 as the
    /// middle value.
    /// </summary>
    [Range(0, 256)] public int priority = 128;
    /// <summary>
    /// The slider stores the minimum in x and the maximum in y, so the default (1, 1) fixes the
    /// volume at full.
    /// </summary>
    [MinMaxSlider(0, 1)] public Vector2 volumeRange = new Vector2(1f, 1f);
    [MinMaxSlider(0, 2)] public Vector2 pitchRange = new Vector2(1f, 1f);

    public AudioMixerGroupType mixerGroupType;

    [Header("3D Sound Settings")]
    public AudioRolloffMode rolloffMode = AudioRolloffMode.Linear;
    [Min(0f)] public float minDistance = 5f;
    [Min(0f)] public float maxDistance = 25f;

    /// <summary>
    /// Seconds before the clip plays.
    /// </summary>
    public float playbackDelay = 0f;
}
