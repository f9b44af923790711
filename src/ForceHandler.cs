/*
 * Checks whether another rigidbody's impact stays under a threshold. It uses the relative
 * velocity, optionally scaled by the mass ratio and divided by the other body's circular
 * cross-section.
 */
using UnityEngine;

public class ForceHandler : MonoBehaviour
{
    public Rigidbody rigbod;
    public float threshold = 50;
    public bool considerMass = true;
    public bool considerVolume = true;
    public bool TestForce(Rigidbody other, Vector3 relVel = default)
    {
        Vector3 vel = relVel;
        // A zero relVel is treated as omitted and replaced by the bodies' velocity difference.
        if(relVel == default)
        {
            vel = rigbod.velocity - other.velocity;
        }

        if(considerMass)
        {
            vel *= other.mass / rigbod.mass;
        }

        if(considerVolume)
        {
            vel /= Mathf.PI * Mathf.Pow(other.transform.lossyScale.x, 2);
        }

        bool allow = vel.magnitude <= threshold;

        return allow;
    }
}
