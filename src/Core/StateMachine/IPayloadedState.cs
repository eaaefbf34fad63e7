using System.Threading;
using Cysharp.Threading.Tasks;

namespace BeachChaos.Core.StateMachine
{
    /// <summary>
    /// A state entered with a payload.
    /// </summary>
    public interface IPayloadedState<TPayload> : IBaseState
    {
        UniTask EnterAsync(TPayload payload, CancellationToken ct = default);
    }
}
