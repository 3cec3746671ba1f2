// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the touchscreen, pen and
// mouse devices with the controls that the actions read. A device's current is null until the
// host plugs one in; the host sets each control's state.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; set; }
    }

    public class Vector2Control
    {
        public Vector2 value { get; set; }

        public Vector2 ReadValue() => value;
    }

    public class TouchControl
    {
        public ButtonControl press { get; } = new ButtonControl();

        public Vector2Control position { get; } = new Vector2Control();
    }
}

namespace UnityEngine.InputSystem
{
    public class Touchscreen
    {
        public static Touchscreen current { get; set; }

        public TouchControl primaryTouch { get; } = new TouchControl();
    }

    public class Pen
    {
        public static Pen current { get; set; }

        public ButtonControl tip { get; } = new ButtonControl();

        public Vector2Control position { get; } = new Vector2Control();
    }

    public class Mouse
    {
        public static Mouse current { get; set; }

        public ButtonControl leftButton { get; } = new ButtonControl();

        public Vector2Control position { get; } = new Vector2Control();
    }
}
