/*
 * Groups the player's seven input actions, each bound to fixed keyboard or mouse control paths,
 * and switches them all on or off together through Player.
 */
using UnityEngine.InputSystem;

public class PlayerControls
{
    public PlayerActions Player { get; } = new PlayerActions();

    public void Enable()
    {
        Player.Enable();
    }

    public void Disable()
    {
        Player.Disable();
    }

    public class PlayerActions
    {
        /// <summary>
        /// The four keys are listed in up, down, left, right order, which the input layer reads as
        /// one 2D vector.
        /// </summary>
        public InputAction Movement { get; } = new InputAction("<Keyboard>/w", "<Keyboard>/s", "<Keyboard>/a", "<Keyboard>/d");
        public InputAction LookX { get; } = new InputAction("<Mouse>/delta/x");
        public InputAction LookY { get; } = new InputAction("<Mouse>/delta/y");
        public InputAction Interact { get; } = new InputAction("<Keyboard>/e");
        public InputAction Sprint { get; } = new InputAction("<Keyboard>/leftShift");
        public InputAction Cancel { get; } = new InputAction("<Keyboard>/q");
        public InputAction Use { get; } = new InputAction("<Mouse>/leftButton");

        /// <summary>
        /// This builds a new array on each call but holds the same action instances, so Enable and
        /// Disable cover all seven.
        /// </summary>
        InputAction[] Actions => new[] { Movement, LookX, LookY, Interact, Sprint, Cancel, Use };

        public void Enable()
        {
            foreach (InputAction action in Actions) action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in Actions) action.Disable();
        }
    }
}
