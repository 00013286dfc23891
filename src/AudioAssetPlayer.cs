/*
 * Gives a scene object its own pooled audio source. On Start it registers with the AudioManager,
 * takes a PoolableAudioSource from the ObjectPoolingManager, initializes that source with
 * audioAsset and plays it if playOnStart is set. Each public call first goes through
 * SetAudioSource, so calls made before Start still find a source. On destroy it unregisters and
 * returns the source to the pool, and when destroyOnDisabled is set, disabling destroys the whole
 * object.
 */
using NaughtyAttributes;
using UnityEngine;

public class AudioAssetPlayer : MonoBehaviour
{
    public AudioAsset_ScriptableObject audioAsset;
    public bool playOnStart;
    public bool destroyOnDisabled;

    [Space] [ReadOnly, SerializeField] private PoolableAudioSource _poolableAudioSource;

    public void PlayAudioClip()
    {
        SetAudioSource();
        _poolableAudioSource.PlayAudioClip();
        // The pooled source lives apart from this object, so it is moved to this object's current
        // position on each play.
        _poolableAudioSource.transform.position = transform.position;
    }

    public void DuckVolume(float duration = 0.5f)
    {
        SetAudioSource();
        _poolableAudioSource.DuckVolume(duration);
    }

    public void RestoreVolume(float duration = 0.5f)
    {
        SetAudioSource();
        _poolableAudioSource.RestoreVolume(duration);
    }

    public void SetPitch(float pitch)
    {
        SetAudioSource();
        _poolableAudioSource.SetPitch(pitch);
    }

    public void InitializeAudioSource(AudioAsset_ScriptableObject audio_asset)
    {
        // A null asset leaves the source with whatever it was last initialized with.
        if(audio_asset == null) return;
            
        SetAudioSource();
        _poolableAudioSource.InitializeAudioSource(audio_asset);
    }

    private void SetAudioSource()
    {
        // Only the first call takes an instance from the pool, spawned at the origin. Later calls
        // reuse the same source until OnDestroy puts it back.
        if (_poolableAudioSource == null)
            _poolableAudioSource =
                Singleton<ObjectPoolingManager>.Instance.Get(Singleton<AudioManager>.Instance.poolableAudioSourcePrefab,
                    Vector3.zero) as PoolableAudioSource;
    }

    private void Start()
    {
        Singleton<AudioManager>.Instance.RegisterAudioAssetPlayer(this);

        SetAudioSource();
        // When audioAsset is unset, this returns early, and a later PlayAudioClip plays an
        // uninitialized source.
        InitializeAudioSource(audioAsset);
        if (playOnStart) PlayAudioClip();
    }

    private void OnDestroy()
    {
        Singleton<AudioManager>.Instance.UnregisterAudioAssetPlayer(this);
        Singleton<ObjectPoolingManager>.Instance.Put(_poolableAudioSource);
    }

    private void OnDisable()
    {
        if (destroyOnDisabled) Destroy(gameObject);
    }
}
