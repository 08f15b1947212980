namespace ObbeLio
{
    /// <summary>
    /// Something that a timer calls once per tick.
    /// </summary>
    public interface ITimerBehaviour
    {
        void TimerUpdate();
    }
}
