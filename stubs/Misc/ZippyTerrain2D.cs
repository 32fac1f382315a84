// Stand-in for the ZippyTerrain2D 2D ground generator (not on this machine): the ground mesh is not built; the object's own collider stays the ground.
using UnityEngine;

public class ZippyTerrain2D : MonoBehaviour
{
    public int resolution = 4;

    // Stand-in-only read-back (not the plug-in's API): how many times CreateGround ran.
    public int GroundsCreated { get; private set; }

    public void CreateGround() => GroundsCreated++;
}
