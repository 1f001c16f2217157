/*
 * Sets up a car preview. One Init overload enables a car light rig, activates its direct children
 * and collects its particle systems; the other parents a car model under previewAI, hands it the
 * CarItem and calls GameReady. Starting one second after Start, PlayCarSmokePs replays every
 * collected smoke effect every three seconds, and ClearEffect drops the array so later calls play
 * nothing.
 */
using UnityEngine;

public class PreviewCam : MonoBehaviour
{
    public GameObject carLightObj;

    public Transform frontLight1;
    public Transform frontLight2;


    public ParticleSystem[] carPreSmokes;

    public PreviewAI previewAI;
    // Start is called before the first frame update
    void Start()
    {
        // The repeat begins even before Init runs; until then carPreSmokes is null and the guard
        // skips playing.
        this.InvokeRepeating("PlayCarSmokePs", 1, 3);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(Transform carLightTrans)
    {

        carLightTrans.gameObject.SetActive(true);
        carLightObj = carLightTrans.gameObject;
        frontLight1 = carLightTrans.Find("Front1");
        frontLight2 = carLightTrans.Find("Front2");

        carPreSmokes = carLightTrans.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < carLightTrans.childCount; i++)
        {
            carLightTrans.GetChild(i).gameObject.SetActive(true);
        }

    }
    public void Init(CarItem caritem, Transform car)
    {
        previewAI.transform.localPosition = Vector3.zero;
        previewAI.transform.eulerAngles = new Vector3(0, 90, 0);

        // Passing false keeps the car's local values relative to previewAI, and the position is
        // then zeroed so it sits at the rotated preview origin.
        car.transform.SetParent(previewAI.transform, false);

        car.transform.localPosition = Vector3.zero;

        previewAI.carItem = caritem;
        previewAI.GameReady();

    }
    void PlayCarSmokePs()
    {

        if (carPreSmokes != null && carPreSmokes.Length > 0)
        {
            for (int i = 0; i < carPreSmokes.Length; i++)
            {

                carPreSmokes[i].Play();
            }
        }
    }

    public void ClearEffect()
    {
        carPreSmokes = null;
    }
}
