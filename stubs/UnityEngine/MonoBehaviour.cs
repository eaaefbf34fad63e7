// Stand-in for Unity's MonoBehaviour (UnityEngine): script messages found by name and
// destroyCancellationToken; the Engine calls the messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Base of game scripts. Awake, Start, Update ... are found by reflection.</summary>
    public partial class MonoBehaviour : Behaviour
    {
        private CancellationTokenSource _destroyCts;
        private MessageTable _messages;

        internal MessageTable Messages => _messages ??= MessageTable.For(GetType());
        internal bool Started { get; set; }

        public CancellationToken destroyCancellationToken
        {
            get
            {
                _destroyCts ??= new CancellationTokenSource();
                if (IsDestroyed && !_destroyCts.IsCancellationRequested)
                {
                    _destroyCts.Cancel();
                }
                return _destroyCts.Token;
            }
        }

        internal void CancelDestroyToken()
        {
            if (_destroyCts != null)
            {
                try
                {
                    _destroyCts.Cancel();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>The lifecycle messages the Engine sends, indexing MessageTable.Methods.</summary>
    internal enum Message
    {
        Awake,
        OnEnable,
        Start,
        Update,
        FixedUpdate,
        LateUpdate,
        OnDisable,
        OnDestroy
    }

    /// <summary>Per script type: its message methods and its [DefaultExecutionOrder].</summary>
    internal sealed class MessageTable
    {
        private static readonly Dictionary<Type, MessageTable> _tables = new Dictionary<Type, MessageTable>();

        public MethodInfo[] Methods { get; private set; }
        public int Order { get; private set; }
        public bool Ticks { get; private set; }

        public static MessageTable For(Type type)
        {
            if (!_tables.TryGetValue(type, out MessageTable table))
            {
                string[] names = Enum.GetNames(typeof(Message));
                table = new MessageTable { Methods = new MethodInfo[names.Length], Order = OrderOf(type) };
                for (int i = 0; i < names.Length; i++)
                {
                    table.Methods[i] = Find(type, names[i], 0);
                }
                table.Ticks = table.Methods[(int)Message.Start] != null || table.Methods[(int)Message.Update] != null
                    || table.Methods[(int)Message.FixedUpdate] != null || table.Methods[(int)Message.LateUpdate] != null;
                _tables[type] = table;
            }
            return table;
        }

        public static int OrderOf(Type type) => type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        /// <summary>The most derived instance method of that name and arity below MonoBehaviour.</summary>
        public static MethodInfo Find(Type type, string name, int arity)
        {
            const BindingFlags flags =
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == arity)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
