using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions as the Input System generates them from the input asset: one Farmer
/// map with Movement (left stick and WASD), PickUpAndDrop and InteractAndShoot.
/// </summary>
public class ControllerMapping
{
    public FarmerActions Farmer { get; } = new FarmerActions();

    public class FarmerActions
    {
        public InputAction Movement { get; } = new InputAction("Movement", InputActionType.Value, "<Gamepad>/leftStick");
        public InputAction PickUpAndDrop { get; } = new InputAction("PickUpAndDrop", InputActionType.Button, "<Keyboard>/e");
        public InputAction InteractAndShoot { get; } = new InputAction("InteractAndShoot", InputActionType.Button, "<Keyboard>/space");

        public FarmerActions()
        {
            Movement.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            PickUpAndDrop.AddBinding("<Gamepad>/buttonSouth");
            InteractAndShoot.AddBinding("<Gamepad>/rightTrigger");
        }

        public void Enable()
        {
            Movement.Enable();
            PickUpAndDrop.Enable();
            InteractAndShoot.Enable();
        }

        public void Disable()
        {
            Movement.Disable();
            PickUpAndDrop.Disable();
            InteractAndShoot.Disable();
        }
    }
}
