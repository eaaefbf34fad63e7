using BeachChaos.Services.Audio;
using BeachChaos.Services.GameState;
using BeachChaos.Services.Input;
using BeachChaos.Services.SceneManagement;
using BeachChaos.Services.UI;
using Zenject;

namespace BeachChaos.Infrastructure.Installers
{
    /// <summary>
    /// Project-wide installer: input, UI, audio and scene loading, which live across scenes, and
    /// the game state machine, whose Initialize starts the game.
    /// </summary>
    public class ProjectInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<InputService>().AsSingle();
            Container.BindInterfacesTo<UIManager>().AsSingle();
            Container.BindInterfacesTo<AudioService>().AsSingle();
            Container.BindInterfacesTo<SceneLoaderService>().AsSingle();
            Container.BindInterfacesTo<GameStateMachine>().AsSingle();
        }
    }
}
