/*
 * Turns a character into tokens when a collision fails the force test. The server splits the
 * character's score into equal tokens thrown from its position, resets its score and mass, marks
 * it dead, and after reviveTime seconds revives it on observers.
 */
using System.Collections.Generic;
using FishNet.Object;
using UnityEngine;

public class TokenSpawner : NetworkBehaviour {
    public Character character;
    public Rigidbody rigbod;
    public float fataliltyForce=25;
    public Token tokenPrfb;
    public float maxInitVel=2;
    public ForceHandler forceHandler;
    public float reviveTime=1;
    private float startMass;
    public float startScore=5;

    public override void OnStartClient() {
        base.OnStartClient();
        character.score=startScore;
        startMass=rigbod.mass;
    }

    private void OnCollisionEnter(Collision collision) {
        if(collision.gameObject.CompareTag("token")) return;
        if(!forceHandler.TestForce(collision.rigidbody,collision.relativeVelocity)) {
            SpawnTokens();
            gameObject.SetActive(false);
        }
    }

    [ServerRpc(RequireOwnership=false)]
    public void SpawnTokens() {
        // A dead character spawns nothing, so repeated reports of one death yield a single set of
        // tokens.
        if(!character.alive) return;
        foreach(float val in SetFromSum(character.score,tokenPrfb.minScore,tokenPrfb.maxScore)) {
            Token token=Instantiate(tokenPrfb.gameObject).GetComponent<Token>();
            token.transform.position=transform.position;
            Vector3 rand=Random.insideUnitCircle*maxInitVel;
            token.rigbod.velocity=rigbod.velocity+rand;
            token.score=val;
            Spawn(token.gameObject);
        }
        character.score=startScore;
        character.alive=false;
        rigbod.mass=startMass;
        Invoke("Revive",reviveTime);
    }

    public static List<float> SetFromSum(float sum,float minVal,float maxVal) {
        int mostSplit=Mathf.CeilToInt(sum/maxVal);
        // The count ranges from the fewest tokens that stay within maxVal to the most that stay at
        // least minVal. For example, sum 50 with range 1 to 20 gives 3 to 50 tokens, using +1
        // because the integer Range excludes its top. Three tokens would hold 16.67 each.
        int leastSplit=Mathf.CeilToInt(sum/minVal);
        int amt=Random.Range(mostSplit,leastSplit+1);
        List<float> list=new List<float>();
        float val=sum/amt;
        for(int i=0;i<amt;i++) {
            list.Add(val);
        }
        return list;
    }

    [ObserversRpc]
    public void Revive() {
        character.alive=true;
        gameObject.SetActive(true);
    }
}
