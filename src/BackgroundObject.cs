/*
 * Moves a sprite each frame by its velocity, then shifts it by the offset
 * RepeatObject.GetRepeatPos gives for its position relative to the center object; the sprite hides
 * while no center exists.
 */
using UnityEngine;

public class BackgroundObject : MonoBehaviour
{
    public float backgroundSize = 10;
    public Vector3 velocity;
    public SpriteRenderer sprite;

    void LateUpdate()
    {
        sprite.enabled = RepeatObject.center;
        if(!RepeatObject.center)
        {
            return;
        }
        Vector3 nextPos = transform.position + velocity * Time.deltaTime;
        Vector3 relPos = nextPos - RepeatObject.center.transform.position;
        nextPos += RepeatObject.GetRepeatPos(relPos, backgroundSize);
        transform.position = nextPos;
    }
}
