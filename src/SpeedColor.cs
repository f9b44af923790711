/*
 * Tints each client's sprites and lines from a force test. The owned instance flagged
 * centerCandidate becomes the shared center, and once a center exists every instance recolors each
 * frame using its forceHandler and its colors.
 */
using System.Collections.Generic;
using FishNet.Object;
using UnityEngine;

public class SpeedColor : NetworkBehaviour {
    public static List<SpeedColor> all=new List<SpeedColor>();
    public Color red=Color.red;
    public Color blue=Color.blue;
    public static SpeedColor center;
    public Rigidbody rigbod;
    public SpriteRenderer sprite;
    public LineRenderer line;
    public ForceHandler forceHandler;
    public bool centerCandidate;

    public override void OnStartClient() {
        base.OnStartClient();
        // Only the owned candidate becomes center and stays out of all; every other instance joins
        // all and leaves it on stop.
        if(IsOwner&&centerCandidate) {
            center=this;
            DoColor();
        } else all.Add(this);
    }

    private void Update() {
        if(center) DoColor();
    }

    public void DoColor() {
        Color col;
        if(center.forceHandler.TestForce(rigbod)) col=center.blue;
        else col=center.red;
        if(line) {
            line.startColor=col.linear;
            line.endColor=col.linear;
        }
        if(sprite) sprite.color=col;
    }

    public override void OnStopClient() {
        base.OnStopClient();
        all.Remove(this);
    }
}
