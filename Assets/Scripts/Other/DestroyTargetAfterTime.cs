/*
 * Destroys the assigned object, or this object when none is set, delay seconds after each enable.
 */
using UnityEngine;

public class DestroyTargetAfterTime : MonoBehaviour
{
	[SerializeField]
	private GameObject targetToDestroy;

	[SerializeField]
	private float delay = 1.5f;

	void OnEnable()
	{
        if (targetToDestroy == null)
                targetToDestroy = this.gameObject;

		Destroy(targetToDestroy, delay);
	}
}
