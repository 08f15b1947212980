using System.Collections.Generic;

namespace ObbeLio
{
    /// <summary>
    /// Something that Main's timer calls once per tick.
    /// </summary>
    public interface ITimerBehaviour
    {
        void TimerUpdate();
    }

    /// <summary>
    /// Calls TimerUpdate on each added ITimerBehaviour on every tick; Main.UpdateEx ticks it.
    /// </summary>
    public class TimerManager
    {
        private List<ITimerBehaviour> timerList = new List<ITimerBehaviour>();

        public void AddTimerEvent(ITimerBehaviour timer)
        {
            if (!timerList.Contains(timer))
            {
                timerList.Add(timer);
            }
        }

        /// <summary>
        /// The list is copied first, so a timer may remove itself while it runs.
        /// </summary>
        public void OnUpdate()
        {
            ITimerBehaviour[] timers = timerList.ToArray();
            for (int i = 0; i < timers.Length; i++)
            {
                timers[i].TimerUpdate();
            }
        }
    }
}
