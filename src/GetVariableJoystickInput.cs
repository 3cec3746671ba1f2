/*
 * Reads the current Horizontal, Vertical and Direction values from a VariableJoystick component
 * and copies them into whichever output variables are set, once on entry or every frame. The
 * component lookup is cached against the resolved GameObject, so GetComponent only runs again when
 * the target object changes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("UI")]
    [Tooltip("Gets Horizontal, Vertical, and Direction values from a VariableJoystick component.")]
    public class GetVariableJoystickInput : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(VariableJoystick))]
        [Tooltip("The GameObject that has the VariableJoystick component.")]
        public FsmOwnerDefault joystickGameObject;
        
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the Horizontal (X) input value (-1 to 1).")]
        public FsmFloat storeHorizontal;
        
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the Vertical (Y) input value (-1 to 1).")]
        public FsmFloat storeVertical;
        
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the combined Direction vector (Vector2).")]
        public FsmVector2 storeDirection;

        [Tooltip("Repeat every frame. Typically true to get continuous input.")]
        public bool everyFrame = true;

        // Internal caching to avoid GetComponent every frame
        private GameObject cachedGameObject;
        /// <summary>
        /// Paired with cachedGameObject. It can hold null when the cached object has no joystick,
        /// and it then stays null until a different object is resolved.
        /// </summary>
        private VariableJoystick joystickComponent;

        public override void Reset()
        {
            joystickGameObject = null;
            storeHorizontal = null;
            storeVertical = null;
            storeDirection = null;
            everyFrame = true;
        }

        public override void OnEnter()
        {
            DoGetJoystickInput();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoGetJoystickInput();
        }

        private void DoGetJoystickInput()
        {
            // Get the actual target GameObject from the FSM
            GameObject go = Fsm.GetOwnerDefaultTarget(joystickGameObject);

            // If there is no target, all outputs and the cache stay as they were.
            if (go == null)
            {
                return;
            }

            // Re-cache the component if the GameObject reference has changed
            if (go != cachedGameObject)
            {
                cachedGameObject = go;
                joystickComponent = go.GetComponent<VariableJoystick>();
            }

            // Exit safely if the component was not found
            if (joystickComponent == null)
            {
                // With everyFrame on, this warning repeats on every frame while the cached object
                // lacks the component.
                LogWarning("Missing VariableJoystick component on: " + go.name);
                return;
            }

            // Store the current input values into the FsmVariables if they are assigned
            if (!storeHorizontal.IsNone)
            {
                // Outputs left as None are skipped, so any subset of the three can be connected.
                // Values are copied as the component reports them; nothing here clamps them.
                storeHorizontal.Value = joystickComponent.Horizontal;
            }

            if (!storeVertical.IsNone)
            {
                storeVertical.Value = joystickComponent.Vertical;
            }

            if (!storeDirection.IsNone)
            {
                // Direction is read directly from the component, not built from the two floats
                // above.
                storeDirection.Value = joystickComponent.Direction;
            }
        }
    }
}
