using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Transform)]
    [Tooltip("Moves a Game Object in an orbit (arc) around a center point using MoveTowards logic.")]
    public class MoveTowardsOrbit : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to rotate/move (Usually Owner).")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("The center of the orbit, relative to the starting position of the object.")]
        public FsmVector3 localCenterOffset;

        [HasFloatSlider(0, 20)]
        [Tooltip("The movement speed (Unity units per second).")]
        public FsmFloat speed;

        [RequiredField]
        [Tooltip("The radius of the orbit arc.")]
        public FsmFloat radius;

        [Tooltip("Repeat every frame.")]
        public bool everyFrame = true;

        private GameObject go;
        private Vector3 worldCenterPos;
        private float currentAngle;
        private bool isInitialized;

        public override void Reset()
        {
            gameObject = null;
            localCenterOffset = new Vector3(2f, 0f, 0f);
            speed = 5.0f;
            radius = 2.0f;
            everyFrame = true;
        }

        public override void OnEnter()
        {
            isInitialized = false;
            InitializeOrbit();

            if (!everyFrame)
            {
                DoOrbitMovement();
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (everyFrame)
            {
                DoOrbitMovement();
            }
        }

        /// <summary>
        /// The centre is fixed in world space when the state is entered, so later movement of the
        /// object does not move the orbit.
        /// </summary>
        private void InitializeOrbit()
        {
            go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) return;

            // Calculate the absolute world coordinates of the center point
            worldCenterPos = go.transform.position + localCenterOffset.Value;

            // Calculate the initial angle based on the current position relative to the center
            Vector3 offset = go.transform.position - worldCenterPos;
            // The starting angle comes from the default offset (2, 0, 0). The object sits at -2 on
            // the X axis from the centre, so the angle starts at π.
            currentAngle = Mathf.Atan2(offset.y, offset.x);

            isInitialized = true;
        }

        private void DoOrbitMovement()
        {
            if (!isInitialized || go == null) return;

            // The 0.01 floor also becomes the orbit radius. Zero or negative radii therefore turn
            // into a very tight, fast circle.
            float r = Mathf.Max(0.01f, radius.Value); // Prevent division by zero
            
            // Calculate angular velocity (omega) so that the linear speed along the arc equals 'speed'
            // Formula: angular_velocity = linear_speed / radius
            float angularSpeed = (speed.Value / r) * Time.deltaTime;
            currentAngle += angularSpeed;

            // Calculate the current target position on the circular arc (XY plane)
            Vector3 targetPos = new Vector3(
                worldCenterPos.x + Mathf.Cos(currentAngle) * r,
                worldCenterPos.y + Mathf.Sin(currentAngle) * r,
                go.transform.position.z
            );

            // Move towards the target position
            go.transform.position = Vector3.MoveTowards(
                go.transform.position, 
                targetPos, 
                speed.Value * Time.deltaTime
            );
        }
    }
}
