namespace ObbeLio
{
    /// <summary>
    /// What a command's Execute receives: the body given to SendMessageCommand.
    /// </summary>
    public interface IMessage
    {
        object Body { get; }
    }

    public class Message : IMessage
    {
        private object body;

        public Message(object body)
        {
            this.body = body;
        }

        public object Body
        {
            get { return body; }
        }
    }
}
