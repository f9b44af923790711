/*
 * Lets the owning player grab the Grabbable nearest the mouse and pull it with a spring force,
 * with the result mirrored on other peers. On the owner, LateUpdate reads the mouse button,
 * connects or disconnects, and sends grabTarget, offset and mouseDelta through ServerRpcs into
 * SyncVars. Non-owners ease handPos toward the synced mouseDelta instead. FixedUpdate then applies
 * equal and opposite forces to the target and the holder. onUpdate fires at the end of each
 * LateUpdate, so listeners read a fresh handPos.
 */
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;
using UnityEngine.Events;

public class GrabBehavior : NetworkBehaviour
{
    public Rigidbody rigbod;
    public float maxReach = 2f, grabRadius, force, dampner, mouseSyncSpeed = 1f;
    public bool canBreak = true;

    [HideInInspector]
    public UnityEvent onUpdate = new UnityEvent();

    /// <summary>
    /// Set on press and cleared on release or after a grab, so holding the button retries the grab
    /// each frame until something is in range.
    /// </summary>
    bool autoGrab;

    [SyncVar]
    public Grabbable grabTarget;
    [SyncVar]
    public Vector3 mouseDelta;
    [SyncVar]
    public Vector3 offset;

    public Vector3 handPos;

    public ForceHandler forceHandler;

    public int mouseIndex; //which mouse button activates this object
    public bool requireClickToMove;

    public SyncRigbod sync;

    private void LateUpdate()
    {
        if (IsOwner)
        {
            if (Input.GetMouseButtonDown(mouseIndex))
            {
                autoGrab = true;
            }
            if (Input.GetMouseButtonUp(mouseIndex))
            {
                autoGrab = false;
            }
            if ((Input.GetMouseButtonDown(mouseIndex) || autoGrab && !grabTarget) && TestGrip())
            {
                Vector3 handPos = GetHandPos();
                Grabbable target = FindGrabTarget(handPos);
                if (target && target.rigbod != rigbod)
                {
                    Connect(target);
                    float radius = grabTarget.transform.lossyScale.x / 2;
                    // Keeps the grab point inside the target. With lossyScale.x 2 the radius is 1,
                    // so a hand 3 units from the center gives an offset of length 1.
                    offset = Vector3.ClampMagnitude(grabTarget.rigbod.position - handPos, radius);
                    SyncOffset(offset);
                    autoGrab = false;
                }
            }
            else if (Input.GetMouseButtonUp(mouseIndex) && !Input.GetKey(KeyCode.LeftShift))
            {
                if (grabTarget)
                {
                    Disconnect();
                }
            }

            if (grabTarget && !grabTarget.gameObject.activeSelf || !TestGrip()) 
            {
                Disconnect();
            }

            Vector3 mousePos = GetHandPos();
            if (grabTarget)
            {
                handPos = grabTarget.transform.position - offset - transform.position;
            }
            else
            {
                handPos = mousePos - transform.position;
            }
            if (!TestGrip())
            {
                Disconnect();
            }
            if (Input.GetMouseButton(mouseIndex) || !grabTarget)
            {
                mouseDelta = mousePos - transform.position;
                SyncMouseDelta(mouseDelta);
            }
        }
        else
        {
            if (grabTarget)
            {
                handPos = grabTarget.transform.position - offset - transform.position;
            }
            else
            {
                // Moves a fraction mouseSyncSpeed * deltaTime of the way each frame, so remote
                // arms ease toward the synced value rather than jumping.
                handPos = Vector3.Lerp(handPos, mouseDelta, mouseSyncSpeed * Time.deltaTime);
            }
        }
        onUpdate.Invoke();
    }

    private void FixedUpdate()
    {
        if (grabTarget)
        {
            Vector3 mousePos = transform.position + mouseDelta;
            mousePos = RepeatObject.GetVirtualPos(transform.position, mousePos);
            Vector3 handPos = RepeatObject.GetVirtualPos(transform.position, this.handPos + transform.position);
            Vector3 delta = mousePos - handPos;
            MoveGrabTarget(delta);
        }
    }

