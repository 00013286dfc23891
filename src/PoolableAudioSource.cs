using DG.Tweening;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class PoolableAudioSource : PoolableObject
{
    #region Private Fields
    private AudioSource            _audioSource;
    private AudioAsset_ScriptableObject _audioAsset;
    private Coroutine              _resetForStorageCoroutine;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        // Needs an AudioSource on the same GameObject.
        _audioSource = GetComponent<AudioSource>();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes the audio source with the given parameters.
    /// </summary>
    /// <param name="audio_asset">The audio asset to initialize the audio source with.</param>
    public void InitializeAudioSource(AudioAsset_ScriptableObject audio_asset)
    {
        _audioAsset = audio_asset;

        // Only set the clip if there is only one, otherwise we want to randomize it when played
        if (audio_asset.audioClips.Length == 1)
            _audioSource.clip = audio_asset.audioClips[0];

        _audioSource.loop                 = audio_asset.loop;
        _audioSource.priority             = audio_asset.priority;
        _audioSource.spatialBlend         = audio_asset.spacialMix;
        _audioSource.outputAudioMixerGroup = Singleton<AudioManager>.Instance.GetAudioMixerGroup(audio_asset.mixerGroupType);

        _audioSource.rolloffMode = audio_asset.rolloffMode;
        _audioSource.minDistance = audio_asset.minDistance;
        _audioSource.maxDistance = audio_asset.maxDistance;

        // When initialized we want to cancel the reset for storage coroutine
        if (_resetForStorageCoroutine != null)
            StopCoroutine(_resetForStorageCoroutine);
    }

    /// <summary>
    /// Resets the object for storage by starting a coroutine.
    /// </summary>
    public override void ResetForStorage()
    {
        _resetForStorageCoroutine = StartCoroutine(ResetForStorageCoroutine());
    }
    /// <summary>
    /// Plays the audio clip associated with the audio asset.
    /// Randomizes volume and pitch within specified ranges.
    /// Stops the reset for storage coroutine if it is currently running.
    /// </summary>
    public void PlayAudioClip()
    {
        if (!_audioAsset)
        {
            Debug.LogError("Audio Asset is not set!", this);
            return;
        }

        // A fade still running from DuckVolume is killed, so setting the volume directly undoes it.
        _audioSource.DOKill();
        _audioSource.volume = Random.Range(_audioAsset.volumeRange.x, _audioAsset.volumeRange.y);
        _audioSource.pitch  = Random.Range(_audioAsset.pitchRange.x, _audioAsset.pitchRange.y);

        // Get a random clip to play in the case that there is more than one clip
        if (_audioAsset.audioClips.Length > 1)
            _audioSource.clip = _audioAsset.audioClips[Random.Range(0, _audioAsset.audioClips.Length)];

        // Play the clip with a delay if the asset has one
        if (_audioAsset.playbackDelay > 0)
            _audioSource.PlayDelayed(_audioAsset.playbackDelay);
        else
            _audioSource.Play();

        // Cancel any reset for storage coroutine that is running
        if (_resetForStorageCoroutine != null)
            StopCoroutine(_resetForStorageCoroutine);
    }
    /// <summary>
    /// Fades out the audio source's volume over a specified duration if it's currently playing.
    /// </summary>
    /// <param name="duration">The duration of the fade out in seconds.</param>
    public void DuckVolume(float duration = 0.5f)
    {
        if (_audioSource.isPlaying)
            _audioSource.DOFade(0, duration);
    }

    /// <summary>
    /// Fades to a new random volume within the asset's range, not the volume set before ducking. It
    /// does nothing if the source is not playing.
    /// </summary>
    public void RestoreVolume(float duration = 0.5f)
    {
        if (_audioSource.isPlaying)
            _audioSource.DOFade(Random.Range(_audioAsset.volumeRange.x, _audioAsset.volumeRange.y), duration);
    }

    /// <summary>
    /// Sets the pitch of the audio source.
    /// </summary>
    /// <param name="pitch">The desired pitch value.</param>
    public void SetPitch(float pitch)
    {
        _audioSource.pitch = pitch;
    }
    #endregion

    #region Helper Functions

    /// <summary>
    /// Resets the state of the audio source and stops playback.
    /// </summary>
    /// <returns>An enumerator for the coroutine.</returns>
    private IEnumerator ResetForStorageCoroutine()
    {
        DuckVolume();
        // Waits the same 0.5 seconds as DuckVolume's default fade, so Stop only runs once the fade
        // has reached silence. Change both values together.
        yield return new WaitForSeconds(0.5f);

        isPooled = true;
        _audioSource.Stop();
        InvokeObjectStored();

        // Cleared so later cancel checks skip a coroutine that has already finished.
        _resetForStorageCoroutine = null;
    }

    #endregion
}
