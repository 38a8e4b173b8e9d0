using UnityEngine;

public class AudioSystem : MonoBehaviour {
    public AudioClip booSound;
    public AudioClip yaySound;

    private AudioSource audioSource;

    // Static instance property
    public static AudioSystem Instance { get; private set; }

    /// <summary>
    /// The first instance becomes the singleton; later copies destroy their GameObject but still
    /// run the rest of Awake this frame.
    /// </summary>
    private void Awake()
    {
        // Set the instance if it doesn't exist, otherwise destroy this duplicate
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogWarning("Duplicate instance of AudioSystem. Destroying the extra one.");
            Destroy(gameObject);
        }

        // Get the AudioSource component
        audioSource = GetComponent<AudioSource>();

        if (audioSource == null)
        {
            Debug.LogError("AudioSource component not found on the GameObject. Please attach an AudioSource component.");
        }
    }

    public void PlayBOOSound()
    {
        PlaySound(booSound);
    }

    public void PlayYAYYSound()
    {
        PlaySound(yaySound);
    }

    // Common method to play sound
    private void PlaySound(AudioClip sound)
    {
        // Missing clips or a missing AudioSource are silently skipped, so callers never need null
        // checks.
        if (audioSource != null && sound != null)
        {
            audioSource.PlayOneShot(sound);
        }
    }
}
