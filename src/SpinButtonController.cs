/*
 * Controls the spin button. A click disables the doubler button, registers a touch for the
 * spin-button offer location and sets Pressed; Pressed is cleared whenever the button is disabled.
 * An animation on the same object plays 15 seconds after Start, after each click and after
 * re-enabling. Disabling or clicking stops it, resets it to frame 0 and turns off emission on
 * child particle systems.
 */
using System.Collections;
using UnityEngine;

public class SpinButtonController : MonoBehaviour
{
    [SerializeField] protected UIButton button;

    private Animation animationComponent;
    private const float WAIT_ANIMATION_TIME = 15f;
    public bool IsButtonEnable
    {
        get { return button.isEnabled; }
        set
        {
            // The animation restarts or stops only on a real change of state, so repeated sets to
            // the same value start no extra timers.
            if (value != IsButtonEnable)
            {
                if (value) Animate(); else StopAnimation();
            }
            button.isEnabled = value;
            if (!value)
                Pressed = false;
        }
    }

    public bool Pressed { get; set; }


    private Animation AnimationComponent
    {
        get
        {
            if (animationComponent == null) animationComponent = GetComponent<Animation>();
            return animationComponent;
        }
    }

    protected void Start()
    {
        button.SetEventDelegate(OnButtonClick);
        Animate();
    }

    private void Animate()
    {
        if (AnimationComponent != null)
        {
            StartCoroutine(StartAnimation());
        }
    }
    protected IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(WAIT_ANIMATION_TIME);
        AnimationComponent.Play();
    }
    

    private void OnButtonClick()
    {
        CoinsController.Instance.TryEnableDoubleButton(false);
        Offers.OffersManager.Instance.RegisterTouch((int)ScenarioLocation.SpinButton);
        Pressed = true;
        // Stopping first cancels any pending delayed start, so each click restarts the full
        // 15-second wait.
        StopAnimation();
        Animate();
    }

    private void StopAnimation()
    {
        if (AnimationComponent != null)
        {
            // This cancels a pending StartAnimation coroutine; it runs only when an Animation
            // component exists.
            StopAllCoroutines();
            AnimationComponent.Stop();
            AnimationComponent.gameObject.SampleAnimation(AnimationComponent.clip, 0f);
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                particleSystem.enableEmission = false;
            }
        }
    }
}
