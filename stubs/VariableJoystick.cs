// Stand-in for the Joystick Pack asset's VariableJoystick: the input of a drag from the
// joystick's centre, (pointer - centre) / radius clamped to length 1, and zero once released.
using UnityEngine;

public class VariableJoystick : MonoBehaviour
{
    public Vector2 center { get; set; }

    public float radius { get; set; } = 100f;

    public Vector2 Direction { get; private set; }

    public float Horizontal => Direction.x;

    public float Vertical => Direction.y;

    /// <summary>
    /// The host's part: the pointer drags the handle to this screen position.
    /// </summary>
    public void OnDrag(Vector2 pointer)
    {
        Vector3 input = new Vector3((pointer.x - center.x) / radius, (pointer.y - center.y) / radius, 0f);
        Direction = input.magnitude > 1f ? input * (1f / input.magnitude) : input;
    }

    /// <summary>
    /// The host's part: the pointer lets go.
    /// </summary>
    public void OnPointerUp()
    {
        Direction = Vector2.zero;
    }
}
