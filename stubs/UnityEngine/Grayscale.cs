// Stand-in for the Unity engine (UnityStandardAssets.ImageEffects.Grayscale camera effect, with the project's
// effectAmount and TriggerBlack members): a plain holder, nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour
    {
        public float effectAmount;

        /// <summary>Set once TriggerBlack was called (for the host and tests).</summary>
        public bool StandInBlack { get; private set; }

        public void TriggerBlack()
        {
            StandInBlack = true;
        }
    }
}
