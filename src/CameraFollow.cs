/*
 * Holds the camera at its starting position until a target is set. After LateUpdate, it places the
 * camera at the target plus an offset equal to that starting position.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public static CameraFollow Instance;
    Transform target;
    Vector3 offset;
    Vector3 ogPos;
    Vector3 velocity;
    public bool useFixedUpdate;

    public void Awake()
    {
        Instance = this;
        ogPos = transform.position;
    }

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
        offset = ogPos - Vector3.zero;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            transform.position = ogPos;
            return;
        }

        transform.position = target.position + offset;
    }
}
