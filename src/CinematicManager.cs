/*
 * Runs the morning cinematic. CinematicShot components register themselves here. When the
 * GameManager enters the MorningCinematic phase, a coroutine plays the shots one after another by
 * descending priority, then blends back over four seconds and ends the phase. A skip asks the
 * GameManager to wait out the skip transition, then interrupts the current shot, stops the
 * coroutine, sets a cut blend and ends the phase. The _isInterrupted flag keeps the normal ending
 * from also ending the phase while a skip is pending. Shots are cleared when a level starts
 * loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;

public class CinematicManager : Singleton<CinematicManager>
{
    public float pressDurationToSkip = 1;

    /// <summary>
    /// Filled by CinematicShot.Awake and emptied on unregister or level load. It is re-sorted in
    /// place each time a sequence plays.
    /// </summary>
    private List<CinematicShot> _cinematicShots = new ();
    
    /// <summary>
    /// Non-null while a sequence runs. SkipSequence relies on this to tell whether there is
    /// anything to skip.
    /// </summary>
    private Coroutine _playSequenceCoroutine;
    private CinematicShot _currentShot;
    
    private bool _isInterrupted;

    public void RegisterShot(CinematicShot shot)
    {
        _cinematicShots.Add(shot);
    }
    
    public void UnregisterShot(CinematicShot shot)
    {
        _cinematicShots.Remove(shot);
    }
    
    private IEnumerator PlaySequence()
    {
        // With no shots registered, the phase ends on the next frame.
        if (_cinematicShots.Count == 0)
        {
            yield return null;
            _playSequenceCoroutine = null;
            Singleton<GameManager>.Instance.EndMorningCinematic();
            yield break;
        }
        
        // OrderByDescending is stable, so shots with equal priority keep their registration order.
        _cinematicShots = _cinematicShots.OrderByDescending(shot => shot.priority).ToList();

        for (int i = 0; i < _cinematicShots.Count; i++)
        {
            // Crew zone counts are refreshed just before the last shot starts.
            if(i == _cinematicShots.Count - 1) Singleton<CrewManager>.Instance.UpdateUnitCountToZone();
        
            CinematicShot shot = _cinematicShots[i];
            Singleton<CameraManager>
                .Instance.cinemachineBrain.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
            // Even indices request reversed playback: the first, third and later odd-numbered
            // shots play reversed, unless the shot disallows reversal.
            shot.Play(i % 2 == 0);
            _currentShot = shot;
            
            bool has_shot_ended = false;
            // The lambda captures a fresh local flag for each shot, and the loop yields one frame
            // at a time until that shot raises Ended.
            shot.Ended += () => {has_shot_ended = true;};
            while (has_shot_ended == false)
            {
                yield return null;
            }
        }
        
        // Interrupting the last shot drops its camera priority. The brain then eases back to the
        // gameplay camera over 4 seconds, and the wait below matches that blend time.
        if(_currentShot) _currentShot.Interrupt();
        Singleton<CameraManager>
            .Instance.cinemachineBrain.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
        Singleton<CameraManager>
            .Instance.cinemachineBrain.m_DefaultBlend.m_Time = 4;

        yield return new WaitForSeconds(4);
        
        // If a skip started during the blend, EndMorningCinematicAfterInterruption ends the phase
        // instead, so the phase is not ended twice.
        if (_isInterrupted == false)
        {
            Singleton<GameManager>.Instance.EndMorningCinematic();
        }
        
        _playSequenceCoroutine = null;
    }

    /// <summary>
    /// Only acts while the sequence runs and is not already being skipped. The actual stop happens
    /// after the skip transition's wait.
    /// </summary>
    public void SkipSequence()
    {
        if (_playSequenceCoroutine != null && !_isInterrupted)
        {
            _isInterrupted = true;
            Singleton<GameManager>.Instance.StartWaiting(
                Singleton<GameManager>.Instance.gameSettings.skipCinematicTransition, EndMorningCinematicAfterInterruption);
        }
    }
    
    /// <summary>
    /// Stops the shot and the coroutine only. It does not end the phase, and it leaves
    /// _playSequenceCoroutine and _isInterrupted untouched.
    /// </summary>
    public void CHEAT_SkipSequence()
    {
        if(_currentShot != null)
        {
            _currentShot.Interrupt();
            _currentShot = null;
        }
        
        if (_playSequenceCoroutine != null)
        {
            StopCoroutine(_playSequenceCoroutine);
        }
    }

    /// <summary>
    /// Runs when the skip transition's wait is over. It also covers skips that arrive during the
    /// final 4-second blend, when _currentShot is still set.
    /// </summary>
    private void EndMorningCinematicAfterInterruption()
    {
        if(_currentShot != null)
        {
            _currentShot.Interrupt();
            _currentShot = null;
        }
        
        if (_playSequenceCoroutine != null)
        {
            StopCoroutine(_playSequenceCoroutine);
            _playSequenceCoroutine = null;
        }
        
        // The flag is cleared before ending the phase so the next sequence can be skipped again.
        _isInterrupted = false;
        
        Singleton<CrewManager>.Instance.UpdateUnitCountToZone();
        Singleton<CameraManager>.Instance.cinemachineBrain.enabled = false;
        
        Singleton<CameraManager>
            .Instance.cinemachineBrain.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        Singleton<CameraManager>.Instance.cinemachineBrain.enabled = true;
        
        Singleton<GameManager>.Instance.EndMorningCinematic();
    }
    
    private void LevelManager_OnLevelStartedLoading(Level_ScriptableObject level_scriptable)
    {
        _cinematicShots.Clear();
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase != GamePhase.MorningCinematic) return;

        // The handle is kept so a skip can stop this exact coroutine.
        _playSequenceCoroutine = StartCoroutine(PlaySequence());
    }
    private void Start()
    {
        Singleton<LevelManager>.Instance.LevelStartedLoading += LevelManager_OnLevelStartedLoading;
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
    }
}
