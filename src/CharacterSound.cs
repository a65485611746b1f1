/*
 * Plays one-shot character sounds. Footsteps arrive from the parent's BaseUnitController event and
 * are throttled by a countdown that Update runs down. The dig, hit and alert sounds are public
 * calls made by other code.
 */
using UnityEngine;

public class CharacterSound : MonoBehaviour
{
    public AudioSource audioSource;

    public AudioClip[] footSteps;

    public AudioClip digGrave;

    public AudioClip hitKnife;

    public AudioClip hitBat;

    public AudioClip hitBody;

    public AudioClip hitShovel;

    public AudioClip alert;

    /// <summary>
    /// Seconds left before another footstep may play. Events arriving while it is above zero are
    /// dropped, so at most one step sound plays per 0.25 seconds.
    /// </summary>
    private float stepDelay = 0f;

    private float STEP_DELAY = 0.25f;

    void Start()
    {
        transform.parent.GetComponent<BaseUnitController>().OnFootStep += OnFootStep;
    }

    void OnFootStep()
    {
        if(stepDelay <= 0)
        {
            stepDelay = STEP_DELAY;
            // Picks one footSteps clip at random; the integer Range excludes its upper bound, so
            // every index is valid.
            audioSource.PlayOneShot(footSteps[Random.Range(0, footSteps.Length)]);
        }
    }

    void Update()
    {
        if(stepDelay > 0)
        {
            stepDelay -= Time.deltaTime;
        }
    }

    public void PlayDigGrave()
    {
        audioSource.PlayOneShot(digGrave);
    }

    public void PlayHitBat()
    {
        // The hit and alert clips play at volume scale 2, unlike the dig and footstep sounds.
        audioSource.PlayOneShot(hitBat, 2f);
    }

    public void PlayHitShovel()
    {
        audioSource.PlayOneShot(hitShovel, 2f);
    }

    public void PlayHitKnife()
    {
        audioSource.PlayOneShot(hitKnife, 2f);
    }

    public void PlayHitBody()
    {
        audioSource.PlayOneShot(hitBody, 2f);
    }

    public void PlayAlert()
    {
        audioSource.PlayOneShot(alert, 2f);
    }
}
