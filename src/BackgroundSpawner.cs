/*
 * Builds a field of background objects. When generate is set, it destroys the previous batch and
 * spawns count new ones with a random position, drift direction, speed, scale and tint, then
 * clears the flag so the work runs once per request.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundSpawner : MonoBehaviour
{
    public int count = 50;
    public BackgroundObject prefab;
    public float minSize = 0.3f;
    public float maxSize = 4.0f;
    public float minSpeed = 0;
    public float maxSpeed = 20.0f;
    public float boxSize = 50;
    public Color a = Color.white;
    public Color b = Color.white;

    public bool generate = true;

    List<BackgroundObject> objs = new List<BackgroundObject>();

    void Update()
    {
        if(generate)
        {
            foreach(var obj in objs)
            {
                // Destruction is deferred by 0.01 seconds, but the list is cleared right after, so
                // the old objects stop being tracked at once.
                Destroy(obj.gameObject, 0.01f);
            }
            objs.Clear();

            for(int i = 0; i < count; i++)
            {
                BackgroundObject obj = Instantiate(prefab);
                obj.transform.parent = transform;
                obj.transform.position = RepeatObject.RandomPos() * boxSize + Vector3.forward;
                obj.backgroundSize = boxSize;
                // Rotating up about the z axis by a random angle gives a unit direction in the XY
                // plane.
                Vector3 velocity = Quaternion.AngleAxis(Random.value * 360, Vector3.forward) * Vector3.up;
                float speed = Random.Range(minSpeed, maxSpeed);
                obj.velocity = velocity * speed;

                obj.transform.localScale = Vector3.one * Random.Range(minSize, maxSize);

                Color color = Color.Lerp(a, b, Random.value);
                obj.sprite.color = color;
                objs.Add(obj);
            }
            generate = false;
        }
    }
}
