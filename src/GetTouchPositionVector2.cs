/*
 * Copies the primary touch's screen position from the Input System into a Vector2 variable while a
 * finger is down, once on entry or every frame. When no touch is pressed, the variable keeps its
 * last value unless resetOnRelease sets it to (0, 0).
 */
using UnityEngine;
using UnityEngine.InputSystem;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Input)]
    [Tooltip("New Input Systemを使用して、スマホのタッチ位置（1本目の指）を取得し、Vector2変数に格納します。")]
    public class GetTouchPositionVector2 : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("タッチ座標（ピクセル）を格納するVector2変数")]
        public FsmVector2 storePosition;

        [Tooltip("毎フレーム実行します。追従処理などでは必ずチェックを入れてください。")]
        public bool everyFrame = true;

        [Tooltip("画面から指が離れたとき、格納している変数を (0, 0) にリセットするかどうか")]
        public bool resetOnRelease = false;

        public override void Reset()
        {
            storePosition = null;
            resetOnRelease = false;
            everyFrame = true;
        }

        public override void OnEnter()
        {
            DoGetTouchPosition();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoGetTouchPosition();
        }

        private void DoGetTouchPosition()
        {
            // If the variable is unassigned, the whole call does nothing, including the reset.
            if (storePosition == null) return;

            // Touchscreen.current (New Input System)
            if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.isPressed)
            {
                // Read touch position
                Vector2 touchPos = Touchscreen.current.primaryTouch.position.ReadValue();
        
                // Store it to the variable
                storePosition.Value = touchPos;
            }
            else
            {
                // This branch also runs when no touchscreen exists. On such a device, turning the
                // reset on sets the variable to zero on every evaluation.
                if (resetOnRelease)
                {
                    storePosition.Value = Vector2.zero;
                }
            }
        }
    }
}
