/*
 * Contract for objects that show a prompt and react to interaction.
 */
namespace BeachChaos.Gameplay.Interaction
{
    public interface IInteractable
    {
        string PromptText { get; }
        bool IsPromptAvailable { get; }
        void Interact();
    }
}
