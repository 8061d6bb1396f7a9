/*
 * Plays, through Game.PlaySFX, the sound named by soundName each time the animator enters this
 * state.
 */
using UnityEngine;

public class PlayLawSound : StateMachineBehaviour
{
    public string soundName { get; set; }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Game.instance.PlaySFX(soundName);
    }
}
