/*
 * A PlayMaker state action that reads one pointer from the Input System, checking the primary
 * touch first, then the pen tip, then the left mouse button, and writes its screen position in
 * pixels into a Vector2 variable. OnEnter sets the pressed flag and last position from the current
 * device state, then runs the same check that OnUpdate repeats. Because of this, a press that is
 * already held on entry does not count as a new click. DoGetPointerPosition compares this frame's
 * pressed state with the previous one to detect a click, a release or a hold. It then stores the
 * position and can send an event and finish.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Input)]
    [Tooltip("New Input Systemを使用して、タッチ、マウス、またはペンタブの入力を取得し、Vector2変数に格納します。動作モード（クリック時、リリース時、ホールド中）を切り替えられます。")]
    public class GetPointerPositionVector2 : FsmStateAction
    {
        /// <summary>
        /// Chooses what triggers a store. OnClick and OnRelease fire only on the single frame where
        /// the pressed state changes, while OnHold fires on every frame the pointer is pressed.
        /// </summary>
        public enum InputMode
        {
            OnClick,    // その瞬間1回のみ
            OnRelease,  // 離した瞬間1回のみ
            OnHold      // 触れている間（every frame）
        }

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("座標（ピクセル）を格納するVector2変数")]
        public FsmVector2 storePosition;

        [Tooltip("どのタイミングで座標取得とイベント送信を行うか設定します")]
        public InputMode mode = InputMode.OnClick;

        [Tooltip("条件を満たしたときに送信するイベント")]
        public FsmEvent sendEvent;

        [Tooltip("画面から指やクリック、ペン先が離れたとき、格納している変数を (0, 0) にリセットするかどうか")]
        public bool resetOnRelease = false;

        [Tooltip("毎フレーム実行します。追従処理などでは必ずチェックを入れてください。")]
        public bool everyFrame = true;

        /// <summary>
        /// Holds the pressed state from the previous check. DoGetPointerPosition overwrites it at
        /// the end of each call, and this is how it finds press and release edges.
        /// </summary>
        private bool wasPressedLastFrame;
        /// <summary>
        /// Holds the last position seen while pressed. OnRelease stores this value because on the
        /// release frame no device reports a press, so currentPos stays at (0, 0).
        /// </summary>
        private Vector2 lastValidPosition;

        public override void Reset()
        {
            storePosition = null;
            mode = InputMode.OnClick;
            sendEvent = null;
            resetOnRelease = false;
            everyFrame = true;
            wasPressedLastFrame = false;
            lastValidPosition = Vector2.zero;
        }

        public override void OnEnter()
        {
            // 初期状態のチェックを安全に行う
            bool currentPressed = false;
            Vector2 initialPos = Vector2.zero;

            // Uses the same device order as DoGetPointerPosition, so the starting state matches
            // what the first check will see. If a touch is held on entry, the first check finds no
            // change and OnClick waits for a fresh press.
            if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.isPressed)
            {
                currentPressed = true;
                initialPos = Touchscreen.current.primaryTouch.position.ReadValue();
            }
            else if (Pen.current != null && Pen.current.tip.isPressed)
            {
                currentPressed = true;
                initialPos = Pen.current.position.ReadValue();
            }
            else if (Mouse.current != null && Mouse.current.leftButton.isPressed)
            {
                currentPressed = true;
                initialPos = Mouse.current.position.ReadValue();
            }

            wasPressedLastFrame = currentPressed;
            lastValidPosition = initialPos;

            // 開始直後にもチェック
            DoGetPointerPosition();

            // With everyFrame off, only the single check above runs. If the pointer was already
            // down on entry, neither OnClick nor OnRelease can trigger in that check; only OnHold
            // can.
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoGetPointerPosition();
        }

        private void DoGetPointerPosition()
        {
            // Returns before the edge state is updated, so wasPressedLastFrame does not change
            // while the variable is unassigned.
            if (storePosition == null) return;

            // If no device is pressed, isPressed stays false and currentPos stays (0, 0). Once a
            // touch is found, the pen and mouse are ignored for that frame.
            bool isPressed = false;
            Vector2 currentPos = Vector2.zero;

            // スマホのタッチ
            if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.isPressed)
            {
                currentPos = Touchscreen.current.primaryTouch.position.ReadValue();
                isPressed = true;
            }
            // ペンタブの押し込み
            else if (Pen.current != null && Pen.current.tip.isPressed)
            {
                currentPos = Pen.current.position.ReadValue();
                isPressed = true;
            }
            // マウスの左クリック
            else if (Mouse.current != null && Mouse.current.leftButton.isPressed)
            {
                currentPos = Mouse.current.position.ReadValue();
                isPressed = true;
            }

            // 指やペンが押されている間は、常に最後に触れた位置を記録
            if (isPressed)
            {
                lastValidPosition = currentPos;
            }

            bool shouldUpdate = false;
            // This starting value only matters when a case sets shouldUpdate, and every case that
            // does also sets posToStore again.
            Vector2 posToStore = currentPos;

            // モードに応じた判定
            switch (mode)
            {
                case InputMode.OnClick:
                    // 押し始めた瞬間（前フレーム未押下 ＆ 今押下中）
                    if (isPressed && !wasPressedLastFrame)
                    {
                        shouldUpdate = true;
                        posToStore = currentPos;
                    }
                    break;

                // If resetOnRelease is on, the release frame still stores the last position,
                // because the zero reset only runs in the else branch. The zero then appears on
                // the next unpressed frame.
                case InputMode.OnRelease:
                    // 離した瞬間（前フレーム押下中 ＆ 今未押下）
                    if (!isPressed && wasPressedLastFrame)
                    {
                        shouldUpdate = true;
                        // Example: press at (120, 300), drag to (140, 310), then lift. The last
                        // pressed frame saved (140, 310), and the release frame stores that value
                        // instead of (0, 0).
                        posToStore = lastValidPosition; // 画面外へ飛ばないよう、直前の保持位置を記録
                    }
                    break;

                case InputMode.OnHold:
                    // 押している間（everyFrame想定）
                    if (isPressed)
                    {
                        shouldUpdate = true;
                        posToStore = currentPos;
                    }
                    break;
            }

            // 判定が発生した場合
            if (shouldUpdate)
            {
                // 1. 座標を記録
                storePosition.Value = posToStore;

                // 2. イベント送信
                if (sendEvent != null)
                {
                    // Finish runs right after the event, so when an event is set the action stops
                    // after its first trigger. With no event set, an everyFrame action keeps
                    // storing on each trigger.
                    Fsm.Event(sendEvent);
                    Finish(); // イベント発火時は状態遷移のため終了
                }
            }
            else if (resetOnRelease && !isPressed)
            {
                // どのモードでもない（離しているのにOnRelease判定されていないフレームなど）場合にリセット
                storePosition.Value = Vector2.zero;
            }

            // 次フレーム用の状態保持
            wasPressedLastFrame = isPressed;
        }
    }
}
