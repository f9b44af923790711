/*
 * Mirrors a rigidbody across the network. The server sends its position and velocity each frame
 * through ServerSync, which relays them through ObserverSync; clients store an extrapolated target
 * and steer toward it in Update. The server also randomizes the starting velocity on spawn and on
 * re-enable.
 */
using FishNet.Connection;
using FishNet.Object;
using UnityEngine;

public class SyncRigbod : NetworkBehaviour {
    public Rigidbody rigbod;
    public bool doSync=true;
    public bool randomVel=true;
    public float maxVel=20;
    private uint ignoreStartTick;
    private double ignoreDuration=1;
    public bool ignorance;
    public float interpolationSpeed=1;
    public bool interPolate=true;
    private NetworkConnection speakingConn;
    
    uint tick;
    Vector3 pos=new Vector3(),vel=new Vector3();

    public override void OnStartServer() {
        base.OnStartServer();
        RandomizeVel();
    }

    private void Update() {
        if(IsServer) Sync(false,false);
        else if(pos!=new Vector3()&&vel!=new Vector3()) {
            float timePassed=(float)TimeManager.TimePassed(TimeManager.Tick,tick);
            float delta=1;
            if(interPolate) delta=interpolationSpeed*Time.deltaTime;
            // Moves velocity a fraction delta toward vel: interpolationSpeed 1 at 60 fps gives
            // about 0.017, while interPolate off gives 1 and copies vel outright.
            rigbod.velocity=(vel-rigbod.velocity)*delta+rigbod.velocity;
            transform.position=RepeatObject.GetNext(transform.position,pos+vel*timePassed,delta);
        }
    }

    [ObserversRpc]
    void ObserverSync(Vector3 pos,Vector3 newVelocity,NetworkConnection respConn,uint ranOnTick,bool setReal=false,bool serverOnly=true) {
        // Drops the sender's own echo, and with serverOnly true applies only where IsServer holds;
        // the server's per-frame Sync passes false so clients apply it.
        if(LocalConnection==respConn||serverOnly&&!IsServer) return;

        vel=newVelocity;
        // Extrapolates over the transit delay: 6 ticks late at a 30 tick rate is 0.2 s, so
        // velocity (10,0,0) shifts pos by (2,0,0).
        float timePassed=(float)(TimeManager.Tick-ranOnTick)/TimeManager.TickRate;
        Vector3 virtualPos=pos+newVelocity*timePassed;
        if(RepeatObject.center) virtualPos=RepeatObject.GetVirtualPos(RepeatObject.center.transform.position,virtualPos);
        this.pos=virtualPos;
        tick=TimeManager.Tick;


        if(setReal) {
            transform.position=virtualPos;
            rigbod.velocity=newVelocity;
        }
    }

    [ServerRpc(RequireOwnership=false)]
    void ServerSync(Vector3 pos,Vector3 velocity,NetworkConnection respConn,uint tick,bool setReal=false,bool serverOnly=true) {
        // With ignorance on, one connection holds the body: other senders are dropped until
        // ignoreDuration seconds pass without an accepted update from it.
        if(ignorance==true) {
            double timePassed=TimeManager.TimePassed(TimeManager.Tick,ignoreStartTick);
            if(timePassed>=ignoreDuration) speakingConn=null;
            if(speakingConn!=null&&speakingConn!=respConn) return;
            speakingConn=respConn;
            ignoreStartTick=TimeManager.Tick;
        }
        
        ObserverSync(pos,velocity,respConn,tick,setReal,serverOnly);
    }

    public void Sync(bool setReal=false,bool serverOnly=true) {
        if(!doSync) return;
        ServerSync(transform.position,rigbod.velocity,LocalConnection,TimeManager.Tick,setReal,serverOnly);
    }

    private void OnEnable() {
        if(IsSpawned&&IsServer) RandomizeVel();
    }

    public void RandomizeVel() {
        if(randomVel) {
            rigbod.velocity=Random.insideUnitCircle*maxVel;
            Sync(true);
        }
    }
}
