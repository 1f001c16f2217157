/*
 * Shows the result of a challenge run and pays out its coin and diamond rewards. ChallengeEnd or
 * ChallengeSuccess opens the panel and fills the pending reward fields. The reward button then
 * pays them once, and the double button pays twice after a rewarded ad. Either payout closes this
 * panel and the game panel, reopens the main panel, resets the challenge scene's lighting and
 * weather, plays currency effects and saves. ChallengeSuccess also advances the level and paces
 * interstitial ads, using limits that Start reads from online parameters.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ClgResultPanel : BasePanel
{
    public Text coinTxt;
    public Text diamondTxt;
    public Text lengthTxt;

    public Button rewardBtn;
    public Button doubleBtn;

    /// <summary>
    /// Pending rewards, set when the panel opens and added to GameData by the reward or double
    /// button.
    /// </summary>
    decimal rewardDiamondNum;
    decimal rewardCoinNum;

    /// <summary>
    /// Defaults used until Start overwrites them from online parameters: the first level at which
    /// interstitials may show, and how many successes pass between them.
    /// </summary>
    int startLevel = 1;
    int interval = 3;

    /// <summary>
    /// Counts challenge successes since the last interstitial. It is not saved, so it restarts at
    /// zero with each new instance.
    /// </summary>
    int insertTimes;

    public Image hudongImg;
    public Button hudongBtn;
    public Button hudongCloseBtn;
    private void Awake()
    {
        rewardBtn.onClick.AddListener(RewardBtnClick);
        doubleBtn.onClick.AddListener(DoubleBtnClick);
        MrAdManager.Instance.hutuiImg = hudongImg;
        hudongBtn.onClick.AddListener(MrAdManager.Instance.ShowHuTui);
        hudongCloseBtn.onClick.AddListener(MrAdManager.Instance.CloseHuTui);

    }
    void CloseBtnClick()
    {
        OnExit();
    }
    public override void OnEnter()
    {
        transform.gameObject.SetActive(true);
        MrAdManager.Instance.ActiveHuTui();
        GameController.Instance.AdObjActive(doubleBtn.gameObject);
        MrAdManager.Instance.ShowBanner();
    }

    public override void OnExit()
    {
        transform.gameObject.SetActive(false);
        MrAdManager.Instance.CloseHuTui();
        MrAdManager.Instance.CloseBanner();
    }

    public override void UpdateCoin(double coin)
    {
        coinTxt.text = ((decimal)coin).FormatNum(2);
        diamondTxt.text = GameData.Instance.diamondsNum.FormatNum(2);
    }
    void RewardBtnClick()
    {
        OnExit();
        UIManager.Instance.GetPanel(PanelType.GamePanel).OnExit();
        UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
        ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).ShowMainPanel();
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
        EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
        EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
        SoundControl.Instance.StopWeatherBG();
        GameData.Instance.diamondsNum += rewardDiamondNum;
        GameData.Instance.coinNum += (double)rewardCoinNum;
        // A zero reward still runs the payout but plays no effect.
        if (rewardDiamondNum > 0)
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0f);

        if (rewardCoinNum > 0)
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero, 0f);

        GameData.Instance.SaveData();
    }
    void DoubleBtnClick()
    {
        // Everything, including closing the panel, waits for the ad callback. The payout is
        // doubled, so 5 pending diamonds add 10.
        MrAdManager.Instance.ShowIncent(() =>
        {

            OnExit();
            UIManager.Instance.GetPanel(PanelType.GamePanel).OnExit();
            UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).ShowMainPanel();
            SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
            EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
            EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
            SoundControl.Instance.StopWeatherBG();
            GameData.Instance.diamondsNum += rewardDiamondNum * 2;
            GameData.Instance.coinNum += (double)rewardCoinNum * 2;
            if (rewardDiamondNum > 0)
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0f);

            if (rewardCoinNum > 0)
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero, 0f);

            GameData.Instance.SaveData();
        });
    }

    public void ChallengeSuccess()
    {
        OnEnter();
        rewardDiamondNum = 0;
        rewardCoinNum = 0;

        // The diamond reward comes from the road table row for the current level; with no row it
        // stays 0.
        roadData rData = Table<roadData>.Find(GameData.Instance.currentLevelID);
        if (rData!=null)
        {
            rewardDiamondNum = rData.diamonds;
        }

        rewardBtn.gameObject.SetActive(true);
        GameController.Instance.AdObjActive(doubleBtn.gameObject);

        MrAdManager.LevelFinish("level" + GameData.Instance.currentLevelID.ToString());

        // The level ID stops advancing at 3000, so it never exceeds 3000.
        if (GameData.Instance.currentLevelID <3000)
        {
            GameData.Instance.currentLevelID++;
        }

        
        MrAdManager.Instance.EnableCommentPanel();


        // On the matched channel an interstitial shows every interval-th success once the already
        // advanced level has reached startLevel. For example, with interval 3, insertTimes goes 1,
        // 2, 3, and the third success shows the ad and resets the count. Other channels show one
        // every fourth success.
        if (TJApp.channel.Equals("oppo"))
        {
            insertTimes++;
            if (GameData.Instance.currentLevelID >= startLevel && insertTimes >= interval)
            {
                insertTimes = 0;
                MrAdManager.Instance.ShowInsert();
            }
        }
        else
        {
            insertTimes++;
            if (insertTimes >= 4)
            {
                insertTimes = 0;
                MrAdManager.Instance.ShowInsert();
            }
        }
    }


    private void Start()
    {
        OnLineArgs args = TJCfg.GetOnlineParam<OnLineArgs>();
        // int.Parse throws on a non-numeric value, leaving any field not yet assigned at its
        // default.
        startLevel = int.Parse(args.StartLevel);
        interval = int.Parse(args.Interval);
    }

    public void ChallengeEnd()
    {
        SoundControl.Instance.PlaySound("Lose01", 1f);
        OnEnter();
        rewardCoinNum = EndLessMapCreater.Instance.getCoin;
        rewardDiamondNum = EndLessMapCreater.Instance.getDiamond;
        coinTxt.text = rewardCoinNum.FormatNum(2);
        diamondTxt.text = rewardDiamondNum.FormatNum(2);
        // Copies the run's distance from the game panel into GameData before formatting and saving
        // it.
        GameData.Instance.roadLength = ((GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel)).roadLength;
        lengthTxt.text = GameData.Instance.roadLength.DistanceToString();
        GameData.Instance.SaveData();

        MrAdManager.Event("cha_end", "distance", lengthTxt.text);
    }
}
