/*
 * Plays interface sound effects through a single AudioSource. Callers pass a ClipsTypeInterface
 * value, and PlayEffecs maps it to the clip assigned in the Inspector. Each clip plays as a
 * one-shot, so overlapping sounds mix instead of cutting each other off. The static instance is
 * only set in Awake, so calls made before that find it null.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public enum ClipsTypeInterface
    {
        BUY_STAGE,
        UPDATE_STAGE,
        RESET_STAGE,
        LEVEL_UP,
        LADY_BUG,
        NEW_FRUIT,
        CLICK
    }

    [SerializeField] AudioSource audioSource;

    [SerializeField] AudioClip clipBuyStage;
    [SerializeField] AudioClip clipUpdateStage;
    [SerializeField] AudioClip clipResetStage;
    [SerializeField] AudioClip clipLevelUp;
    [SerializeField] AudioClip clipLadyBug;
    [SerializeField] AudioClip clipNewFruit;
    [SerializeField] AudioClip clipClick;

    void Awake()
    {
        // If two of these exist, the last one to run Awake becomes the instance.
        instance = this;
    }

    public void PlayEffecs(ClipsTypeInterface clipType)
    {
        // Stays null only for a value cast from an integer outside the enum.
        AudioClip clip = null;
        switch (clipType)
        {
            case ClipsTypeInterface.BUY_STAGE:
                clip = clipBuyStage;
                break;
            case ClipsTypeInterface.UPDATE_STAGE:
                clip = clipUpdateStage;
                break;
            case ClipsTypeInterface.RESET_STAGE:
                clip = clipResetStage;
                break;
            case ClipsTypeInterface.LEVEL_UP:
                clip = clipLevelUp;
                break;
            case ClipsTypeInterface.LADY_BUG:
                clip = clipLadyBug;
                break;
            case ClipsTypeInterface.NEW_FRUIT:
                clip = clipNewFruit;
                break;
            case ClipsTypeInterface.CLICK:
                clip = clipClick;
                break;
        }

        // PlayOneShot leaves audioSource.clip untouched and uses the source's own volume.
        audioSource.PlayOneShot(clip);
    }
}
