// Each action runs as the example runs it: Reset(), the user's fields, then its state entered and
// played on the stand-in Fsm. The engine's state is static, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Raycasting;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Host gathers the setup that every test class below shares: entering an action on a fresh
    /// Fsm, placing rotated objects and capturing what is written to the error stream.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Reset runs first and setFields second, so the caller's values are the ones in place when
        /// the new Fsm on owner enters the state; the returned Fsm lets a test advance frames with
        /// Play.
        /// </summary>
        public static Fsm Enter<T>(GameObject owner, T action, Action<T> setFields) where T : FsmStateAction
        {
            action.Reset();
            setFields(action);
            var fsm = new Fsm(owner);
            fsm.EnterState(action);
            return fsm;
        }

        /// <summary>
        /// zAngle is in degrees about z and goes through Quaternion.Euler, and z position stays 0,
        /// so two-component expectations can be compared directly; for example At(1f, 1f, 90f)
        /// gives an object whose local up points along world -x.
        /// </summary>
        public static GameObject At(float x, float y, float zAngle = 0f)
        {
            var go = new GameObject();
            go.transform.position = new Vector3(x, y, 0f);
            go.transform.rotation = Quaternion.Euler(0f, 0f, zAngle);
            return go;
        }

        /// <summary>
        /// Console.Error is swapped for a StringWriter only while run executes, and the finally
        /// restores the previous writer even if run throws, so a failing call does not leave later
        /// tests writing into this capture.
        /// </summary>
        public static string ErrorOutput(Action run)
        {
            TextWriter error = Console.Error;
            var captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                run();
            }
            finally
            {
                Console.SetError(error);
            }
            return captured.ToString();
        }
    }

    public class PointerTests
    {
        /// <summary>
        /// xUnit builds a new PointerTests for every test, so each test gets its own action and the
        /// constructor's device setup runs again.
        /// </summary>
        private readonly GetPointerPositionVector2 pointer = new GetPointerPositionVector2();

        /// <summary>
        /// Touchscreen, Pen and Mouse current devices are static, so each test starts from no
        /// touch, no pen and a fresh mouse; tests that want the other devices add them themselves.
        /// </summary>
        public PointerTests()
        {
            Touchscreen.current = null;
            Pen.current = null;
            Mouse.current = new Mouse();
        }

        /// <summary>
        /// Every test passes the shared pointer field here, so after Play the test reads
        /// storePosition from the same object the Fsm is running.
        /// </summary>
        private Fsm Enter(GetPointerPositionVector2.InputMode mode, FsmEvent sendEvent = null)
        {
            return Host.Enter(new GameObject(), pointer, a =>
            {
                a.storePosition = new FsmVector2();
                a.mode = mode;
                a.sendEvent = sendEvent;
            });
        }

        private static void MouseAt(float x, float y, bool pressed)
        {
            Mouse.current.position.value = new Vector2(x, y);
            Mouse.current.leftButton.isPressed = pressed;
        }

        [Fact]
        public void ClickStoresThePointSendsTheEventAndFinishes()
        {
            // The state is entered while the mouse is still up, so the press made next counts as a
            // new click on the following frame.
            Fsm fsm = Enter(GetPointerPositionVector2.InputMode.OnClick, new FsmEvent("CLICKED"));
            MouseAt(10f, 20f, true);
            fsm.Play(1);
            Assert.Equal(new Vector2(10f, 20f), pointer.storePosition.Value);
            Assert.Equal("CLICKED", fsm.LastEvent.Name);
            Assert.True(pointer.Finished);
        }

        [Fact]
        public void ReleaseStoresTheLastPressedPoint()
        {
            // The first frame sees the press at (30, 40); the second sees the button up at (0, 0),
            // and the stored value must still be the last pressed point, not the release position.
            Fsm fsm = Enter(GetPointerPositionVector2.InputMode.OnRelease);
            MouseAt(30f, 40f, true);
            fsm.Play(1);
            MouseAt(0f, 0f, false);
            fsm.Play(1);
            Assert.Equal(new Vector2(30f, 40f), pointer.storePosition.Value);
        }

        [Fact]
        public void HoldFollowsTouchThenPenThenMouse()
        {
            // All three devices are pressed at different points; the entry alone must store the
            // touch point (5, 6), then releasing touch falls back to the pen (3, 3) and releasing
            // the pen falls back to the mouse (1, 1).
            Touchscreen.current = new Touchscreen();
            Pen.current = new Pen();
            MouseAt(1f, 1f, true);
            Pen.current.tip.isPressed = true;
            Pen.current.position.value = new Vector2(3f, 3f);
            Touchscreen.current.primaryTouch.press.isPressed = true;
            Touchscreen.current.primaryTouch.position.value = new Vector2(5f, 6f);
            Fsm fsm = Enter(GetPointerPositionVector2.InputMode.OnHold);
            Assert.Equal(new Vector2(5f, 6f), pointer.storePosition.Value);
            Touchscreen.current.primaryTouch.press.isPressed = false;
            fsm.Play(1);
            Assert.Equal(new Vector2(3f, 3f), pointer.storePosition.Value);
            Pen.current.tip.isPressed = false;
            fsm.Play(1);
            Assert.Equal(new Vector2(1f, 1f), pointer.storePosition.Value);
        }

        [Fact]
        public void PressHeldOnEntryIsNoClick()
        {
            // The button is already down at entry: two held frames must send no event, one frame
            // with the button up follows, and only the new press at (9, 9) stores a point.
            MouseAt(7f, 8f, true);
            Fsm fsm = Enter(GetPointerPositionVector2.InputMode.OnClick, new FsmEvent("CLICKED"));
            fsm.Play(2);
            Assert.Null(fsm.LastEvent);
            MouseAt(7f, 8f, false);
            fsm.Play(1);
            MouseAt(9f, 9f, true);
            fsm.Play(1);
            Assert.Equal(new Vector2(9f, 9f), pointer.storePosition.Value);
        }
    }

    public class TouchTests
    {
        /// <summary>
        /// With resetOnRelease the lifted finger leaves (0, 0) stored; without it the last touch at
        /// (120, 880) stays.
        /// </summary>
        [Theory]
        [InlineData(true, 0f, 0f)]
        [InlineData(false, 120f, 880f)]
        public void StoresTheFirstFingerAndResetsOnReleaseIfAsked(bool resetOnRelease, float x, float y)
        {
            Touchscreen.current = new Touchscreen();
            Touchscreen.current.primaryTouch.press.isPressed = true;
            Touchscreen.current.primaryTouch.position.value = new Vector2(120f, 880f);
            var touch = new GetTouchPositionVector2();
            Fsm fsm = Host.Enter(new GameObject(), touch, a =>
            {
                a.storePosition = new FsmVector2();
                a.resetOnRelease = resetOnRelease;
            });
            // The position is checked before any Play, so the first finger has to be stored on
            // entry.
            Assert.Equal(new Vector2(120f, 880f), touch.storePosition.Value);
            Touchscreen.current.primaryTouch.press.isPressed = false;
            fsm.Play(1);
            Assert.Equal(new Vector2(x, y), touch.storePosition.Value);
        }
    }

    public class RandomPointTests
    {
        [Fact]
        public void EveryPointLiesInsideTheCircle()
        {
            // The circle is centred at (5, 5) with radius 2; with everyFrame set, each of the 50
            // Play calls draws a fresh point, and p.ToString() is the failure message so an
            // outlying point is printed.
            GameObject area = Host.At(5f, 5f);
            area.AddComponent<CircleCollider2D>().radius = 2f;
            var random = new GetRandomPointInCollider();
            Fsm fsm = Host.Enter(area, random, a =>
            {
                a.storeVector2 = new FsmVector2();
                a.everyFrame = true;
            });
            for (int i = 0; i < 50; i++)
            {
                Vector2 p = random.storeVector2.Value;
                Assert.True(new Vector3(p.x - 5f, p.y - 5f, 0f).magnitude <= 2f, p.ToString());
                fsm.Play(1);
            }
        }
    }

    public class RelativePositionTests
    {
        /// <summary>
        /// The x and y results arrive in two separate FsmFloats and are joined here into one
        /// Vector2 for the assertions.
        /// </summary>
        private static Vector2 Relative(GameObject owner, GameObject target, bool localSpace)
        {
            var relative = new GetRelativePosition();
            Host.Enter(owner, relative, a =>
            {
                a.target = target;
                a.storeX = new FsmFloat();
                a.storeY = new FsmFloat();
                a.localSpace = localSpace;
            });
            return new Vector2(relative.storeX.Value, relative.storeY.Value);
        }

        [Fact]
        public void LocalSpaceFollowsTheOwnersRotation()
        {
            // The world difference is (0, 2); undoing the owner's 90 degree turn maps it to (2,
            // 0), and four decimal places absorb float error from sin and cos of 90 degrees.
            Vector2 local = Relative(Host.At(1f, 1f, 90f), Host.At(1f, 3f), true);
            Assert.Equal(2f, local.x, 4);
            Assert.Equal(0f, local.y, 4);
        }

        [Fact]
        public void WorldSpaceIsTheDifferenceAndAFlippedOwnerMirrorsX()
        {
            // In world space the owner's rotation is ignored, so the result is the plain
            // difference (1, 3) - (1, 1) = (0, 2).
            Assert.Equal(new Vector2(0f, 2f), Relative(Host.At(1f, 1f, 90f), Host.At(1f, 3f), false));
            GameObject flipped = Host.At(1f, 1f);
            flipped.transform.localScale = new Vector3(-1f, 1f, 1f);
            // The difference (3, 2) - (1, 1) = (2, 1) is mirrored by the owner's x scale of -1,
            // giving (-2, 1).
            Assert.Equal(new Vector2(-2f, 1f), Relative(flipped, Host.At(3f, 2f), true));
        }
    }

    public class SpriteVariableByNameTests
    {
        [Fact]
        public void CopiesTheNamedVariableAndKeepsTheOldValueForAnUnknownName()
        {
            var smile = new Sprite();
            var fsm = new Fsm(new GameObject());
            // The named variable is put on this Fsm before its states are entered, which
            // Host.Enter could not do because it creates its own Fsm.
            fsm.Variables.ObjectVariables = new[] { new FsmObject { Name = "Face", Value = smile } };
            var store = new FsmObject();
            // Both passes share one store: after "Face" it holds smile, and because "Back" names
            // no variable, the second assertion holds only if the store keeps its old value.
            foreach (string name in new[] { "Face", "Back" })
            {
                var action = new GetSpriteVariableByName();
                action.Reset();
                action.variableName = name;
                action.storeResult = store;
                fsm.EnterState(action);
                Assert.Same(smile, store.Value);
            }
        }
    }

    public class JoystickTests
    {
        private static GetVariableJoystickInput Input(GameObject go)
        {
            var input = new GetVariableJoystickInput();
            Host.Enter(go, input, a =>
            {
                a.storeHorizontal = new FsmFloat();
                a.storeVertical = new FsmFloat();
                a.storeDirection = new FsmVector2();
            });
            return input;
        }

        [Fact]
        public void StoresTheDrag()
        {
            var go = new GameObject();
            // The stub joystick's centre is (0, 0) and its radius 100, so a drag to (60, 80) gives
            // (0.6, 0.8); its length is exactly 1, so no clamping changes it.
            go.AddComponent<VariableJoystick>().OnDrag(new Vector2(60f, 80f));
            GetVariableJoystickInput input = Input(go);
            Assert.Equal(0.6f, input.storeHorizontal.Value, 4);
            Assert.Equal(0.8f, input.storeVertical.Value, 4);
            Assert.Equal(0.8f, input.storeDirection.Value.y, 4);
        }

        [Fact]
        public void WarnsWithoutAJoystick()
        {
            // The GameObject named "Pad" has no VariableJoystick, and the captured error text must
            // name it.
            Assert.Contains("Missing VariableJoystick component on: Pad", Host.ErrorOutput(() => Input(new GameObject("Pad"))));
        }
    }

    public class IntCompareMultiTests
    {
        /// <summary>
        /// Only two index events are given, so a result index of 2 or more has no event to send.
        /// </summary>
        private static Fsm Compare(IntCompareMulti compare, IntCompareMulti.Mode mode, params int[] values)
        {
            return Host.Enter(new GameObject(), compare, a =>
            {
                a.intVariables = values.Select(v => (FsmInt)v).ToArray();
                a.comparisonMode = mode;
                a.storeResultValue = new FsmInt();
                a.storeResultIndex = new FsmInt();
                a.indexEvents = new[] { new FsmEvent("FIRST"), new FsmEvent("SECOND") };
            });
        }

        [Fact]
        public void MaximumTakesTheFirstOfTiesAndSendsItsEvent()
        {
            var compare = new IntCompareMulti();
            // The maximum 9 appears at indexes 1 and 2; expecting index 1 and SECOND checks that
            // the first of the tied values wins.
            Fsm fsm = Compare(compare, IntCompareMulti.Mode.FindMaximum, 4, 9, 9);
            Assert.Equal(9, compare.storeResultValue.Value);
            Assert.Equal(1, compare.storeResultIndex.Value);
            Assert.Equal("SECOND", fsm.LastEvent.Name);
        }

        [Fact]
        public void MinimumBeyondTheEventsSendsNone()
        {
            var compare = new IntCompareMulti();
            // The minimum -3 sits at index 2, past the two events, so the value and index are
            // still stored but LastEvent stays null.
            Fsm fsm = Compare(compare, IntCompareMulti.Mode.FindMinimum, 5, 7, -3);
            Assert.Equal(-3, compare.storeResultValue.Value);
            Assert.Equal(2, compare.storeResultIndex.Value);
            Assert.Null(fsm.LastEvent);
        }
    }

    public class Live2DRaycastTests
    {
        private readonly Live2DRaycastAdvanced raycast = new Live2DRaycastAdvanced();
        private readonly Fsm fsm;

        /// <summary>
        /// Camera.main is static, so each test sets it again, together with a model at the origin
        /// holding three drawables with known rectangles.
        /// </summary>
        public Live2DRaycastTests()
        {
            var camera = new GameObject();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Camera.main = camera.AddComponent<Camera>();
            GameObject model = Host.At(0f, 0f);
            // Face spans x -1 to 1 and y -1 to 1, Hair spans x -1.5 to 1.5 and y 0 to 2, and Body
            // ends at y = -1; the expected hits show the pointer landing where Face and Hair
            // overlap and missing Body, listed in drawable order.
            model.AddComponent<CubismRaycaster>().Drawables = new[]
            {
                new CubismDrawable { name = "Face", Rect = new Rect(-1f, -1f, 2f, 2f) },
                new CubismDrawable { name = "Hair", Rect = new Rect(-1.5f, 0f, 3f, 2f) },
                new CubismDrawable { name = "Body", Rect = new Rect(-1f, -4f, 2f, 3f) }
            };
            fsm = Host.Enter(model, raycast, a =>
            {
                a.storeHitCount = new FsmInt();
                a.storeHitNames = new FsmArray();
            });
            // The pointer position is set after entry and stays fixed; only the button press
            // differs between the two tests.
            UnityEngine.Input.mousePosition = new Vector3(960f, 600f, 0f);
        }

        [Fact]
        public void AClickNamesTheDrawablesUnderThePointer()
        {
            UnityEngine.Input.PressMouseButton(0);
            fsm.Play(1);
            Assert.Equal(2, raycast.storeHitCount.Value);
            Assert.Equal(new object[] { "Face", "Hair" }, raycast.storeHitNames.Values);
        }

        [Fact]
        public void WithoutAClickNothingIsCast()
        {
            // No button is pressed in this frame, so the stored names must be empty.
            fsm.Play(1);
            Assert.Empty(raycast.storeHitNames.Values);
        }
    }

    public class LoadStreamingAssetImageTests
    {
        private static Fsm Load(LoadStreamingAssetImage image, string path)
        {
            Fsm fsm = Host.Enter(new GameObject(), image, a =>
            {
                // A null path leaves relativePath as Reset set it, which is how the default image
                // is loaded.
                if (path != null) a.relativePath = path;
                a.storeTexture = new FsmTexture();
                a.storeSprite = new FsmObject();
                a.failureEvent = new FsmEvent("FAILED");
            });
            fsm.Play(1);
            return fsm;
        }

        [Fact]
        public void LoadsTheDefaultImageIntoTextureAndSprite()
        {
            var image = new LoadStreamingAssetImage();
            Fsm fsm = Load(image, null);
            // The default image is expected as a 200 by 100 texture with point filtering and a
            // sprite 2 by 1 units in size, with no failure event.
            Assert.Equal(200, image.storeTexture.Value.width);
            Assert.Equal(100, image.storeTexture.Value.height);
            Assert.Equal(FilterMode.Point, image.storeTexture.Value.filterMode);
            Assert.Equal(new Vector3(2f, 1f, 0f), ((Sprite)image.storeSprite.Value).bounds.size);
            Assert.True(image.Finished);
            Assert.Null(fsm.LastEvent);
        }

        [Theory]
        [InlineData("")]
        [InlineData("UserData/image/missing.png")]
        [InlineData("broken.png")]
        public void AFailureSendsTheEventAndFinishes(string path)
        {
            // A text file named broken.png makes the third case a file that exists but is not an
            // image, beside an empty path and a missing file.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "broken.png"), "not an image");
            var image = new LoadStreamingAssetImage();
            Fsm fsm = null;
            // The error output is captured only to keep the logged failure out of the test run;
            // its text is not checked.
            Host.ErrorOutput(() => fsm = Load(image, path));
            Assert.Equal("FAILED", fsm.LastEvent.Name);
            Assert.True(image.Finished);
            Assert.Null(image.storeTexture.Value);
        }
    }

    public class MoveTowardsOrbitTests
    {
        [Fact]
        public void MovesAlongTheArcAtTheGivenSpeed()
        {
            // At 1/60 s per frame, the 30 frames below add up to 0.5 s.
            Time.deltaTime = 1f / 60f;
            GameObject satellite = Host.At(0f, 0f);
            // The empty setter leaves every field at its Reset value, so the speed and radius in
            // the comment below come from those defaults.
            Host.Enter(satellite, new MoveTowardsOrbit(), a => { }).Play(30);
            // 0.5秒で5 * 0.5 = 2.5進む: 半径2の円で1.25ラジアン、角度はπから始まる
            Vector3 p = satellite.transform.position;
            // Starting at angle π on a radius-2 circle with the satellite at (0, 0) puts the
            // centre at (2, 0); after 1.25 rad the point is (2 + 2cos(π + 1.25), 2sin(π + 1.25)) =
            // (2 - 2cos 1.25, -2sin 1.25).
            Assert.Equal(2f - 2f * MathF.Cos(1.25f), p.x, 3);
            Assert.Equal(-2f * MathF.Sin(1.25f), p.y, 3);
        }
    }

    public class PoolerTests
    {
        private readonly PoolerPool pool = new PoolerPool();

        /// <summary>
        /// Every test gets a fresh pool named "bullet" holding three copies of a prefab that
        /// carries a Rigidbody2D, so the velocity can be read from a fired copy.
        /// </summary>
        public PoolerTests()
        {
            var bullet = new GameObject("Bullet");
            bullet.AddComponent<Rigidbody2D>();
            Host.Enter(new GameObject(), pool, a =>
            {
                a.poolName = "bullet";
                a.prefab = bullet;
                a.amount = 3;
            });
        }

        // 次に発射される弾を返してから発射する
        private GameObject Fire(GameObject owner, float angleOffset = 0f)
        {
            // The peek goes through the pool field directly rather than through
            // PoolerPool.current.
            GameObject next = pool.GetPooledObject("bullet");
            Host.Enter(owner, new PoolerFireBulletAction(), a =>
            {
                a.poolName = "bullet";
                a.lifeTime = 1f;
                a.angleOffset = angleOffset;
            });
            return next;
        }

        [Fact]
        public void FiresACopyFromTheOwnerAlongItsUpAxis()
        {
            // The owner's up axis (0, 1), turned 90 degrees about z, becomes (-1, 0); the expected
            // velocity (-10, 0) is that direction scaled by the default speed.
            GameObject shot = Fire(Host.At(1f, 2f, 90f));
            Assert.True(shot.activeSelf);
            Assert.Equal(new Vector3(1f, 2f, 0f), shot.transform.position);
            Vector2 velocity = shot.GetComponent<Rigidbody2D>().linearVelocity;
            Assert.Equal(-10f, velocity.x, 4);
            Assert.Equal(0f, velocity.y, 4);
        }

        [Fact]
        public void AnExhaustedPoolFiresNothingUntilTheLifetimeSendsCopiesBack()
        {
            // Each frame is 0.5 s, so two frames reach the 1 s lifetime the shots are fired with.
            Time.deltaTime = 0.5f;
            GameObject owner = Host.At(0f, 0f);
            GameObject[] shots = { Fire(owner), Fire(owner), Fire(owner) };
            Assert.Equal(3, shots.Distinct().Count());
            // All three copies are out, so a fourth peek returns null while the three shots stay
            // active.
            Assert.Null(Fire(owner));
            Assert.All(shots, s => Assert.True(s.activeSelf));
            // A second Fsm on the owner advances time by 1 s, after which every shot must be
            // inactive and the first copy is expected to be the first one reused.
            new Fsm(owner).Play(2);
            Assert.All(shots, s => Assert.False(s.activeSelf));
            Assert.Same(shots[0], Fire(owner));
        }

        [Fact]
        public void TheAngleOffsetTurnsTheVelocity()
        {
            // On an unturned owner, the up axis (0, 1) turned by -90 degrees becomes (1, 0), so
            // the velocity is (10, 0).
            Vector2 velocity = Fire(Host.At(0f, 0f), -90f).GetComponent<Rigidbody2D>().linearVelocity;
            Assert.Equal(10f, velocity.x, 4);
            Assert.Equal(0f, velocity.y, 4);
        }

        [Fact]
        public void WithoutAPoolerPoolNothingIsFired()
        {
            // PoolerPool.current is cleared but the pool field still exists, so Fire's peek
            // returns a real copy; the action, finding no current pool, must log an error
            // mentioning PoolerPool and leave that copy inactive.
            PoolerPool.current = null;
            GameObject shot = null;
            Assert.Contains("PoolerPool", Host.ErrorOutput(() => shot = Fire(Host.At(0f, 0f))));
            Assert.False(shot.activeSelf);
        }
    }

    public class SceneExtractorTests
    {
        [Theory]
        [InlineData("scene002", "Good night.|See you.")]
        [InlineData("scene009", "")]
        public void ExtractsTheTrimmedLinesOfOneScene(string sceneID, string expected)
        {
            var extractor = new SceneExtractor();
            Host.Enter(new GameObject(), extractor, a =>
            {
                // The sample holds scenes 001 to 003; scene002's lines "  Good night.", an empty
                // line and "\tSee you." are expected to come back trimmed with the empty line
                // dropped, and scene009 is absent, so its array is empty and joins to "".
                a.textFileObject = new FsmObject { Value = new TextAsset("#SCENE_START:scene001\nHello.\n#SCENE_END\n#SCENE_START:scene002\n  Good night.\n\n\tSee you.\n#SCENE_END\n#SCENE_START:scene003\nMorning.\n#SCENE_END") };
                a.sceneID = sceneID;
                a.outputArray = new FsmArray();
            });
            Assert.Equal(expected, string.Join("|", extractor.outputArray.Values));
        }
    }
}
