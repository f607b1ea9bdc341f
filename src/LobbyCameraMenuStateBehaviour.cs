using UnityEngine;

/// <summary>
/// Raises InMenu while its animator state is active and lowers it on exit; LobbyController polls
/// this flag to learn that the camera has reached the menu state.
/// </summary>
public class LobbyCameraMenuStateBehaviour : StateMachineBehaviour
{
    public bool InMenu;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        InMenu = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        InMenu = false;
    }
}
