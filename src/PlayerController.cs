/*
 * Moves the character relative to the camera's horizontal view using raw axis input, which is
 * smoothed and scaled to currentMaxSpeed, and feeds the resulting speed to the animator. Input is
 * zeroed while sitting or rising. RiseFromSitting starts the rise animation, and
 * OnRiseAnimationEnd unlocks movement one second later through Utils.DelayRoutine.
 */
using Cinemachine;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float Speed = 3;
    public float RunSpeed = 6;
    
    private bool sitting = true;
    private bool sitTransitioning;
    
    private float currentMaxSpeed;
    
    private Animator _animator;
    private Camera _camera;
    private CharacterController _controller;
    
    private Animator animator => _animator ?? GetComponentInChildren<Animator>();
    private Camera camera => _camera ?? Camera.main;
    private CharacterController controller => _controller ?? GetComponent<CharacterController>();
    
    // Damping vector for the player input movements
    private Vector2 dampenedInput;

    private void Start()
    {
        currentMaxSpeed = Speed;
    }
    
    private void Update()
    {
        Vector2 input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        if (sitting || sitTransitioning)
        {
            input = Vector2.zero;
        }
        // Input is already pretty dampened but get a little bit more control on that
        dampenedInput = Vector2.MoveTowards(dampenedInput, input, 5f * Time.deltaTime);
        
        // Flattening onto the ground plane and normalizing keeps movement horizontal and at full
        // strength even when the camera pitches down.
        var forward = Vector3.ProjectOnPlane(camera.transform.forward, Vector3.up).normalized;
        var right = Vector3.ProjectOnPlane(camera.transform.right, Vector3.up).normalized;
        
        // Clamping keeps diagonal input at unit length; e.g. (1, 1) would be about 1.41 before
        // clamping.
        var axis = Vector3.ClampMagnitude(
            forward * dampenedInput.y + 
            right * dampenedInput.x,
            1) * currentMaxSpeed;
            
        animator.SetFloat("Speed", axis.magnitude);
        
        // Resetting the child animator's local pose every frame keeps the model pinned to the
        // controller.
        animator.transform.localRotation = Quaternion.identity;
        animator.transform.localPosition = Vector3.zero;
        
        // The character only turns when squared speed exceeds 0.5 (speed above about 0.71), which
        // avoids LookRotation on tiny or zero vectors; turning is capped at 720 degrees per
        // second.
        if (axis.sqrMagnitude > 0.5f)
            transform.rotation = Quaternion.RotateTowards(
                transform.rotation,
                Quaternion.LookRotation(axis),
                720 * Time.deltaTime
            );
        
        // SimpleMove takes a velocity in units per second and applies gravity itself, so no
        // deltaTime scaling is needed.
        controller.SimpleMove(axis);
    }
    
    public void RiseFromSitting()
    {
        sitTransitioning = true;
        animator.SetBool("Sitting", false);
    }
    
    public void OnRiseAnimationEnd()
    {
        StartCoroutine(Utils.DelayRoutine(1, () =>{
            sitting = false;
            sitTransitioning = false;
        }));
    }
}
