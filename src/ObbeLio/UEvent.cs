namespace ObbeLio
{
    /// <summary>
    /// An event sent through AppFacade. The arguments are kept exactly as given.
    /// </summary>
    public class UEvent
    {
        public string eventName;
        public object eventParams;
        public object target;

        public UEvent(string eventName, object eventParams = null, object target = null)
        {
            this.eventName = eventName;
            this.eventParams = eventParams;
            this.target = target;
        }
    }
}
