/*
 * Passes only the clip's name to Game.instance.PlaySFX, not the clip, so the sound that plays is
 * whatever Game finds under that name.
 */
using UnityEngine;

/// <summary>
/// Animation State Machine Behaviour to play a sound when the attached
/// state is entered. The sound will play every time the state is entered.
/// </summary>
public class PlaySound : StateMachineBehaviour
{
    [SerializeField]
    private AudioClip sound;

    /**
     * When the attached state is entered and this class is active,
     * the sound defined in the Inspector is played as a sound effect.
     */
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Game.instance.PlaySFX(sound.name);
    }
}
