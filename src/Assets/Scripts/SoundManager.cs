/*
 * Plays music and sound effects through five inspector-assigned AudioSources, reached from other
 * code through the static instance set in Awake. Starting one of the three music sources stops the
 * other two, and one-shot effects share one source. The score count sound gets a source of its own
 * so it can be stopped alone. Clip arrays are indexed by enum value, so their order must match the
 * enums.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; stays null until a SoundManager has woken, and a later instance replaces an
    /// earlier one.
    /// </summary>
    public static SoundManager i;

    public enum CharacterSound
    {
        POWER_UP,
        COIN,
        TAKE_DAMAGE,
        DEFEAT,
        HIT_ENEMY,
        WALL_HIT,
        DOUBLE_JUMP,
        JUMP,
        SLIDE,
        ATTACK,
        POWER_UP_OFF
    }

    public enum UiSound
    {
        SCORE_HIT_123,
        SCORE_HIT_4,
        SCORE_COUNT,
        SCORE_STAMP
    }

    [Header("Music")]
    public AudioSource menuMusic;
    public AudioSource gameMusic;
    public AudioSource resultMusic;

    [Space]
    [Header("Effects")]
    public AudioSource effects;
    public AudioSource scoreCount;

    [Space]
    public AudioClip[] characterSounds;
    public AudioClip[] uiSounds;

    void Awake()
    {
        i = this;
    }

    private AudioSource[] allSources()
    {
        return new AudioSource[] { menuMusic, gameMusic, resultMusic, effects, scoreCount };
    }

    public void MuteAllSounds()
    {
        foreach (var source in allSources())
        {
            source.mute = true;
        }
    }

    public void UnMuteAllSounds()
    {
        foreach (var source in allSources())
        {
            source.mute = false;
        }
    }

    private void playMusic(AudioSource music)
    {
        foreach (var source in new AudioSource[] { menuMusic, gameMusic, resultMusic })
        {
            if (source != music)
            {
                source.Stop();
            }
        }
        music.Play();
    }

    public void playMenuMusic()
    {
        playMusic(menuMusic);
    }

    public void stopMenuMusic()
    {
        menuMusic.Stop();
    }

    public void playGameMusic()
    {
        playMusic(gameMusic);
    }

    public void playResultMusic()
    {
        playMusic(resultMusic);
    }

    public void playCharacterSound(CharacterSound sound)
    {
        effects.PlayOneShot(characterSounds[(int)sound]);
    }

    public void playUISound(UiSound sound)
    {
        // Assigning the clip and calling Play, instead of a one-shot, lets stopScoreCountSound cut
        // off this sound without touching other effects.
        if (sound == UiSound.SCORE_COUNT)
        {
            scoreCount.clip = uiSounds[(int)sound];
            scoreCount.Play();
        }
        else
        {
            effects.PlayOneShot(uiSounds[(int)sound]);
        }
    }

    public void stopScoreCountSound()
    {
        scoreCount.Stop();
    }
}
