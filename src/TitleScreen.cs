/*
 * Runs the title sequence. The mixer's master volume starts at -80 dB and fades up to 0. After 7.5
 * seconds, any key press triggers the animator's Start and plays the chime. The player rises 2.5
 * seconds later, and the title virtual camera is disabled 2 seconds after that, handing the view
 * to other cameras.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Audio;

public class TitleScreen : MonoBehaviour
{
    private const string MasterVolumeParam = "MasterVolume";

    public CinemachineVirtualCamera TitleScreenCam;
    public AudioMixer Mixer;
    public AudioSource Chime;
    
    private bool started;
    
    private Animator _animator;
    private PlayerController _player;
    
    private Animator animator => _animator ?? GetComponent<Animator>();
    private PlayerController player => _player ?? FindObjectOfType<PlayerController>();

    private void Start()
    {
        Mixer.SetFloat(MasterVolumeParam, -80);
        StartCoroutine(FadeInVolumeRoutine());
    }
    
    private void Update()
    {
        // The started flag makes the sequence run only once.
        if (Time.time > 7.5f && !started && Input.anyKeyDown)
        {
            started = true;
            animator.SetTrigger("Start");
            
            Chime.Play();
            // The timers are nested, so the camera switch waits for the rise call rather than for
            // the key press.
            StartCoroutine(Utils.DelayRoutine(2.5f, () => {
                player.RiseFromSitting();
                StartCoroutine(Utils.DelayRoutine(2, () => {
                    TitleScreenCam.gameObject.SetActive(false);
                }));
            }));
        }
    }

    #region Volume
    private IEnumerator FadeInVolumeRoutine()
    {
        float target = 0;
        float nextValue;
        do
        {
            Mixer.GetFloat(MasterVolumeParam, out float current);
            // The volume rises by 40 dB per second, so from -80 it reaches 0 after about two
            // seconds.
            nextValue = Mathf.MoveTowards(current, target, Time.deltaTime * 40);
            Mixer.SetFloat(MasterVolumeParam, nextValue);
            
            yield return null;
        }
        while (nextValue != target);
    }
    #endregion
}
