using System;
using System.Collections.Generic;

namespace ObbeLio
{
    /// <summary>
    /// The app's hub: commands by name (a new instance per send), commands keyed by type, event
    /// handlers by name, and the managers by name.
    /// </summary>
    public class AppFacade
    {
        static AppFacade _instance;

        private Dictionary<string, Type> commandDic = new Dictionary<string, Type>();
        private List<Type> multiCommandList = new List<Type>();
        private Dictionary<string, List<Action<UEvent>>> eventDic = new Dictionary<string, List<Action<UEvent>>>();
        private Dictionary<string, object> managerDic = new Dictionary<string, object>();

        public static AppFacade Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppFacade();
                }
                return _instance;
            }
        }

        public void RegisterCommand(string commandName, Type commandType)
        {
            commandDic[commandName] = commandType;
        }

        /// <summary>
        /// Forgets the name only. Handlers that an executed command registered stay registered.
        /// </summary>
        public void RemoveCommand(string commandName)
        {
            commandDic.Remove(commandName);
        }

        /// <summary>
        /// Creates a new command of the registered type and runs its Execute at once. An unknown
        /// name does nothing.
        /// </summary>
        public void SendMessageCommand(string commandName, object body = null)
        {
            Type commandType;
            if (!commandDic.TryGetValue(commandName, out commandType))
            {
                return;
            }
            ExecuteCommand(commandType, body);
        }

        public void RegisterMultiEventCommand(Type[] commandTypes)
        {
            for (int i = 0; i < commandTypes.Length; i++)
            {
                if (!multiCommandList.Contains(commandTypes[i]))
                {
                    multiCommandList.Add(commandTypes[i]);
                }
            }
        }

        /// <summary>
        /// Runs a new command of each registered type, in array order.
        /// </summary>
        public void SendMultiEventCommand(Type[] commandTypes)
        {
            for (int i = 0; i < commandTypes.Length; i++)
            {
                if (multiCommandList.Contains(commandTypes[i]))
                {
                    ExecuteCommand(commandTypes[i], null);
                }
            }
        }

        public void RemoveMultiEventCommand(Type[] commandTypes)
        {
            for (int i = 0; i < commandTypes.Length; i++)
            {
                multiCommandList.Remove(commandTypes[i]);
            }
        }

        private void ExecuteCommand(Type commandType, object body)
        {
            ControllerCommand command = (ControllerCommand)Activator.CreateInstance(commandType);
            command.Execute(new Message(body));
        }

        public void RegisterEventCommand(string eventName, Action<UEvent> handler)
        {
            List<Action<UEvent>> handlers;
            if (!eventDic.TryGetValue(eventName, out handlers))
            {
                handlers = new List<Action<UEvent>>();
                eventDic.Add(eventName, handlers);
            }
            handlers.Add(handler);
        }

        public void RemoveEventCommand(string eventName, Action<UEvent> handler)
        {
            List<Action<UEvent>> handlers;
            if (eventDic.TryGetValue(eventName, out handlers))
            {
                handlers.Remove(handler);
            }
        }

        /// <summary>
        /// Calls the handlers registered under the event's name, at once and in registration order.
        /// The list is copied first, so handlers may register, remove and send while it runs.
        /// </summary>
        public void SendEventCommand(UEvent evn)
        {
            List<Action<UEvent>> handlers;
            if (!eventDic.TryGetValue(evn.eventName, out handlers))
            {
                return;
            }
            Action<UEvent>[] snapshot = handlers.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                snapshot[i](evn);
            }
        }

        public void AddManager(string managerName, object manager)
        {
            managerDic[managerName] = manager;
        }

        /// <summary>
        /// The manager registered under that name, or null.
        /// </summary>
        public T GetManager<T>(string managerName) where T : class
        {
            object manager;
            if (!managerDic.TryGetValue(managerName, out manager))
            {
                return null;
            }
            return manager as T;
        }

        /// <summary>
        /// Drops every command, handler and manager, before the scene is loaded again.
        /// </summary>
        public void UnLoad()
        {
            commandDic.Clear();
            multiCommandList.Clear();
            eventDic.Clear();
            managerDic.Clear();
        }
    }
}
