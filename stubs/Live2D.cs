// Stand-in for the Live2D Cubism SDK's raycaster (Live2D.Cubism): a model's drawables as
// rectangles in the model's XY plane, and a ray test against them.
using Live2D.Cubism.Core;
using UnityEngine;

namespace Live2D.Cubism.Core
{
    public class CubismDrawable : Object
    {
        /// <summary>
        /// The drawable's rectangle in the model's XY plane, relative to the model's position.
        /// </summary>
        public Rect Rect { get; set; }
    }
}

namespace Live2D.Cubism.Framework.Raycasting
{
    public struct CubismRaycastHit
    {
        public CubismDrawable Drawable;
    }

    public class CubismRaycaster : MonoBehaviour
    {
        public CubismDrawable[] Drawables { get; set; } = new CubismDrawable[0];

        /// <summary>
        /// Fills result with the drawables whose rectangle the ray crosses within maximumDistance,
        /// at most result.Length of them, and returns their number.
        /// </summary>
        public int Raycast(Ray ray, CubismRaycastHit[] result, float maximumDistance)
        {
            Vector3 model = gameObject.transform.position;
            if (ray.direction.z == 0f) return 0;
            float distance = (model.z - ray.origin.z) / ray.direction.z;
            if (distance < 0f || distance > maximumDistance) return 0;

            Vector3 point = ray.origin + ray.direction * distance - model;
            int count = 0;
            foreach (CubismDrawable drawable in Drawables)
            {
                Rect r = drawable.Rect;
                if (count < result.Length && point.x >= r.x && point.x <= r.x + r.width && point.y >= r.y && point.y <= r.y + r.height)
                {
                    result[count++] = new CubismRaycastHit { Drawable = drawable };
                }
            }
            return count;
        }
    }
}
