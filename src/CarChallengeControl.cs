/*
 * Drives scene lighting, weather props, weather sounds and boost smoke for the current car.
 * InitLight has to run before the light-switching and boost methods, because it creates the two
 * headlight objects (light1, light2) and collects the car's particle systems into carPreSmokes.
 * ChangeWeather chooses a lighting change, a looping sound and which weatherObjs entry to show for
 * a WeatherType. NormalModelWeather picks that type from a level number. camColor stores the
 * camera background to fade back to when darkness ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CarChallengeControl : MonoBehaviour {

    public Light dirLight;
    public Camera cam;
    public Transform frontLight1Parent;
    public Transform frontLight2Parent;
    public Transform light1;
    public Transform light2;
    public GameObject lightPrefab;

    public GameObject[] weatherObjs;

    bool lightState=false;
    Color camColor;
    int weatherTimes=0;

    public ParticleSystem[] carPreSmokes;

    // Use this for initialization
    void Start () {

    }
	
    public void InitLight(Transform carlight,bool iscontinue=false)
    {
        // Headlights from an earlier call are destroyed first, so calling InitLight again for a
        // new car leaves no stray copies.
        if (light1!=null)
        {
            Destroy(light1.gameObject);
        }
        if (light2!=null)
        {
            Destroy(light2.gameObject);
        }

        camColor = cam.backgroundColor;

        frontLight1Parent = carlight.Find("Front1");
        frontLight2Parent = carlight.Find("Front2");
        // Instantiating with worldPositionStays false places each clone at its Front1 or Front2
        // anchor. SetParent below then keeps that world pose but moves the clone under the car's
        // parent, so it no longer sits inside the car's hierarchy.
        light1 = Instantiate(lightPrefab, frontLight1Parent, false).transform;
        light2 = Instantiate(lightPrefab, frontLight2Parent, false).transform;
        light1.SetParent(carlight.parent);
        light2.SetParent(carlight.parent);
        light1.gameObject.SetActive(false);
        light2.gameObject.SetActive(false);

        // When iscontinue is true, the previously collected carPreSmokes are kept as they are.
        // Otherwise every particle system under carlight is moved to the car's parent and given a
        // local scale of 2.
        if (!iscontinue)
        {
            carPreSmokes = carlight.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < carPreSmokes.Length; i++)
            {
                carPreSmokes[i].transform.parent = carlight.parent;
                carPreSmokes[i].transform.localScale = Vector3.one * 2;
            }
        }
        

    }

   public void UpdateCamColor()
    {
        camColor = cam.backgroundColor;
    }

    /// <summary>
    /// 更新天气
    /// </summary>
    public void UpdateWeather(int id,bool isAllClose=false)
    {
        // With isAllClose the id is ignored and every weather object is hidden. Otherwise only
        // index id is shown, so an id outside the array leaves all of them hidden.
        if (isAllClose)
        {
            for (int i=0;i<weatherObjs.Length;i++)
            {
                weatherObjs[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < weatherObjs.Length; i++)
            {
                if (i == id)
                {
                    weatherObjs[i].SetActive(true);
                }
                else
                {
                    weatherObjs[i].SetActive(false);
                }
            }
        }     
    }

    public void SetLightState(bool lightstate)
    {
        if (lightstate)
        {
            // Both colors fade over one second, and the headlights switch only when the camera
            // fade completes, so they come on after the scene has gone dark.
            dirLight.DOColor(Color.black, 1);
            cam.DOColor(Color.black, 1).OnComplete(() =>
            {
                light1.gameObject.SetActive(lightstate);
                light2.gameObject.SetActive(lightstate);
            });
        }
        else
        {
            dirLight.DOColor(Color.white, 1);
            cam.DOColor(camColor, 1).OnComplete(() =>
            {
                light1.gameObject.SetActive(lightstate);
                light2.gameObject.SetActive(lightstate);
            });
        }
    }

    public void SetLight(bool lightstate)
    {
        // Only the switch-off path does anything; a true argument is ignored. When the fade ends,
        // camColor is refreshed from whatever background the camera has at that moment.
        if (!lightstate)
        {
            dirLight.DOColor(Color.white, 1).OnComplete(() =>
            {
                light1.gameObject.SetActive(lightstate);
                light2.gameObject.SetActive(lightstate);
                UpdateCamColor();
            });
        }
    }

    public void SetLightNoTweener(bool state)
    {
        if (state)
        {
            dirLight.color= Color.black;
        }
        else
        {
            dirLight.color = Color.white;
        }

        // The null checks let this run before InitLight has created the headlights.
        if (light1 != null)
        {
            light1.gameObject.SetActive(state);
        }

        if (light2 != null)
        {
            light2.gameObject.SetActive(state);
        }

    }

    public void SetLightState()
    {
        // This toggle uses its own lightState field, which the bool overload never reads or sets.
        lightState = !lightState;
        light1.gameObject.SetActive(lightState);
        light2.gameObject.SetActive(lightState);
        if (lightState)
        {
            dirLight.color = Color.black;
            cam.backgroundColor = Color.black;
        }
        else
        {
            dirLight.color = Color.white;
            cam.backgroundColor = camColor;
        }
    }

    public int NormalModelWeather(int levelid)
    {
        // Every level number divisible by 5 (including 0) advances weatherTimes through 1 to 4 and
        // wraps. For example, levels 5, 10, 15, 20 and 25 give 1, 2, 3, 4 and 1. That value is
        // cast to WeatherType and returned; all other levels return 0.
        if (levelid % 5 == 0)
        {
            weatherTimes += 1;
            Debug.Log("----------------" + levelid + "cieshu "+ weatherTimes);
            if (weatherTimes > 4)
            {
                weatherTimes = 1;
            }
            ChangeWeather((WeatherType)weatherTimes);
            return weatherTimes;
        }
        else
        {
            ChangeWeather(WeatherType.normal);
            UpdateWeather(0, true);
            return 0;
        }
    }

    public void ChangeWeather(WeatherType weathertype)
    {
        // The previous weather sound is stopped first, so only the sound started by the chosen
        // case keeps playing.
        SoundControl.Instance.StopWeatherBG();
        switch (weathertype)
        {
            case WeatherType.normal:
                SetLight(false);
                UpdateWeather(0, true);
                break;
            case WeatherType.night:
                // Night fades the light to black, then sets the final state instantly and turns on
                // any existing headlights.
                dirLight.DOColor(Color.black, 1).OnComplete(() => SetLightNoTweener(true));
                UpdateWeather(0, true);
                break;
            case WeatherType.rain:
                SoundControl.Instance.PlaySoundWeatherBG("sound_water");
                SetLight(false);
                // Rain shows weatherObjs[0], snow shows [1] and wind shows [2].
                UpdateWeather(0);
                break;
            case WeatherType.snow:
                SoundControl.Instance.PlaySoundWeatherBG("sound_wind");
                SetLight(false);
                UpdateWeather(1);
                break;
            case WeatherType.wind:
                SoundControl.Instance.PlaySoundWeatherBG("sound_wind");
                SetLight(false);
                UpdateWeather(2);
                break;
            default:
                break;
        }
    }

    public void PlayAddSpeedEffect()
    {
        // Stopping the pending coroutine by name means each new boost restarts the full 1.5 second
        // window instead of ending early.
        StopCoroutine("StopAddSpeedEffect");
        for (int i = 0; i < carPreSmokes.Length; i++)
        {
            carPreSmokes[i].Stop();
            carPreSmokes[i].loop = true;
            carPreSmokes[i].Play();
        }
        StartCoroutine("StopAddSpeedEffect");
    }

    IEnumerator StopAddSpeedEffect()
    {
        // After 1.5 seconds looping is turned off and the smoke is stopped.
        yield return new WaitForSeconds(1.5f);
        for (int i = 0; i < carPreSmokes.Length; i++)
        {
            carPreSmokes[i].loop = false;
            carPreSmokes[i].Stop();
        }
    }

}
