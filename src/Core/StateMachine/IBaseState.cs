using System.Threading;
using Cysharp.Threading.Tasks;

namespace BeachChaos.Core.StateMachine
{
    /// <summary>
    /// A state the machine can leave.
    /// </summary>
    public interface IBaseState
    {
        UniTask ExitAsync(CancellationToken ct = default);
    }
}
