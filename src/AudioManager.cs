/*
 * Plays the game's music and ambient loops and sets mixer volumes from saved player preferences.
 * Music alternates between two players: each PlayMusic flips _firstMusicIsPlaying, starts the new
 * asset on the player the flag now points to and ducks the other one. StopMusic and
 * SetCurrentMusicPitch therefore act on whichever player the flag marks as current. Start restores
 * the four saved volumes, subscribes to loading events, and starts the main theme and both
 * ambients. Only after a load finalizes does it subscribe to game phase, next-day and UI state
 * events, which then choose the themes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>
{
    public AudioAsset_ScriptableObject mainTheme;
    public AudioAsset_ScriptableObject resolutionTheme;
    public AudioAsset_ScriptableObject resultTheme;
    public AudioAsset_ScriptableObject morningDialogTheme;
    public AudioAsset_ScriptableObject eveningDialogTheme;

    [Header("References")]
    public AudioMixer mixer;
    public AudioMixerGroup musicMixerGroup;
    public AudioMixerGroup gameplayMixerGroup;
    public AudioMixerGroup uiMixerGroup;
    public AudioAssetPlayer musicOneAudioPlayer;
    public AudioAssetPlayer musicTwoAudioPlayer;
    public AudioAssetPlayer planetAmbientAudioPlayer;
    public AudioAssetPlayer shipAmbientAudioPlayer;
    [Tooltip("Plays if the day ends sooner than the timer unless less than 1.5 seconds are remaining")]
    public AudioAssetPlayer resolutionJingleAudioPlayer;
    public AudioAssetPlayer nightToMorningTransitionAudioPlayer;
    [Space]
    public PoolableAudioSource poolableAudioSourcePrefab;

    [Header("Settings")]
    public float transitionDuration = 1f;
    
    /// <summary>
    /// False before the first PlayMusic, so the first call flips it to true and uses
    /// musicOneAudioPlayer.
    /// </summary>
    private bool _firstMusicIsPlaying;
    /// <summary>
    /// Filled and emptied by RegisterAudioAssetPlayer and UnregisterAudioAssetPlayer; List.Add
    /// accepts duplicates and Remove drops only the first match.
    /// </summary>
    private List<AudioAssetPlayer> _audioAssetPlayers = new List<AudioAssetPlayer>();

    public AudioMixerGroup GetAudioMixerGroup(AudioMixerGroupType audio_mixer_group_type)
    {
        // Any value other than the three listed groups throws ArgumentOutOfRangeException rather
        // than returning null.
        return audio_mixer_group_type switch
        {
            AudioMixerGroupType.Music => musicMixerGroup,
            AudioMixerGroupType.Gameplay => gameplayMixerGroup,
            AudioMixerGroupType.UI => uiMixerGroup,
            _ => throw new ArgumentOutOfRangeException(nameof(audio_mixer_group_type), audio_mixer_group_type, null)
        };
    }
    
    public void PlayPlanetAmbient()
    {
        // Both ambients keep playing from Start on, so switching between them only moves volume,
        // ducking one and restoring the other over transitionDuration.
        shipAmbientAudioPlayer.DuckVolume(transitionDuration);
        planetAmbientAudioPlayer.RestoreVolume(transitionDuration);
    }

    public void PlayShipAmbient()
    {
        shipAmbientAudioPlayer.RestoreVolume(transitionDuration);
        planetAmbientAudioPlayer.DuckVolume(transitionDuration);
    }
    
    private void PlayMusic(AudioAsset_ScriptableObject audio_asset)
    {
        // A missing asset stops the music without flipping the flag, so the flag keeps pointing at
        // the player that is being ducked.
        if (!audio_asset)
        {
            StopMusic();
            return;
        }

        // Trace: with the flag false, theme A sets it true and starts A on player one; the next
        // call sets it false and starts B on player two while player one is ducked.
        _firstMusicIsPlaying = !_firstMusicIsPlaying;

        if (_firstMusicIsPlaying)
        {
            musicTwoAudioPlayer.DuckVolume(transitionDuration);
            musicOneAudioPlayer.InitializeAudioSource(audio_asset);
            musicOneAudioPlayer.PlayAudioClip();
            musicOneAudioPlayer.RestoreVolume(transitionDuration);
        }
        else
        {
            musicOneAudioPlayer.DuckVolume(transitionDuration);
            musicTwoAudioPlayer.InitializeAudioSource(audio_asset);
            musicTwoAudioPlayer.PlayAudioClip();
            musicTwoAudioPlayer.RestoreVolume(transitionDuration);
        }
    }

    private void StopMusic()
    {
        if (_firstMusicIsPlaying)
        {
            musicOneAudioPlayer.DuckVolume(transitionDuration);
        }
        else
        {
            musicTwoAudioPlayer.DuckVolume(transitionDuration);
        }
    }

    public void RegisterAudioAssetPlayer(AudioAssetPlayer audio_asset_player)
    {
        _audioAssetPlayers.Add(audio_asset_player);
    }

    public void UnregisterAudioAssetPlayer(AudioAssetPlayer audio_asset_player)
    {
        _audioAssetPlayers.Remove(audio_asset_player);
    }

    public void SetMasterVolume(float volume)
    {
        SetMixerVolumeAndSave("masterVolume", volume);
    }

    public void SetGameplayVolume(float volume)
    {
        SetMixerVolumeAndSave("gameplayVolume", volume);
    }

    public void SetUIVolume(float volume)
    {
        SetMixerVolumeAndSave("uiVolume", volume);
    }

    public void SetMusicVolume(float volume)
    {
        SetMixerVolumeAndSave("musicVolume", volume);
    }

    private void SetMixerVolumeAndSave(string mixer_name, float volume)
    {
        // The clamp keeps Log10 finite: 0 becomes 0.0001, giving -80 dB, while 1 gives 0 dB and
        // 0.5 about -6 dB. PlayerPrefs stores the clamped linear value, not the decibel value.
        volume = Mathf.Max(0.0001f, volume);
        mixer.SetFloat(mixer_name, Mathf.Log10(volume) * 20f);
        PlayerPrefs.SetFloat(mixer_name, volume);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the same linear-to-decibel mapping as SetMixerVolumeAndSave, but tweens it through
    /// DOTween and never writes it to PlayerPrefs.
    /// </summary>
    private void DoSetFloat(string mixer_name, float volume, float transition_duration)
    {
        volume = Mathf.Max(0.0001f, volume);
        mixer.DOSetFloat(mixer_name, Mathf.Log10(volume) * 20f, transition_duration);
    }

    private void BootstrapManager_OnLoadStarted()
    {
        // Fades master toward -80 dB without saving, so the stored preference survives and
        // BootstrapManager_OnLoadFinalized can fade back to it.
        DoSetFloat("masterVolume", 0f, transitionDuration);
        StopMusic();
    }

    private void InGameUIManager_OnStateChanged(InGameUIState current_state)
    {
        if (current_state == InGameUIState.Dialogue)
        {
            // Only entering the Dialogue state changes the music here; LateEvening picks the
            // evening theme, and every other phase picks the morning one.
            PlayMusic(GameManager.Instance.currentPhase == GamePhase.LateEvening ? eveningDialogTheme : morningDialogTheme);
        }
    }

    public void SetCurrentMusicPitch(float pitch)
    {
        if (_firstMusicIsPlaying)
        {
            musicOneAudioPlayer.SetPitch(pitch);
        }
        else
        {
            musicTwoAudioPlayer.SetPitch(pitch);
        }
    }

    private IEnumerator WaitAndPlayResultTheme()
    {
        // Waits for the length of the first clip in the jingle's asset, so that asset needs at
        // least one clip.
        yield return new WaitForSeconds(resolutionJingleAudioPlayer.audioAsset.audioClips[0].length);
        
        PlayMusic(resultTheme);
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        switch (phase)
        {
            case GamePhase.MorningCinematic:
                StopMusic();
                break;
            case GamePhase.Morning:
                PlayMusic(LevelManager.Instance.currentLoadedLevel.linkedZone.musicAsset);
                break;
            case GamePhase.Day:
                PlayMusic(resolutionTheme);
                break;
            case GamePhase.EndOfDay:
                // Example: with 10 seconds left, music stops, the jingle plays, and the result
                // theme starts after the jingle's length; with 1.2 seconds left, the result theme
                // starts at once.
                if (GameManager.Instance.timer.currentTime > 1.5f)
                {
                    StopMusic();
                    resolutionJingleAudioPlayer.PlayAudioClip();
                    StartCoroutine(WaitAndPlayResultTheme());
                }
                else
                {
                    PlayMusic(resultTheme);
                }
                break;
        }
    }

    private void GameManager_OnNextDayOnSameZoneCalled()
    {
        nightToMorningTransitionAudioPlayer.PlayAudioClip();
    }

    private void BootstrapManager_OnLoadFinalized(Level_ScriptableObject level_scriptable, bool continue_game)
    {
        // Master is restored from the saved value, default 0.75, and fades in over
        // transitionDuration.
        DoSetFloat("masterVolume", PlayerPrefs.GetFloat("masterVolume", .75f), transitionDuration);
        // Game and UI subscriptions start here, so phase and dialogue changes that happen before
        // the first finished load are not heard.
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        GameManager.Instance.NextDayOnSameZoneCalled += GameManager_OnNextDayOnSameZoneCalled;
        InGameUIManager.Instance.StateChanged += InGameUIManager_OnStateChanged;
    }

    private void Start()
    {
        // Each setter also writes its value back to PlayerPrefs and saves, so the defaults get
        // stored on first run.
        SetMasterVolume(PlayerPrefs.GetFloat("masterVolume", .75f));
        SetGameplayVolume(PlayerPrefs.GetFloat("gameplayVolume", 1f));
        SetUIVolume(PlayerPrefs.GetFloat("uiVolume", 1f));
        SetMusicVolume(PlayerPrefs.GetFloat("musicVolume", 1f));

        BootstrapManager.Instance.LoadStarted += BootstrapManager_OnLoadStarted;
        BootstrapManager.Instance.LoadFinalized += BootstrapManager_OnLoadFinalized;

        PlayMusic(mainTheme);
        planetAmbientAudioPlayer.PlayAudioClip();
        // Both ambients start at once and are muted by a zero-length duck; PlayPlanetAmbient or
        // PlayShipAmbient later brings one of them up.
        planetAmbientAudioPlayer.DuckVolume(0);
        shipAmbientAudioPlayer.PlayAudioClip();
        shipAmbientAudioPlayer.DuckVolume(0);
    }
}
