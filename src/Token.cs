/*
 * A score pickup. The server may roll its score, each client scales its size and mass from that
 * score, and touching a Player-tagged object credits the score to that character on the server
 * before the token is despawned.
 */
using FishNet.Managing.Object;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using UnityEngine;

public class Token : NetworkBehaviour {
    public Rigidbody rigbod;
    [SyncVar] public float score;
    public bool randomizeScore;
    public float minScore=1,maxScore=20;
    public bool increaseCharacterMass=true;
    public bool clientCollisions=true;

    public override void OnStartServer() {
        base.OnStartServer();
        if(randomizeScore) score=Random.Range(minScore,maxScore);
    }

    public override void OnStartClient() {
        base.OnStartClient();
        // Score over minScore scales mass linearly and size by its square root, so score 4 with
        // minScore 1 doubles the size and quadruples the mass.
        float fromOne=score/minScore;
        float scale=Mathf.Sqrt(fromOne);
        transform.localScale=scale*transform.lossyScale.x*Vector3.one;
        rigbod.mass*=fromOne;
    }

    private void OnCollisionEnter(Collision collision) {
        // With clientCollisions off, only the server reacts to contact.
        if(!clientCollisions&&!IsServer) return;
        if(collision.gameObject.CompareTag("Player")) {
            Character character=collision.gameObject.GetComponent<Character>();
            AddPoints(character);
            gameObject.SetActive(false);
            DespawnToken(this);
        }
    }

    [ServerRpc(RequireOwnership=false)]
    public void DespawnToken(Token token) {
        Despawn(token.gameObject);
    }

    [ServerRpc(RequireOwnership=false)]
    public void AddPoints(Character character) {
        if(character&&character.alive) {
            character.AddScore(score);
            Despawn(gameObject);
            // The character gains this token's rigidbody mass along with its score.
            if(increaseCharacterMass) {
                Rigidbody rigbod=character.gameObject.GetComponent<Rigidbody>();
                if(rigbod) rigbod.mass+=this.rigbod.mass;
            }
        }
    }
}
