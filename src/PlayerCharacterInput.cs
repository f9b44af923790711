/*
 * On the owning client, reads the Horizontal and Vertical axes each frame and moves its character
 * by that direction.
 */
using FishNet.Object;
using UnityEngine;

public class PlayerCharacterInput : NetworkBehaviour
{
    public Character character;
    public void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");
        Vector3 dir = new Vector3(x, y);
        // Normalizing makes diagonal input as fast as straight input; zero input stays zero.
        dir = dir.normalized;
        character.MoveCharacter(dir * Time.deltaTime);
    }
}
