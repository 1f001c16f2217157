/*
 * Drives the race camera's one-off effects: a replayable speed-boost flash, setup of a fresh
 * virtual camera for each race, and the end-of-race celebration. Start builds a paused DOTween
 * sequence that AddSpeedCam restarts. Init resets the pose and the camera for a new run.
 * FinishCamAnim launches the victory particles and, after a delay, the result handling for the
 * current game mode.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameCameraFllow : MonoBehaviour
{
    public Vector3 followOffset;
    public Transform followTarget;
    private Vector3 offset = new Vector3(-11f, 20f, 15f);
    private Vector3 addSpeedOffset = new Vector3(-14.59f, 26.15f, 20.05f);
    public GameObject congratulationPs;

    bool isFinish;
    private Vector3 eularangles = new Vector3(44.789f, 144.593f, -8.795f);

    // Start is called before the first frame update
    void Start()
    {
        car = followTarget.GetComponent<CarController>();
        followOffset = offset;
        // The sequence shows the boost effect at time zero, holds 1.5 seconds, then hides it.
        // SetUpdate(true) makes it ignore Time.timeScale, and SetAutoKill(false) keeps it alive so
        // it can be restarted.
        camSequence = DOTween.Sequence();
        camSequence.InsertCallback(0, () =>
        {
            addSpeedEffect.SetActive(true);
        });

        camSequence.AppendInterval(1.5F);
        camSequence.OnComplete(() =>
        {
            addSpeedEffect.SetActive(false);
        });
        camSequence.SetUpdate(true);
        camSequence.SetAutoKill(false);
        camSequence.Pause();

    }

    private CarController car;

    void LateUpdate()
    {
    }

    private Sequence camSequence;
    private float speedEffectTimer;


    public void Init()
    {

        isFinish = false;
        if (lastCinaCam != null)
        {
            Destroy(lastCinaCam);
        }

        // The previous instance is destroyed first, so only one copy of cinaCam exists per run.
        lastCinaCam = Instantiate(cinaCam);
        lastCinaCam.gameObject.SetActive(true);
        this.transform.position = new Vector3(-20, 30, 10);
        this.transform.eulerAngles = new Vector3(40, 110, 10);


    }

    public GameObject cinaCam;
    private GameObject lastCinaCam;
    public GameObject addSpeedEffect;

    public void FinishCamAnim(Vector3 endPos)
    {
        isFinish = true;
        StartCoroutine(GameSuccess());
        StartCoroutine(CongratulationPs());

    }

    IEnumerator GameSuccess()
    {
        // The 3.5 second wait lets the celebration play before the result handling; Infinite mode
        // takes no action here.
        yield return new WaitForSeconds(3.5f);
        switch (GameController.Instance.gameModel)
        {
            case GameModel.normal:
                GameController.Instance.GameSuccess();
                MrAdManager.Instance.ShowBanner();
                break;
            case GameModel.Infinite:
                break;
            case GameModel.Multiplayer:
                GameController.Instance.MultiplayerSuccess(car.rank);
                break;
        }


    }

    IEnumerator CongratulationPs()
    {
        SoundControl.Instance.PlaySound("Victory01", 1);
        congratulationPs.SetActive(true);
        yield return new WaitForSeconds(6);
        congratulationPs.SetActive(false);
    }

    public void AddSpeedCam()
    {
        if (camSequence != null)
        {
            // A boost that arrives during the 1.5 second run neither restarts nor extends it.
            if (!camSequence.IsPlaying())
            {
                camSequence.Restart();
            }
        }
    }
}
