// The start: plays the part of PlayMaker in Unity. For each action it adds the action (Reset, then
// its fields as a user sets them in the editor), enters it on an Fsm, plays a few frames with the
// input that the action reads, and prints what the action stored or sent.
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Raycasting;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Each demo runs on process-wide state: Mouse.current, Touchscreen.current, Camera.main,
        /// Input, Time.time and PoolerPool's static pools stay as set for later demos, so the
        /// camera is set before the raycast action enters.
        /// </summary>
        public static void Main()
        {
            // マウスのクリックとリリース
            Mouse.current = new Mouse();
            var pointer = Add<GetPointerPositionVector2>();
            pointer.storePosition = new FsmVector2();
            pointer.mode = GetPointerPositionVector2.InputMode.OnRelease;
            pointer.sendEvent = new FsmEvent("RELEASED");
            // The button stays down for two played frames, then is up for one; each control keeps
            // the value the host last set.
            Fsm fsm = Enter(new GameObject("Cursor"), pointer);
            Mouse.current.position.value = new Vector2(640f, 360f);
            Mouse.current.leftButton.isPressed = true;
            fsm.Play(2);
            Mouse.current.leftButton.isPressed = false;
            fsm.Play(1);
            Console.WriteLine($"GetPointerPositionVector2: released at {pointer.storePosition.Value}, sent {fsm.LastEvent.Name}");

            // タッチ
            Touchscreen.current = new Touchscreen();
            var touch = Add<GetTouchPositionVector2>();
            touch.storePosition = new FsmVector2();
            touch.resetOnRelease = true;
            // The touch is down before Enter, and the first print follows Enter with no frame
            // played, so it shows what OnEnter stored.
            Touchscreen.current.primaryTouch.position.value = new Vector2(120f, 880f);
            Touchscreen.current.primaryTouch.press.isPressed = true;
            fsm = Enter(new GameObject("Finger"), touch);
            Console.Write($"GetTouchPositionVector2: touching {touch.storePosition.Value}");
            Touchscreen.current.primaryTouch.press.isPressed = false;
            fsm.Play(1);
            Console.WriteLine($", released {touch.storePosition.Value}");

            // 円形コライダー内のランダムな点
            var area = new GameObject("Area");
            area.transform.position = new Vector3(5f, 5f, 0f);
            area.AddComponent<CircleCollider2D>().radius = 2f;
            var random = Add<GetRandomPointInCollider>();
            random.storeVector2 = new FsmVector2();
            // Read straight after OnEnter; the stub circle ignores rotation and scale, so it holds
            // the points within 2 of (5, 5).
            Enter(area, random);
            Vector2 point = random.storeVector2.Value;
            Console.WriteLine($"GetRandomPointInCollider: {point}, {(new Vector3(point.x - 5f, point.y - 5f, 0f)).magnitude:F2} from the centre of a circle of radius 2");

            // 回転した自分から見たターゲットの位置
            var self = new GameObject("Self");
            self.transform.position = new Vector3(1f, 1f, 0f);
            self.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            var target = new GameObject("Target");
            target.transform.position = new Vector3(1f, 3f, 0f);
            var relative = Add<GetRelativePosition>();
            relative.target = target;
            relative.storeX = new FsmFloat();
            relative.storeY = new FsmFloat();
            // The target lies (0, 2) from the owner in world space; undoing the owner's 90° turn
            // about z, as InverseTransformPoint does, gives about (2, 0).
            Enter(self, relative);
            Console.WriteLine($"GetRelativePosition: target at world (1, 3) from an owner at (1, 1) turned 90°: local ({relative.storeX.Value:F2}, {relative.storeY.Value:F2})");

            // 名前でObject変数を探す
            var byName = Add<GetSpriteVariableByName>();
            byName.variableName = "Face";
            byName.storeResult = new FsmObject();
            // Enter is not used here because the "Face" variable must be on the Fsm before OnEnter
            // runs.
            fsm = new Fsm(new GameObject("Portrait"));
            Sprite smile = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f), 100f);
            smile.name = "smile";
            fsm.Variables.ObjectVariables = new[] { new FsmObject { Name = "Face", Value = smile } };
            fsm.EnterState(byName);
            Console.WriteLine($"GetSpriteVariableByName: \"Face\" holds {byName.storeResult.Value.name}");

            // ジョイスティックのドラッグ
            var stick = new GameObject("Joystick");
            var joystick = stick.AddComponent<VariableJoystick>();
            joystick.center = new Vector2(150f, 150f);
            var stickInput = Add<GetVariableJoystickInput>();
            stickInput.storeHorizontal = new FsmFloat();
            stickInput.storeVertical = new FsmFloat();
            stickInput.storeDirection = new FsmVector2();
            fsm = Enter(stick, stickInput);
            // The drag lands (60, 80) from the centre (150, 150): length 100, unit direction (0.6,
            // 0.8).
            joystick.OnDrag(new Vector2(210f, 230f));
            fsm.Play(1);
            Console.WriteLine($"GetVariableJoystickInput: drag by (60, 80) on radius 100: horizontal {stickInput.storeHorizontal.Value:F2}, vertical {stickInput.storeVertical.Value:F2}, direction {stickInput.storeDirection.Value}");

            // 複数のIntの比較
            var compare = Add<IntCompareMulti>();
            // The ints convert through FsmInt's implicit operator; 9 appears at index 1 and 2, so
            // the printed index shows which one the action keeps.
            compare.intVariables = new FsmInt[] { 4, 9, 9 };
            compare.storeResultValue = new FsmInt();
            compare.storeResultIndex = new FsmInt();
            compare.indexEvents = new[] { new FsmEvent("FIRST"), new FsmEvent("SECOND"), new FsmEvent("THIRD") };
            fsm = Enter(new GameObject("Judge"), compare);
            Console.WriteLine($"IntCompareMulti: max of 4, 9, 9 is {compare.storeResultValue.Value} at index {compare.storeResultIndex.Value}, sent {fsm.LastEvent.Name}");

            // Live2Dモデルのクリック
            var cameraObject = new GameObject("Main Camera");
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            Camera.main = cameraObject.AddComponent<Camera>();
            var model = new GameObject("Model");
            model.AddComponent<CubismRaycaster>().Drawables = new[]
            {
                new CubismDrawable { name = "Face", Rect = new Rect(-1f, -1f, 2f, 2f) },
                new CubismDrawable { name = "Hair", Rect = new Rect(-1.5f, 0f, 3f, 2f) },
                new CubismDrawable { name = "Body", Rect = new Rect(-1f, -4f, 2f, 3f) }
            };
            var raycast = Add<Live2DRaycastAdvanced>();
            raycast.storeHitCount = new FsmInt();
            raycast.storeHitNames = new FsmArray();
            fsm = Enter(model, raycast);
            // Through the stub camera (z = -10, orthographic size 5, 1920 × 1080), this click
            // sends a ray along +z from (0, 0.56, -10); at the model's plane z = 0 it lies inside
            // Face and Hair but not Body.
            Input.mousePosition = new Vector3(960f, 600f, 0f);
            // Engine.PlayFrame clears pressed buttons after the updates, so the press is seen only
            // by the OnUpdate of Play(1).
            Input.PressMouseButton(0);
            fsm.Play(1);
            Console.WriteLine($"Live2DRaycastAdvanced: click at (960, 600) hits {raycast.storeHitCount.Value}: {string.Join(", ", raycast.storeHitNames.Values)}");

            // StreamingAssetsの画像
            var image = Add<LoadStreamingAssetImage>();
            image.storeTexture = new FsmTexture();
            image.storeSprite = new FsmObject();
            image.failureEvent = new FsmEvent("FAILED");
            fsm = Enter(new GameObject("Loader"), image);
            fsm.Play(1);
            Texture texture = image.storeTexture.Value;
            Console.WriteLine($"LoadStreamingAssetImage: {image.relativePath.Value} is {texture.width}×{texture.height}, a sprite of {((Sprite)image.storeSprite.Value).bounds.size} units");

            // 円弧に沿った移動
            var satellite = new GameObject("Satellite");
            var orbit = Add<MoveTowardsOrbit>();
            fsm = Enter(satellite, orbit);
            // With only Reset values set, 30 frames at a Time.deltaTime of 1/60 s play half a
            // second.
            fsm.Play(30);
            Vector3 fromCentre = satellite.transform.position - new Vector3(2f, 0f, 0f);
            Console.WriteLine($"MoveTowardsOrbit: after 30 frames at {orbit.speed.Value} units/s: {satellite.transform.position}, {fromCentre.magnitude:F2} from the centre (2, 0)");

            // プールからの発射
            var bullet = new GameObject("Bullet");
            bullet.AddComponent<Rigidbody2D>();
            var pool = Add<PoolerPool>();
            pool.poolName = "bullet";
            pool.prefab = bullet;
            // Three inactive copies named "Bullet(Clone)" are made, each with its own copied
            // Rigidbody2D.
            pool.amount = 3;
            Enter(new GameObject("Pools"), pool);
            var gun = new GameObject("Gun");
            gun.transform.position = new Vector3(1f, 2f, 0f);
            gun.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            var fire = Add<PoolerFireBulletAction>();
            fire.poolName = "bullet";
            // Taken while all copies are inactive, so it is the first copy, which GetPooledObject
            // keeps returning until it is activated.
            GameObject next = PoolerPool.current.GetPooledObject("bullet");
            fsm = Enter(gun, fire);
            Console.WriteLine($"PoolerFireBulletAction: {next.name} active {next.activeSelf} at {next.transform.position}, velocity {next.GetComponent<Rigidbody2D>().linearVelocity}");
            // The cast truncates and Time.time grows in float steps, so two extra frames carry it
            // past the lifetime: a lifeTime of 2 s gives 122 frames. The stub Rigidbody2D only
            // holds velocity, so the bullet does not move.
            fsm.Play((int)(fire.lifeTime.Value / Time.deltaTime) + 2);
            Console.WriteLine($"  after {fire.lifeTime.Value} s: active {next.activeSelf}");

            // シナリオからシーンを抜き出す
            var extractor = Add<SceneExtractor>();
            // scene002's lines begin with two spaces and are split by an empty line, so the output
            // shows how the action treats both.
            extractor.textFileObject = new FsmObject { Value = new TextAsset("#SCENE_START:scene001\nHello.\n#SCENE_END\n#SCENE_START:scene002\n  Good night.\n\n  See you.\n#SCENE_END\n") };
            extractor.sceneID = "scene002";
            extractor.outputArray = new FsmArray();
            Enter(new GameObject("Script"), extractor);
            Console.WriteLine($"SceneExtractor: scene002 is [{string.Join(" | ", extractor.outputArray.Values)}]");
        }

        // PlayMakerがアクションを追加したときと同じく、Reset()で初期値を入れる
        private static T Add<T>() where T : FsmStateAction, new()
        {
            // Fields the caller leaves unset keep what Reset gave, as for MoveTowardsOrbit in
            // Main.
            var action = new T();
            action.Reset();
            return action;
        }

        private static Fsm Enter(GameObject owner, FsmStateAction action)
        {
            // A new Fsm per demo, so LastEvent starts null and Play updates only this action,
            // though Engine.PlayFrame still resumes coroutines and Invoke calls left by earlier
            // demos.
            var fsm = new Fsm(owner);
            fsm.EnterState(action);
            return fsm;
        }
    }
}
