/*
 * Keeps one audio manager that persists across scenes, with one AudioSource for effects and one
 * for looping music. Awake keeps the first instance and destroys later copies. It then subscribes
 * to Account's music and sound change events and applies the current settings. Effects are muted
 * by volume and music by stopping playback, and the public methods play single clips through the
 * effects source.
 */
using UnityEngine;

public class Sounds : MonoBehaviour {

    // singleton
    private static Sounds instance;
    // component of the audio source
    private AudioSource audioSounds;
    private AudioSource audioMusic;
    // sounds
    public AudioClip music;
    public AudioClip clickBox;
    public AudioClip clickButton;
    public AudioClip charEvolution;
    public AudioClip buySuccess;
    public AudioClip buyFail;
    public AudioClip startMission;
    public AudioClip[] clickCharacter;

    bool delayClickOnChar;
    int prevSound;

    /// <summary>
    /// Awake of the sound manager.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            audioSounds = gameObject.AddComponent<AudioSource>();
            audioSounds.loop = true;
            audioMusic = gameObject.AddComponent<AudioSource>();
            audioMusic.loop = true;
            // Music starts here, and the OnMusicChanged call below stops it again when music is
            // switched off.
            PlayMusic();
        }
        else
        {
            // Returning here keeps the duplicate from subscribing to the Account events.
            Destroy(gameObject);
            return;
        }

        Account.OnMusicChanged += OnMusicChanged;
        Account.OnSoundChanged += OnSoundChanged;

        OnSoundChanged();
        OnMusicChanged();
    }

    private void OnDestroy()
    {
        Account.OnMusicChanged -= OnMusicChanged;
        Account.OnSoundChanged -= OnSoundChanged;
    }

    void OnSoundChanged()
    {
        if (Account.Sound == 1)
            audioSounds.volume = 1f;
        else
            audioSounds.volume = 0f;
    }

    void OnMusicChanged()
    {
        if (Account.Music == 1)
            audioMusic.Play();
        else
            audioMusic.Stop();
    }

    /// <summary>
    /// Plays the main game's music.
    /// </summary>
    void PlayMusic()
    {
        audioMusic.clip = music;
        audioMusic.Play();
    }

    /// <summary>
    /// Get instance of the sound manager.
    /// </summary>
    public static Sounds Instance()
    {
        return instance;
    }

    public void ClickBox()
    {
        audioSounds.PlayOneShot(clickBox);
    }

    public void ClickButton()
    {
        audioSounds.PlayOneShot(clickButton);
    }

    public void CharEvolution()
    {
        audioSounds.PlayOneShot(charEvolution);
    }

    public void BuySuccess()
    {
        audioSounds.PlayOneShot(buySuccess);
    }

    public void BuyFail()
    {
        audioSounds.PlayOneShot(buyFail);
    }

    public void StartMission()
    {
        audioSounds.PlayOneShot(startMission);
    }

    /// <summary>
    /// Without noDelay, a click plays only when no throttle is active, then blocks further plays
    /// for 1 to 3 seconds, since the int overload of Random.Range excludes 4. With noDelay the clip
    /// plays regardless and no throttle is set. The loop rerolls until the clip differs from the
    /// previous one, unless there is only one clip.
    /// </summary>
    public void ClickOnChar(bool noDelay = false)
    {
        if (!delayClickOnChar || noDelay)
        {
            if (!noDelay)
            {
                delayClickOnChar = true;
                StartCoroutine(Actions.DelayCall(() => delayClickOnChar = false, Random.Range(1, 4)));
            }

            int rnd = 0;
            do
            {
                rnd = Random.Range(0, clickCharacter.Length);
            } while (rnd == prevSound && clickCharacter.Length > 1);
            prevSound = rnd;
            audioSounds.PlayOneShot(clickCharacter[rnd]);
        }
    }

    /// <summary>
    /// Sets the global listener volume, so it silences music and effects together without changing
    /// the stored settings.
    /// </summary>
    public void Mute(bool value)
    {
        AudioListener.volume = value ? 0 : 1;
    }
}
