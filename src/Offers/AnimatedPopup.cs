using System.Collections;
using UnityEngine;

namespace Offers
{
    /// <summary>
    /// A popup that plays a show animation and sound on its view, and on Hide plays the hide
    /// animation and sound and stays showing until that animation has ended. The animations run
    /// on real time, since the game's time scale is 0 while offers are up.
    /// </summary>
    public class AnimatedPopup : Popup
    {
        public GameObject view;

        public Animation animatedComponent;

        public string showAnimationName;

        public string hideAnimationName;

        public string soundKeyForShowing;

        public string soundKeyForHiding;

        public override void Show()
        {
            base.Show();
            AudioManager.PlaySound(soundKeyForShowing);
            if (animatedComponent != null)
            {
                animatedComponent.Play(showAnimationName);
            }
        }

        public override void Hide()
        {
            StartCoroutine(HideAnimated());
        }

        private IEnumerator HideAnimated()
        {
            AudioManager.PlaySound(soundKeyForHiding);
            if (animatedComponent != null)
            {
                animatedComponent.Play(hideAnimationName);
                float end = Time.realtimeSinceStartup + animatedComponent[hideAnimationName].length;
                while (Time.realtimeSinceStartup < end)
                {
                    yield return null;
                }
            }
            base.Hide();
        }
    }
}
