/*
 * Places footprint projectors under the character's feet, reusing inactive projectors from a pool
 * before instantiating new ones from Prefab. EventRelay reaches MakeFootprint through the static
 * Instance, which is set by the first service to start.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootprintService : MonoBehaviour
{
    public Projector Prefab;
    
    public Transform LeftFoot;
    public Transform RightFoot;
    
    private List<Projector> pool = new List<Projector>();
    
    public static FootprintService Instance;
    
    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    
    public void MakeFootprint(Foot foot)
    {
        var instantiationPoint = foot == Foot.Left ? LeftFoot.transform : RightFoot.transform;
        
        var projector = GetFootprint();
        projector.transform.position = instantiationPoint.position + Vector3.up * 0.7f;
        // The projector points straight down, with its up axis opposite the foot's forward
        // direction.
        projector.transform.rotation = Quaternion.LookRotation(Vector3.down, - instantiationPoint.forward);
        
        // The sign of the aspect ratio is the only difference between left and right prints.
        projector.aspectRatio = foot == Foot.Left ? 1 : -1;
    }
    
    private Projector GetFootprint()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].gameObject.activeSelf)
            {
                // Reactivating runs OnEnable on the object's components, which restarts a
                // FootprintFade's lifetime.
                pool[i].gameObject.SetActive(true);
                return pool[i];
            }
        }

        var projector = Instantiate(Prefab);
        // Each pooled projector gets its own material copy so one print's _Fade value doesn't
        // change the others.
        projector.material = new Material(projector.material);
        pool.Add(projector);
        return projector;
    }
}
