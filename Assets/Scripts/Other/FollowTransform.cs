/*
 * Copies a target's world position onto this object when enabled and every frame, leaving rotation
 * and scale alone.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
        public Transform target;

        void OnEnable()
        {
            if (target != null)
                transform.position = target.position;
        }

        void Update()
        {
            if (target != null)
                transform.position = target.position;
        }
}
