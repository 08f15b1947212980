namespace ObbeLio
{
    /// <summary>
    /// A timer hook (GetDownLoadModel implements it). Nothing registers or ticks one.
    /// </summary>
    public interface ITimerBehaviour
    {
        void TimerUpdate();
    }
}
