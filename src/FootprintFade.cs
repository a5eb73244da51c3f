/*
 * Fades a footprint projector over Lifetime seconds through the material's _Fade property, then
 * deactivates it for reuse.
 */
using UnityEngine;

public class FootprintFade : MonoBehaviour
{
    private const string FadeProp = "_Fade";

    private float remainingLifetime;

    public float Lifetime = 5f;
    public Projector projector;
    
    private float distance = 1f;
    
    public float magicNumber = 2f;

    /// <summary>
    /// Runs again on each reactivation, restoring the full lifetime.
    /// </summary>
    private void OnEnable()
    {
        remainingLifetime = Lifetime;
        projector.fieldOfView = 30;
        distance = 1;
    }

    private void Update()
    {
        // Falls from 0.5 to 0; e.g. with Lifetime 5, after 2.5 s it is 0.25.
        float value = (remainingLifetime / Lifetime) * 0.5f;
        projector.material.SetFloat(FadeProp, value);
        remainingLifetime -= Time.deltaTime;
        
        if (remainingLifetime <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }
}
