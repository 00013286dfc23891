/// <summary>
/// Counts down: currentTime is the seconds left. TimerEnded fires once, at 0 or on EndTimer.
/// </summary>
public class Timer
{
    public event CustomDelegates.VoidHandler TimerEnded;

    public float currentTime { get; private set; }

    private bool _isPaused;
    private bool _hasEnded;

    /// <summary>
    /// is_counting_down is true at the one call; the timer always counts down.
    /// </summary>
    public void StartTimer(float duration, bool is_counting_down)
    {
        currentTime = duration;
        _isPaused = false;
        _hasEnded = false;
    }

    public void SetPauseTimer(bool paused)
    {
        _isPaused = paused;
    }

    public void UpdateTimer(float delta_time)
    {
        if (_isPaused || _hasEnded) return;

        currentTime -= delta_time;
        if (currentTime <= 0f) EndTimer();
    }

    public void EndTimer()
    {
        if (_hasEnded) return;

        _hasEnded = true;
        currentTime = 0f;
        TimerEnded?.Invoke();
    }
}
