using System.Threading;
using Cysharp.Threading.Tasks;

namespace BeachChaos.Core.StateMachine
{
    /// <summary>
    /// A state entered without data.
    /// </summary>
    public interface IState : IBaseState
    {
        UniTask EnterAsync(CancellationToken ct = default);
    }
}
