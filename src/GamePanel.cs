/*
 * Drives the in-race HUD. OnEnter starts a 3-2-1 countdown coroutine that starts the car through
 * the map creator for the current mode. After that, Update advances the race timer, refreshes the
 * progress bar or distance text, and places edge-of-screen arrows for tracked cars.
 * DisplayContinuePanel opens a three-second revive window: spending a stored revive or watching a
 * rewarded ad resumes the run, while letting it expire exits the panel and ends the game.
 * InitGrogress stores the start, finish, car and mode that the countdown, GameProgress and SyncPos
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GamePanel : BasePanel {

    public GameObject videoIcon;
    public GameObject fuHuo;
    public Text fuHuoTimes;
    /// <summary>
    /// Filled lazily from GameController.Instance on the first read of GameContrl, then reused.
    /// </summary>
    GameController gameController;
    public GameController GameContrl
    {
        get
        {
            if (gameController == null)
            {
                gameController = GameController.Instance;
            }
            return gameController;
        }
    }

    public Text TimerTxt;
    public GameObject continuePanel;
    public Image continueTimerImg;
    public Text continueTimerTxt;
    public Button continueBtn;
    bool isContinue;
    bool isContinueTimer;
    bool isTimer;
    public Text grogressTxt;

    public Vector3 startPos;
    public Vector3 finishPos;
    public Transform carTrans;
    CarController carScript;
    Vector3 carDeltaPos;
    /// <summary>
    /// Sum of the absolute x and z differences between start and finish, set when the countdown
    /// ends in normal and multiplayer modes; GameProgress divides by it.
    /// </summary>
    float totalGrogress;
    bool isGameStart;
    GameModel gameModel;
    public float roadLength;
    public Image multiPanelImg;
    public Transform multiPanelPanel;
    public Button multiCloseBtn;

    public Image fadeImage;
    public Image progressImg;
    public Vector2 tempV2;
    public void UpdateProgress(float temp)
    {
        // 592 is the full bar width, so temp 0.5 gives a width of 296; only x is written, so the
        // bar keeps whatever height tempV2.y holds.
        tempV2.x = 592f * temp;
        progressImg.rectTransform.sizeDelta = tempV2;
    }
    void Awake()
    {
    }

    void Start()
    {
        gameCam = Camera.main;
        uicam = GameObject.Find("UICamera").GetComponent<Camera>();
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
    }
    public override void OnEnter()
    {
        base.OnEnter();
        SoundControl.Instance.StopBG();
        gameObject.SetActive(true);
        // Unity only runs coroutines on an active object, which is why the panel is activated on
        // the line above.
        StartTimer();
        gameTipTxt.text = string.Empty;
        isTimer = true;
        UpdateProgress(0f);
        grogressTxt.text = string.Empty;
        leftTipImage.SetActive(false);
        rightTipImage.SetActive(false);
        gameTipTxt.transform.DOKill();

        if (GameContrl.gameModel == GameModel.Multiplayer)
        {
            multiCloseBtn.gameObject.SetActive(true);
        }
        else
        {
            multiCloseBtn.gameObject.SetActive(false);
        }

        MrAdManager.LevelStart("level" + GameData.Instance.currentLevelID);
        MrAdManager.Instance.ShowBanner();

        fadeImage.color = new Color(0.6862745f, 0.7254902f, 0.42352942f);
        // The overlay is set to an opaque tint and then fades to transparent over 0.4 s after a
        // 0.1 s delay.
        fadeImage.DOFade(0, 0.4f).SetDelay(0.1f);

    }

    public void UpDateFuHuoTimes()
    {
        // The stored revive count drives both the icon, which is hidden at zero, and its label.
        fuHuo.SetActive(PlayerPrefs.GetInt("FuHuoPackage", 0) != 0);
        fuHuoTimes.text = PlayerPrefs.GetInt("FuHuoPackage", 0).ToString();
    }

    public override void OnExit()
    {
        base.OnExit();
        gameObject.SetActive(false);
        continuePanel.SetActive(false);
        multiPanelImg.gameObject.SetActive(false);
        // Destroys every tracked-car arrow so the next race starts with an empty tips map.
        ClearAll();
        isTimer = false;
        isGameStart = false;
        UpdateProgress(0f);
        grogressTxt.text = string.Empty;
        UpdateProgress(0f);

        MrAdManager.Instance.CloseBanner();

    }

    void Update()
    {
        if (isTimer)
        {
            GameTimer();
        }

        if (isGameStart)
        {
            GameProgress();
        }

        // Every tracked car's arrow is repositioned each frame.
        if (tips.Count > 0)
        {
            foreach (var item in tips)
            {
                SyncPos(item.Value, item.Key.gameObject);
            }
        }
    }
    void GameProgress()
    {
        // Progress is the Manhattan distance in x and z from the start, ignoring height. For
        // example, start (0,0,0) and finish (30,0,-40) give a total of 70; a car at (15,0,-20)
        // gives 35/70 = 0.5, shown as "50%" with a bar width of 296. The clamp holds the value at
        // 100% if the car overshoots.
        carDeltaPos = carTrans.position - startPos;
        if (gameModel == GameModel.normal || gameModel == GameModel.Multiplayer)
        {
            float progress = Mathf.Clamp((Mathf.Abs(carDeltaPos.x) + Mathf.Abs(carDeltaPos.z)) / totalGrogress,0,1);
            grogressTxt.text = (progress * 100).ToString("f0") + "%";
            UpdateProgress(progress);
        }
        else
        {
            // Other modes have no finish, so the distance travelled is shown instead.
            grogressTxt.text = NumToString(Mathf.Abs(carDeltaPos.x) + Mathf.Abs(carDeltaPos.z));
        }
    }

    string NumToString(float roadlength)
    {
        // Side effect: the last displayed distance is kept in the public roadLength.
        roadLength = roadlength;
        return MyExtension.DistanceToString(roadlength);
    }

    void GameTimer()
    {
        // Time.deltaTime is scaled, so nothing accumulates while timeScale is 0; isTimer is set by
        // OnEnter and cleared by OnExit.
        GameContrl.GameTimer += Time.deltaTime;
    }

    public void InitGrogress(Vector3 startpos, Vector3 finishpos, Transform car, GameModel gamemodel)
    {
        UpdateProgress(0f);
        grogressTxt.text = string.Empty;
        startPos = startpos;
        finishPos = finishpos;
        carTrans = car;
        carScript = carTrans.GetComponent<CarController>();
        gameModel = gamemodel;
    }

    public void StartTimer()
    {
        StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        TimerTxt.transform.localScale = Vector3.one;
        // Three beats of 0.55 s, so the car starts about 1.65 s after OnEnter.
        for (int i = 3; i > 0; i--)
        {
            TimerAnim(i.ToString());
            yield return new WaitForSeconds(0.55f);
        }
        if (GameData.Instance.currentLevelID == 2)
        {
            ChangeGuideToLeft();
        }
        TimerTxt.enabled = false;
        // Reads the panel's own gameModel from InitGrogress. Any mode other than normal or
        // Multiplayer uses the endless creator and leaves totalGrogress unset.
        if (gameModel == GameModel.normal)
        {
            GameController.Instance.mapCreater.SureCarStart();
            isGameStart = true;
            Vector3 temp = finishPos - startPos;
            totalGrogress = Mathf.Abs(temp.x) + Mathf.Abs(temp.z);
        }
        else if (gameModel == GameModel.Multiplayer)
        {
            GameController.Instance.mapCreater.MultiSureStart();
            isGameStart = true;
            Vector3 temp = finishPos - startPos;
            totalGrogress = Mathf.Abs(temp.x) + Mathf.Abs(temp.z);
        }
        else
        {
            EndLessMapCreater.Instance.SureCarStart();
            isGameStart = true;
        }
    }

    void TimerAnim(string time)
    {
        SoundControl.Instance.PlaySound("Start01",1);
        if (TimerTxt.enabled == false)
                TimerTxt.enabled = true;
        TimerTxt.text = time;
        // A pulse up to 1.3 in 0.2 s, then back to 1 in 0.2 s, which fits inside the 0.55 s beat.
        TimerTxt.transform.DOScale(1.3f, 0.2f).OnComplete(() => {
            TimerTxt.transform.DOScale(1f, 0.2f);
        });
    }

    public void DisplayContinuePanel()
    {
        multiCloseBtn.gameObject.SetActive(false);
        multiPanelImg.gameObject.SetActive(false);
        isContinueTimer = true;
        isContinue = false;
        continuePanel.SetActive(true);
        // Started by name so ContinueBtnClick can stop it with StopCoroutine("ContinueTimer").
        StartCoroutine("ContinueTimer");
    }

    IEnumerator ContinueTimer()
    {
        // Progress display is halted and reset while the revive window is open.
        isGameStart = false;
        grogressTxt.text = string.Empty;
        UpdateProgress(0);
        continueTimerImg.fillAmount = 1f;
        // The radial fill drains linearly over the same three seconds as the loop below.
        continueTimerImg.DOFillAmount(0, 3).SetEase(Ease.Linear);
        for (int i = 3; i > 0; i--)
        {
            ContinueTimerAnim(i.ToString());
            // WaitForSeconds uses scaled time, so the countdown does not advance while
            // ContinueBtnClick holds timeScale at 0.
            yield return new WaitForSeconds(1f);
        }
        // A successful revive stops this coroutine and sets isContinue; only an expired window
        // reaches OnExit and the game-over call.
        if (!isContinue)
        {
            isContinueTimer = false;
            OnExit();
            GameController.Instance.MultiplayerGameOver();
        }
    }

    void ContinueTimerAnim(string time)
    {
        if (continueTimerTxt.enabled == false)
            continueTimerTxt.enabled = true;
        continueTimerTxt.text = time;
    }

    public void ContinueBtnClick()
    {
        // The game is frozen before either path runs. The stored-revive path restores timeScale at
        // once, and the ad path restores it only in its second callback.
        Time.timeScale = 0;

        // First path: one stored revive is consumed from PlayerPrefs.
        if (PlayerPrefs.GetInt("FuHuoPackage") > 0)
        {
            videoIcon.SetActive(false);
            PlayerPrefs.SetInt("FuHuoPackage", PlayerPrefs.GetInt("FuHuoPackage") - 1);
            TipManager.ins.ShowText("免费复活成功!");
            StopCoroutine("ContinueTimer");
            isContinue = true;
            // The mode comes from GameController rather than this panel's field; anything not
            // normal uses the multiplayer continue.
            if (GameContrl.gameModel == GameModel.normal)
            {
                GameContrl.mapCreater.ContinueGame();
            }
            else
            {
                GameContrl.mapCreater.MultiContinueGame();
            }
            continuePanel.gameObject.SetActive(false);
            multiCloseBtn.gameObject.SetActive(true);
            Time.timeScale = 1;
            ((GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel)).UpDateFuHuoTimes();
        }
        else
        {
            // The first callback performs the revive and grants 3 diamonds; the second sets
            // timeScale back to 1.
            MrAdManager.Instance.ShowIncent(() =>
            {
                videoIcon.SetActive(true);
            StopCoroutine("ContinueTimer");
                isContinue = true;
                if (GameContrl.gameModel == GameModel.normal)
                {
                    GameContrl.mapCreater.ContinueGame();
                }
                else
                {
                    GameContrl.mapCreater.MultiContinueGame();
                }
                Debug.Log("继续游戏");
                continuePanel.gameObject.SetActive(false);
                multiCloseBtn.gameObject.SetActive(true);

                GameData.Instance.diamondsNum += 3;
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);

                // After 0.1 s, PayTryCarPanel opens only when the VIP controller reports
                // IsOpenVIP.
                TimerManager.AddDelayTimer("delayPayTryCarPanel", 0.1f, (args) =>
                {
                    if (HuaWeiVipController.ins.IsOpenVIP)
                    {
                        UIManager.Instance.GetPanel(PanelType.PayTryCarPanel).OnEnter();
                    }
                });
                MrAdManager.Event("restart", string.Empty, string.Empty);
            },() =>
            {
                Time.timeScale = 1;
            }, false);
        }


    }

    public void MultiCloseBtnClick()
    {
        multiPanelImg.gameObject.SetActive(true);
        // The backdrop starts fully transparent and fades to 0.9 alpha while the dialog scales up
        // from zero.
        multiPanelImg.color = new Color(0, 0, 0, 0);
        multiPanelPanel.localScale = Vector3.zero;
        multiPanelImg.DOFade(0.9f, 0.2f);

        // SetUpdate(true) runs the scale tween on unscaled time, so it still animates when
        // timeScale is 0; the fade tweens lack it.
        multiPanelPanel.DOScale(1, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() =>
       {
       });
    }
    public void MultiPanelCloseBtnClick()
    {
        multiPanelImg.DOFade(0, 0.2f);
        // The backdrop is hidden only after the scale-out finishes, so the closing animation stays
        // visible.
        multiPanelPanel.DOScale(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
       {
           multiPanelImg.gameObject.SetActive(false);
       });
    }

    public void MultiPanelBackBtnCick()
    {
        multiPanelImg.DOFade(0, 0.2f);
        multiPanelPanel.DOScale(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            multiPanelImg.gameObject.SetActive(false);
        });
    }

    public void MultiPanelOkBtnClick()
    {
        multiPanelImg.DOFade(0, 0.2f);
        multiPanelPanel.DOScale(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            // Quitting counts as a failure: the fail count goes up by one and the success count
            // resets to 0.
            int failCount = PlayerPrefs.GetInt("FailCount", 0);
            failCount++;
            PlayerPrefs.SetInt("FailCount", failCount);
            PlayerPrefs.SetInt("SuccessCount", 0);

            MrAdManager.LevelFail("level" + GameData.Instance.currentLevelID);
            // Teardown order: stop the car, exit the map, hide the dialog, then exit this panel
            // (clearing arrows and the banner) before showing the main panel.
            carScript.GameOver();
            GameContrl.mapCreater.OnExit();
            multiPanelImg.gameObject.SetActive(false);
            OnExit();
            UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).ShowMainPanel();
            // Resets the endless challenge car's lights and weather and stops the weather sound.
            EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
            EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
            SoundControl.Instance.StopWeatherBG();
        });
    }

    public void AddNPC(Transform carTrans,CarItem carItem)
    {
        // Each call instantiates one arrow under multipleNameRoot, keyed by the car transform;
        // Dictionary.Add throws ArgumentException if the same transform is added twice.
        tips.Add(carTrans, Instantiate(arrorPrefab, multipleNameRoot).GetComponent<RectTransform>());
    }

    public void SyncPos(RectTransform Tip, GameObject target)//将跟随ui和模型进行位置同步
    {
        // Arrows for cars that are inactive in the hierarchy are hidden and skipped.
        if (!target.activeInHierarchy)
        {
            Tip.gameObject.SetActive(false);
            return;
        }
        tempdis = target.transform.position - carTrans.position;//方向向量
        dis = tempdis.magnitude;//距离
        // Child 1 of the arrow must carry a Text; a distance of 12.34 is shown as "12.3m".
        Tip.transform.GetChild(1).GetComponent<Text>().text = dis.ToString("f1") + "m";
        // Targets farther than 20 m are replaced by the point 20 m from the player along the same
        // direction, which keeps the projected point within bounds.
        if (tempdis.magnitude > 20)//超出半径20米
        {
            tempdis = carTrans.position + tempdis.normalized * 20;//计算临界点
        }
        else
        {
            tempdis = target.transform.position;
        }
        // World point to screen through the game camera, then to canvas-local coordinates through
        // the UI camera, so it can be compared against half the canvas size.
        tempPos = GetCGameObjPosOnCanvas(gameCam.WorldToScreenPoint(tempdis), Vector3.zero, false);
        // A zero result means the target is on screen, and its arrow is hidden below.
        targetPos = Vector2.zero;
        // Off the left or right side: the point is pinned to that edge along the ray from the
        // centre. For a 1080x1920 canvas and tempPos (1080,300), y = 540/1080*300 = 150 and x =
        // 540; scaled by 0.8 below, that gives (432,120).
        if (Mathf.Abs(tempPos.x) > canvasRect.rect.width / 2)
        {
            // Off a corner: each axis takes whichever is nearer, the edge or the ray intersection;
            // the vertical limit is inset by 4 units.
            if (Mathf.Abs(tempPos.y) > canvasRect.rect.height / 2)
            {
                if (tempPos.y > 0)
                {
                    targetPos.y = Mathf.Min(((canvasRect.rect.height - 4) / 2) * (tempPos.y / Mathf.Abs(tempPos.y)), ((canvasRect.rect.width / 2) / Mathf.Abs(tempPos.x)) * tempPos.y);
                }
                else
                {
                    targetPos.y = Mathf.Max(((canvasRect.rect.height - 4) / 2) * (tempPos.y / Mathf.Abs(tempPos.y)), ((canvasRect.rect.width / 2) / Mathf.Abs(tempPos.x)) * tempPos.y);
                }
                if (tempPos.x > 0)
                {
                    targetPos.x = Mathf.Min((canvasRect.rect.width / 2) * (tempPos.x / Mathf.Abs(tempPos.x)), ((canvasRect.rect.height / 2) / Mathf.Abs(tempPos.y)) * tempPos.x);
                }
                else
                {
                    targetPos.x = Mathf.Max((canvasRect.rect.width / 2) * (tempPos.x / Mathf.Abs(tempPos.x)), ((canvasRect.rect.height / 2) / Mathf.Abs(tempPos.y)) * tempPos.x);
                }
            }
            else
            {
                targetPos.y = ((canvasRect.rect.width / 2) / Mathf.Abs(tempPos.x)) * tempPos.y;
                targetPos.x = (canvasRect.rect.width / 2) * (tempPos.x / Mathf.Abs(tempPos.x));//正负
            }
        }
        else if (Mathf.Abs(tempPos.y) > canvasRect.rect.height / 2)
        {
            // Off only the top or bottom: y is pinned 2 units inside the edge and x is scaled by
            // the same ratio.
            targetPos.x = (((canvasRect.rect.height - 4) / 2) / Mathf.Abs(tempPos.y)) * tempPos.x;
            targetPos.y = ((canvasRect.rect.height - 4) / 2) * (tempPos.y / Mathf.Abs(tempPos.y));
        }

        if (targetPos.Equals(Vector3.zero) || !target.activeSelf)
        {
            Tip.gameObject.SetActive(false);
        }
        else
        {
            // The 0.8 factor pulls arrows inward from the canvas border.
            Tip.anchoredPosition3D = targetPos * 0.8f;
            Tip.gameObject.SetActive(true);
        }

    }
    public Vector3 GetCGameObjPosOnCanvas(Vector3 objpos, Vector2 offset, bool fitScreen)//屏幕空间坐标转换为画布空间坐标
    {
        Vector2 localpos = Vector2.zero;
        // Converts a screen point into canvas-local coordinates using the UI camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, objpos, uicam, out localpos);

        return localpos;
    }
    Vector3 tempPos;
    Vector3 targetPos;
    Vector3 temprotate;
    public RectTransform[] ArrayArrow;
    public RectTransform canvasRect;
    public float dis;
    Vector3 tempdis;
    /// <summary>
    /// Keys are tracked car transforms, and values are their arrow instances.
    /// </summary>
    public Dictionary<Transform, RectTransform> tips = new Dictionary<Transform, RectTransform>();//两个ui元素的位置同步，transform的位置经过camera到screenpoint得到
    public Transform multipleNameRoot;
    public GameObject arrorPrefab;
    public Camera gameCam;
    public Camera uicam;
    public Canvas canvas;

    public void ClearAll()
    {
        if (tips.Count <= 0)
        {
            return;
        }
        foreach (var item in tips)
        {
            Destroy(item.Value.gameObject);
        }
        tips.Clear();
    }

    public Text gameTipTxt;

    public GameObject leftTipImage;
    public GameObject rightTipImage;

    /// <summary>
    /// Each guide sets the hint text and shows exactly one of the two hint images.
    /// </summary>
    public void ChangeGuideToLeft()
    {
        gameTipTxt.text = "放开手指向左走";
        leftTipImage.SetActive(true);
        rightTipImage.SetActive(false);
    }

    public void ChangeGuideToRight()
    {
        gameTipTxt.text = "按住屏幕向右走";
        leftTipImage.SetActive(false);
        rightTipImage.SetActive(true);
    }

}
