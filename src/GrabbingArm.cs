/*
 * Draws an arm as a two-point LineRenderer in local space, from this object to the grab hand,
 * redrawn each time GrabBehavior raises onUpdate.
 */
using FishNet.Object;
using UnityEngine;

public class GrabbingArm : NetworkBehaviour
{
    public GrabBehavior grabBhvr;
    public LineRenderer line;
    public Vector3 offset;
    public float midSpeed = 1;
    public Vector3 defaultEndPos;

    public override void OnStartClient()
    {
        base.OnStartClient();

        offset = line.GetPosition(0) - transform.position;
        defaultEndPos = Vector3.zero;
        line.useWorldSpace = false;

        if (!grabBhvr)
        {
            Debug.Log(gameObject.name);
        }

        grabBhvr.onUpdate.AddListener(Run);
    }


    private void Update()
    {
        // Re-enabled every frame because OnDisable hides it.
        line.enabled = true;
    }
    public void Run()
    {
        Vector3 lineEnd;
        line.SetPosition(0, Vector3.zero);

        // A zero mouseDelta puts the end at defaultEndPos, which OnStartClient sets to zero, so
        // the arm collapses onto its origin.
        if (grabBhvr.mouseDelta == Vector3.zero)
        {
            lineEnd = defaultEndPos;
        }
        else
        {
            lineEnd = RepeatObject.GetVirtualPos(Vector3.zero, grabBhvr.handPos);
        }
        line.SetPosition(1, lineEnd);
    }

    private void OnEnable()
    {
    }
    private void OnDisable()
    {
        line.enabled = false;
    }
}
