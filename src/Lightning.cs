/*
 * Flashes the scene's directional light at random intervals while enabled and plays a thunder
 * sound with each flash. OnEnable asks TimerManager to call StartLighning after 2 to 5 whole
 * seconds (Random.Range with ints excludes 6). Each flash tweens the light's intensity and, on
 * completion, schedules the next one under the same timer name. Disabling or destroying the object
 * cancels the timer and tween and restores the intensity.
 */
using UnityEngine;
using DG.Tweening;

public class Lightning : MonoBehaviour
{
    float defaultValue;
    public float startValue;
    public float endValue;
    public float singletime;
    public AnimationCurve curve;

    Light sunLight;
    Tween t;

    const string timerName = "LightningTimer";

    void OnDestroy()
    {
        EndLightning();
    }

    private void OnEnable()
    {
        TimerManager.AddDelayTimer(timerName, UnityEngine.Random.Range(2, 6), StartLighning);
    }

    public void StartLighning(object[] args)
    {
        // The light is looked up by the object name "Directional Light" only once and then cached.
        if (sunLight==null)
        {
            GameObject dir = GameObject.Find("Directional Light");
            sunLight = dir.GetComponent<Light>();
        }

        // The intensity is captured before every flash, so EndLightning restores the value from
        // just before the latest flash.
        defaultValue = sunLight.intensity;
        SetLight();

        SoundControl.Instance.PlaySound("sound_thunder");
    }

    private void EndLightning(params object[] args)
    {
        if (TimerManager.IsHaveTimer(timerName))
        {
            TimerManager.Destroy(timerName);
        }

        t.Kill();
        if (sunLight!=null)
        {
            sunLight.intensity = defaultValue;
        }
    }

    void SetLight()
    {
        float temp = startValue;
        // The tween changes a local copy from startValue to endValue over singletime and writes it
        // to the light on each update. SetLoops(2) plays that run twice before OnComplete
        // schedules the next flash.
        t = DOTween.To(() => temp, x => temp = x, endValue, singletime)
                    .SetEase(Ease.InCubic)
                    .OnUpdate(() =>
                    {
                        sunLight.intensity = temp;
                    })
                    .SetEase(curve)
                    .SetLoops(2)
                    .OnComplete(() =>
                    {
                        TimerManager.AddDelayTimer(timerName, UnityEngine.Random.Range(2, 6), StartLighning); 
                        
                    });
    }

    private void OnDisable()
    {
        EndLightning();
    }
}
