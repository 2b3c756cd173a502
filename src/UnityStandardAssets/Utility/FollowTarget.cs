/*
 * Each LateUpdate eases this object toward the target's offset point, taken in the target's local
 * space, and toward the target's rotation.
 */
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FollowTarget : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset = new Vector3(0f, 7.5f, 0f);


        private void LateUpdate()
        {
            // Move towards target, with custom offset
            transform.position = Vector3.Lerp(transform.position, target.TransformPoint(offset), Time.deltaTime * 3f);
            transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, Time.deltaTime * 3f);
        }
    }
}
