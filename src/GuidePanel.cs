/*
 * Runs the first-level tutorial: the intro animations, the play buttons that start the map, and a
 * left/right control hint that freezes time until the player gives the expected press or release.
 * ChangeGuideToLeft and ChangeGuideToRight switch the expected direction. GuideCount counts
 * GamePlayBtnClick calls, and the freezing hints need it above 1, so they start from the second
 * run. GameFail hides the triggers, reopens the panel and replays the second animation, and the
 * start button returns 2.5 s later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class GuidePanel : MonoBehaviour
{
    public CanvasGroup Cg;
    public Image img;

    public Animation anim;

    public Button playBtn;

    public GameObject[] anim1Objs;
    public GameObject[] anim2Objs;

    public GameObject[] guideTriggers;

    public GameObject guideImageLeft;
    public GameObject guideImageRight;

    public Text gameTipTxt;

    private bool isGameStart;
    private bool isMouseDown;

    public int GuideCount;

    public enum GuideState
    {
        Left,
        Right
    }
    public GuideState guideState;

    private void Start()
    {
    }

    private void Update()
    {
        // Hint input is handled only on level ID 1.
        if (GameData.Instance.currentLevelID == 1)
        {
            if (Input.GetMouseButtonDown(0) && isGameStart)
            {
                isMouseDown = true;
                // In Right state, a press answers the frozen hint: time resumes and both hint
                // images hide.
                if (Time.timeScale < 0.1f && guideState == GuideState.Right)
                {
                    Time.timeScale = 1;
                    gameTipTxt.transform.DOKill();

                    guideImageLeft.SetActive(false);
                    guideImageRight.SetActive(false);
                }

                // In Left state, a press while time is running pauses time and pulses the tip text
                // to 1.2x every 0.5 s. The 0.1 and 0.9 thresholds tell paused from running.
                // SetUpdate(true) runs the tween on unscaled time, so it keeps animating while
                // timeScale is 0.
                if (guideState == GuideState.Left && Time.timeScale > 0.9f && GuideCount > 1)
                {
                    guideImageLeft.SetActive(true);
                    guideImageRight.SetActive(false);

                    Time.timeScale = 0;

                    gameTipTxt.transform.DOKill();
                    gameTipTxt.transform.localScale = Vector3.one;
                    gameTipTxt.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetLoops(-1).SetUpdate(true);
                }
            }
            // A release mirrors the press logic with the states swapped. It resumes a frozen Left
            // hint and freezes time for the Right hint.
            if (Input.GetMouseButtonUp(0) && isGameStart)
            {
                isMouseDown = false;
                if (Time.timeScale < 0.1f && guideState == GuideState.Left)
                {
                    Time.timeScale = 1;
                    gameTipTxt.transform.DOKill();

                    guideImageLeft.SetActive(false);
                    guideImageRight.SetActive(false);
                }

                if (guideState == GuideState.Right && Time.timeScale > 0.9f && GuideCount > 1)
                {
                    guideImageLeft.SetActive(false);
                    guideImageRight.SetActive(true);

                    Time.timeScale = 0;

                    gameTipTxt.transform.DOKill();
                    gameTipTxt.transform.localScale = Vector3.one;
                    gameTipTxt.transform.DOScale(Vector3.one * 1.2f, 0.5f).SetLoops(-1).SetUpdate(true);
                }
            }
        }
    }

    public void FirstGuideAnim()
    {
        this.gameObject.SetActive(true);
        // Makes the panel fully visible and blocking input before the first animation plays.
        Cg.alpha = 1;
        Cg.blocksRaycasts = true;
        anim.Play("GuideAnim1");
    }

    public void PlayBtnClick()
    {
        // Turns off hint input before starting the map. It hides the main panel and music, and
        // hides the start button (anim2Objs[3]) until ActiveStartBtn shows it again.
        isGameStart = false;
        isMouseDown = false;
        //进入刷地图流程
        GameController.Instance.mapCreater.StarGame();

        MainPanel mainPanel = (MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel);
        mainPanel.HideMainPanel();
        SoundControl.Instance.StopBG();

        anim2Objs[3].SetActive(false);
        anim.Play("GuideAnim2");

        StartCoroutine(ActiveStartBtn());
    }

    private IEnumerator ActiveStartBtn()
    {
        // WaitForSeconds runs on scaled time, so this wait does not advance while timeScale is 0.
        yield return new WaitForSeconds(2.5f);
        anim2Objs[3].SetActive(true);
    }

    public void GamePlayBtnClick()
    {
        // Hides every intro object, clears the tip, enters the game panel, starts the map and
        // enables the hint triggers.
        anim.Stop("GuideAnim2");
        for (int i = 0; i < anim1Objs.Length; i++)
        {
            anim1Objs[i].SetActive(false);
        }
        for (int i = 0; i < anim2Objs.Length; i++)
        {
            anim2Objs[i].SetActive(false);
        }

        gameTipTxt.text = string.Empty;
        gameTipTxt.gameObject.SetActive(true);
        img.enabled = false;
        UIManager.Instance.GetPanel(PanelType.GamePanel).OnEnter();
        GameController.Instance.mapCreater.StarGame();

        StartGuide();
        for (int i = 0; i < guideTriggers.Length; i++)
        {
            guideTriggers[i].gameObject.SetActive(true);
        }

        // Incremented after StartGuide. The first click lets StartGuide see 0 and leaves 1, and
        // only the third click lets StartGuide see 2 and show the left image.
        GuideCount++;
    }

    public void GameFail()
    {
        // Disables the triggers and hint input first, then resets the panel to its animation-2
        // state for a retry. It passes "level" plus the level ID to MrAdManager.LevelFail.
        for (int i = 0; i < guideTriggers.Length; i++)
        {
            guideTriggers[i].gameObject.SetActive(false);
        }

        isGameStart = false;
        isMouseDown = false;

        this.gameObject.SetActive(true);
        for (int i = 0; i < anim1Objs.Length; i++)
        {
            anim1Objs[i].SetActive(false);
        }
        for (int i = 0; i < anim2Objs.Length; i++)
        {
            anim2Objs[i].SetActive(false);
        }

        gameTipTxt.text = string.Empty;
        UIManager.Instance.GetPanel(PanelType.GamePanel).OnExit();
        Cg.alpha = 1;
        Cg.blocksRaycasts = true;
        img.enabled = true;
        anim.Play("GuideAnim2");

        StartCoroutine(ActiveStartBtn());

		MrAdManager.LevelFail("level"+GameData.Instance.currentLevelID);

        guideImageLeft.SetActive(false);
        guideImageRight.SetActive(false);
    }

    public void GameSuccess()
    {
        gameTipTxt.gameObject.SetActive(false);
    }

    public void StartGuide()
    {
        // Starts in Left state with the release-to-go-left tip. DOKill and the scale reset stop
        // any pulse left from an earlier hint.
        guideState = GuideState.Left;
        gameTipTxt.transform.DOKill();
        gameTipTxt.transform.localScale = Vector3.one;
        gameTipTxt.text = "放开手指向左走";
        // Enables the press and release handling in Update.
        isGameStart = true;
        if (GuideCount > 1)
        {
            guideImageLeft.gameObject.SetActive(true);
        }
    }

    public void ChangeGuideToLeft()
    {
        guideState = GuideState.Left;
        gameTipTxt.transform.DOKill();
        gameTipTxt.transform.localScale = Vector3.one;
        gameTipTxt.text = "放开手指向左走";
        if (GuideCount > 1)
        {
            // From the second run on, time freezes at once with the left image shown, and a
            // release in Update resumes it.
            Time.timeScale = 0;
            guideImageLeft.SetActive(true);
            guideImageRight.SetActive(false);
        }
    }

    public void ChangeGuideToRight()
    {
        guideState = GuideState.Right;
        gameTipTxt.transform.DOKill();
        gameTipTxt.transform.localScale = Vector3.one;
        gameTipTxt.text = "按住屏幕向右走";
        if (GuideCount > 1)
        {
            // Mirror of ChangeGuideToLeft: time freezes with the right image shown, and a press in
            // Update resumes it.
            Time.timeScale = 0;
            guideImageLeft.SetActive(false);
            guideImageRight.SetActive(true);
        }
    }
}