    public bool TestGrip()
    {
        // An unbreakable grip or an empty hand always passes; otherwise the ForceHandler decides.
        if (!canBreak || !grabTarget)
        {
            return true;
        }
        return forceHandler.TestForce(grabTarget.rigbod);
    }

    [ServerRpc]
    public void SyncGrabTarget(Grabbable target)
    {
        this.grabTarget = target;
    }

    [ServerRpc]
    public void SyncMouseDelta(Vector3 newDelta)
    {
        mouseDelta = newDelta;
    }

    [ServerRpc]
    public void SyncOffset(Vector3 offset)
    {
        this.offset = offset;
    }

    private void OnDisable()
    {
        Disconnect();
    }

    public Vector3 GetHandPos()
    {
        Vector3 point;
        if (Application.isFocused || grabTarget)
        {
            // The camera-to-object depth puts the mouse on the plane at this object's z. With
            // maxReach 2, a point 5 units away is clamped to 2 units in the same direction.
            float zDelta = transform.position.z - Camera.main.transform.position.z;
            point = Camera.main.ScreenToWorldPoint(
                    Input.mousePosition
                    + Vector3.forward * zDelta
                ) - transform.position;

            point = Vector3.ClampMagnitude(point, maxReach) + transform.position;
        }
        else
        {
            point = transform.position;
            if (grabTarget)
            {
                Disconnect();
            }
        }
        return point;
    }

    public Grabbable FindGrabTarget(Vector3 pos)
    {
        float min = grabRadius;
        Grabbable closest = null;
        foreach (Grabbable g in Grabbable.all)
        {
            if (g.rigbod == rigbod) continue;
            float radius = g.transform.lossyScale.x / 2;
            // Distance is measured to the surface, taking half of lossyScale.x as the radius. min
            // starts at grabRadius, so farther objects are ignored, and with <= a later tie wins.
            float distance = Vector3.Distance(pos, g.transform.position) - radius;
            if (distance <= min)
            {
                min = distance;
                closest = g;
            }
        }
        return closest;
    }

    public Vector3 MutualVelocity(Rigidbody a, Rigidbody b)
    {
        Vector3 Pa = a.mass * a.velocity;
        Vector3 Pb = b.mass * b.velocity;
        // Mass-weighted mean velocity: mass 1 at (2,0,0) and mass 3 at rest give (0.5,0,0).
        return (Pa + Pb) / (a.mass + b.mass);
    }

    public void MoveGrabTarget(Vector3 delta)
    {
        if (!grabTarget) return;

        Vector3 attractForce = delta * force;
        Vector3 velocityDelta = grabTarget.rigbod.velocity - rigbod.velocity;
        Vector3 dampForce = velocityDelta * dampner;
        // Spring minus damping on relative velocity: delta (1,0,0), force 10, relative velocity
        // (2,0,0) and dampner 3 give (4,0,0) on the target and (-4,0,0) on the holder.
        Vector3 finalForce = attractForce - dampForce;

        grabTarget.rigbod.AddForce(finalForce);
        rigbod.AddForce(-finalForce);
    }

    public void Connect(Grabbable target)
    {
        grabTarget = target;
        // Both bodies take the shared velocity, which keeps momentum but removes relative motion,
        // so the spring starts without a jolt.
        this.rigbod.velocity = target.rigbod.velocity
                     = MutualVelocity(this.rigbod, target.rigbod);
        SyncGrabTarget(grabTarget);
        target.OnGrabbed(this);
        sync.Sync();
    }

    public void Disconnect()
    {
        if (grabTarget)
        {
            grabTarget.OnReleased();
        }
        grabTarget = null;
        SyncGrabTarget(grabTarget);
        sync.Sync();
    }
}
