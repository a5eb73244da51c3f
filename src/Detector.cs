/*
 * Finds the nearest registered Detectable within MaxDistance every frame and plays a random beep
 * clip, beeping more often the closer it is.
 */
using UnityEngine;

public class Detector : MonoBehaviour
{
    public float MaxDistance = 20f;
    public AudioClip[] Beeps;
    
    private AudioSource _audio;
    private AudioSource audio => _audio ?? GetComponent<AudioSource>();
    
    private float lastBeepTime;
    
    private void Start()
    {
    }
    
    private void Update()
    {
        float distance = float.PositiveInfinity;
        Detectable closest = null;
        for (int i = 0; i < Detectable.Instances.Count; i++)
        {
            var d = Vector3.Distance(Detectable.Instances[i].transform.position, transform.position);
            // The range check is strict, and on a tie the earlier list entry is kept.
            if (d < MaxDistance && d < distance)
            {
                distance = d;
                closest = Detectable.Instances[i];
            }
        }
        
        if (closest != null)
        {
            Debug.DrawLine(transform.position, closest.transform.position);
            
            // The interval grows linearly from 0.2 s at zero distance to 3 s at MaxDistance; e.g.
            // distance 10 with MaxDistance 20 gives 0.2 + 0.5 * 2.8 = 1.6 s.
            float interval = 0.2f + (distance / MaxDistance) * 2.8f;
            
            if (Time.time - lastBeepTime > interval)
            {
                lastBeepTime = Time.time;
                
                PlayBeep();
            }
        }
    }
    
    private void PlayBeep()
    {
        // Integer Random.Range excludes the upper bound, so every clip index can be picked.
        var beep = Beeps[Random.Range(0, Beeps.Length)];
        audio.PlayOneShot(beep);
    }
}
