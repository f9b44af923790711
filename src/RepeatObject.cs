/*
 * Places objects on a wrapping square map by showing each one at the copy nearest the local
 * character. On the server, objects with setRandomPos get a random spot inside the map, which a
 * server RPC relays to observers, skipping the connection that set it. Each frame the first
 * registered object wraps center, the local character's object, back into the map. Every other
 * object moves to its wrapped position relative to center. GetRepeatDimension works out the shift
 * for each coordinate difference.
 */
using FishNet.Connection;
using System.Collections.Generic;
using UnityEngine;
using FishNet.Object;

[RequireComponent(typeof(Rigidbody))]
public class RepeatObject : NetworkBehaviour
{
    static List<RepeatObject> all = new List<RepeatObject>();
    public float mapSize = 10;
    public bool setRandomPos;
    public bool centerElectable;

    /// <summary>
    /// Re-randomizes on re-enable, but only once the object is spawned and only on the server.
    /// </summary>
    private void OnEnable()
    {
        if(IsSpawned && IsServer)
        {
            RandomizePos();
        }
    }
    public override void OnStartClient()
    {
        base.OnStartClient();
        if(IsServer)
        {
            RandomizePos();
        }
        all.Add(this);
    }
    public void RandomizePos()
    {
        if(setRandomPos)
        {
            Vector3 pos = RandomPos() * mapSize;
            transform.position = pos;
            SetPosServer(pos, LocalConnection);
        }
    }
    [ServerRpc(RequireOwnership = false)]
    void SetPosServer(Vector3 pos, NetworkConnection ignoreConn)
    {
        // Rejects objects that do not randomize, and positions outside the map square or off the
        // z=0 plane.
        if (!setRandomPos || !IsWithinMap(pos))
        {
            return;
        }
        SetPosObserver(pos, ignoreConn);
    }
    private bool IsWithinMap(Vector3 pos)
    {
        return Mathf.Abs(pos.x) <= mapSize && Mathf.Abs(pos.y) <= mapSize && pos.z == 0;
    }
    [ObserversRpc]
    void SetPosObserver(Vector3 pos, NetworkConnection ignoreConn)
    {
        // The connection passed in already set this position locally, so it is skipped here.
        if(LocalConnection == ignoreConn)
        {
            return;
        }
        transform.position = pos;
    }
    public static RepeatObject center;
    private static RepeatObject updatedCenter;
    private void Update()
    {
        if(!center)
        {
            if(Character.main && Character.main.gameObject == gameObject)
            {
                center = this;
            }
        }
        if(!center)
        {
            return;
        }
        // Only the first registered object wraps center, so this happens once per frame rather
        // than once per object.
        if(all[0] == this)
        {
            center.transform.position = GetVirtualPos(Vector3.zero, center.transform.position);
        }
        // Center is the reference that every other object is wrapped around, so it is left out.
        if (this != center)
        {
            SetPos(transform.position);
        }
    }
    public void SetPos(Vector3 pos)
    {
        transform.position = GetVirtualPos(center.transform.position, pos);
    }
    public static Vector3 GetRepeatPos(Vector3 delta, float mapSize)
    {
        return new Vector3()
        {
            x = GetRepeatDimension(delta.x, mapSize),
            y = GetRepeatDimension(delta.y, mapSize),
            z = GetRepeatDimension(delta.z, mapSize)
        };
    }
    static float GetRepeatDimension(float delta, float mapSize)
    {
        if (delta == 0)
        {
            return 0;
        }
        float abs = Mathf.Abs(delta);
        // Counts the whole mapSize spans in the difference and rounds an odd count up, so the
        // shift is a multiple of the map width 2*mapSize. E.g. mapSize 10: delta 15 gives count 1
        // and a shift of -20, ending at -5; delta 25 gives count 2 and a shift of -20, ending at
        // 5; delta 5 gives no shift.
        int overlapCount = Mathf.FloorToInt(abs / mapSize);
        float deltaMod2 = overlapCount;
        if(overlapCount % 2 == 1)
        {
            deltaMod2++;
        }
        // delta / abs gives the sign, so the shift works against the difference.
        return delta / abs * -deltaMod2 * mapSize;
    }
    private void OnDrawGizmos()
    {
        if(center == this)
        {
            Vector3 dims = mapSize * 2 * Vector3.one;
            Gizmos.DrawWireCube(transform.position, dims);
            Gizmos.DrawWireCube(Vector3.zero, dims);
        }
    }
    public static Vector3 RandomPos()
    {
        // Returns a Vector2 in the unit square, widened with z = 0, so scaling it by mapSize keeps
        // it inside IsWithinMap.
        return new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
    }
    //Position considering repeating position
    public static Vector3 GetVirtualPos(Vector3 centerPos, Vector3 other)
    {
        // Without a center there is no reference point, so the position is returned unchanged.
        if(center)
        {
            Vector3 delta = other - centerPos;
            other += GetRepeatPos(delta, center.mapSize);
        }
        return other;
    }
    private void OnDestroy()
    {
        all.Remove(this);
    }
    public static Vector3 GetNext(Vector3 from, Vector3 to, float ratio)
    {
        // Clamped at 1 so the result moves from from toward the nearest copy of to without passing
        // it.
        ratio = Mathf.Min(ratio, 1);
        return (GetVirtualPos(from, to) - from) * ratio + from;
    }
}
