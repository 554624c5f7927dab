using UnityEngine;

namespace Game.Helpers
{
    /// <summary>
    /// Plays its state over the summary time set before the state starts, by scaling the
    /// animator's speed while the state runs.
    /// </summary>
    public class SpeedControllerBehaviour : StateMachineBehaviour
    {
        private float _summaryTime;

        public void SetSummaryTime(float summaryTime)
        {
            _summaryTime = summaryTime;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = _summaryTime > 0f ? stateInfo.length / _summaryTime : 1f;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.speed = 1f;
        }
    }
}
