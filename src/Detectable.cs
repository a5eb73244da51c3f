/*
 * Adds itself to a shared static list on Start so detectors can find it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Detectable : MonoBehaviour
{
    public static List<Detectable> Instances = new List<Detectable>();
    
    private void Start()
    {
        Instances.Add(this);
    }
}
