/*
 * Runs a lottery wheel drawn as a vertical strip of reward cells. A spin costs 5 diamonds, or uses
 * one of three free plays after an ad. StartLottery resets the strip and hides the buttons. After
 * a short random delay, StopLottery picks a gift with a weighted roll and tweens the strip to that
 * cell. The popup that then opens grants the gift through GetReward when it is dismissed and
 * restores the buttons. Used free plays come back together when a stored deadline, set eight hours
 * ahead, passes. SyncCount and SyncRestoreTime keep the labels current through a one-second timer
 * named "LotteryPanelTime".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace System.NumericalUtil
{
    public class LotteryPanel : BasePanel
    {
        public Transform nativeAdTrans;
        public Button rewardBtn;
        public Button doubleBtn;
        public Button closeBtn;

        public Button openDescBtn;
        public Button closeDescBtn;
        public Button getReward;
        public UnityEngine.UI.Text freeCount;
        public UnityEngine.UI.Text freeTime;

        MainPanel mainPanel;
        public RectTransform rewardImg;
        CanvasGroup CG;
        public Transform panelRoot;
        bool Closing;

        CanvasGroup DescCG;
        public Transform DescpanelRoot;
        public GameObject descPanel;
        bool DescClosing;

        CanvasGroup getrewardCG;
        public Transform getrewardpanelRoot;
        public GameObject getrewardPanel;
        public GameObject[] rewards;
        bool getrewardClosing;

        public RotateSelfPro rotateSelfPro;




        private void Awake()
        {
            closeBtn.onClick.AddListener(CloseBtnClick);
            rewardBtn.onClick.AddListener(RewardBtnClick);
            doubleBtn.onClick.AddListener(DoubleBtnClick);
            openDescBtn.onClick.AddListener(DescOnEnter);
            closeDescBtn.onClick.AddListener(DescOnExit);
            getReward.onClick.AddListener(getrewardOnExit);

        }
        /// <summary>
        /// 转盘礼物模式
        /// </summary>
        public enum LotteryGift
        {
            none = -1,
            oneDayCoin = 0,
            CarX4,
            SpeedUpX5,
            forHoursCoin,
            diamond20,
            SpeedUpX2,

        }
        /// <summary>
        /// These give the strip's resting anchored Y, the height of one cell, and the number of
        /// cells in one full loop. moveTime is the base spin length in seconds.
        /// </summary>
        float startPosY = 2430;
        float gridHigh = 270;
        int gridNum = 12;
        float moveTime = 2;
        LotteryGift lotteryGift;
        /// <summary>
        /// Resets Closing and the buttons each time the panel is shown, and fetches mainPanel,
        /// which OnExit and GetReward use.
        /// </summary>
        private void OnEnable()
        {
            Closing = false;
            rewardBtn.gameObject.SetActive(true);
            doubleBtn.gameObject.SetActive(true);
            openDescBtn.gameObject.SetActive(true);
            descPanel.SetActive(false);
            getrewardPanel.SetActive(false);
            mainPanel = UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel;

            RecoverPosY();
            GameController.Instance.OPPONativeAdObj(nativeAdTrans.gameObject);
        }

        private void RecoverPosY()
        {
            rewardImg.anchoredPosition = new Vector2(rewardImg.anchoredPosition.x, startPosY);
        }

        private void CloseBtnClick()
        {
            SoundControl.Instance.PlaySoundUI("umenucl01");
            OnExit();
        }

        public override void OnEnter()
        {
            gameObject.SetActive(true);

            SyncCount();
            GameController.Instance.AdObjActive(doubleBtn.gameObject);
        }
        /// <summary>
        /// At a full count of 3, the fixed eight-hour text is shown and no timer starts. Otherwise
        /// any timer with this name is destroyed, the countdown is refreshed once immediately, and
        /// a repeating one-second timer is added.
        /// </summary>
        public void SyncCount()
        {
            freeCount.text = UtilTools.StringBuilder("免费次数：", GameData.Instance.freeLotteryCount, "/3");
            if (GameData.Instance.freeLotteryCount == 3)
            {
                freeTime.text = "恢复时间：08：00：00";
            }
            else
            {
                TimerManager.Destroy("LotteryPanelTime");
                SyncRestoreTime();
                TimerManager.AddTimerRepeat("LotteryPanelTime", 1f, SyncRestoreTime);
            }
        }
        /// <summary>
        /// restorefreeTime holds DateTime ticks. If it is empty while plays are used, the deadline
        /// is set to now plus eight hours. Once the deadline passes, the count returns to 3 in one
        /// step, the deadline is cleared, data is saved and the timer stops. Before that, roughly
        /// 28800 seconds just after setting, the remaining whole seconds are formatted.
        /// </summary>
        public void SyncRestoreTime(object[] args = null)
        {
            if (string.IsNullOrEmpty(GameData.Instance.restorefreeTime))
            {
                if (GameData.Instance.freeLotteryCount != 3)
                {
                    GameData.Instance.restorefreeTime = DateTime.Now.AddHours(8).Ticks.ToString();
                }
                else
                {
                    freeTime.text = "恢复时间：08：00：00";
                    freeCount.text = UtilTools.StringBuilder("免费次数：", GameData.Instance.freeLotteryCount, "/3");
                    return;
                }
            }
            string strTime = GameData.Instance.restorefreeTime;
            long time = UtilTools.LongParse(strTime); //将string 转化为 long
            DateTime restoreTime = new DateTime(time);

            if ((restoreTime - DateTime.Now).TotalSeconds <= 0)
            {
                GameData.Instance.freeLotteryCount = 3;
                RedPointManager.Instance.SyncPointState(RedPointManager.PointType.freeLottery);
                freeCount.text = UtilTools.StringBuilder("免费次数：", GameData.Instance.freeLotteryCount, "/3");
                GameData.Instance.restorefreeTime = string.Empty;
                freeTime.text = "恢复时间：08：00：00";
                GameData.Instance.SaveData();
                TimerManager.Destroy("LotteryPanelTime");
                return;
            }
            freeTime.text = UtilTools.StringBuilder("恢复时间：", UtilTools.TimeFormatWithoutHour((int)(restoreTime - DateTime.Now).TotalSeconds));
        }
        /// <summary>
        /// 抽奖盘离开
        /// </summary>
        public override void OnExit()
        {
            // Closing also blocks both spin buttons until OnEnable resets it. mainPanel rechecks
            // its award root before this panel deactivates and the countdown timer stops.
            if (Closing)
            {
                return;
            }
            Closing = true;
            mainPanel.CheckShowAwardRoot();
            gameObject.SetActive(false);
            TimerManager.Destroy("LotteryPanelTime");
        }
        /// <summary>
        /// 描述系统进入
        /// </summary>
        public void DescOnEnter()
        {
            descPanel.SetActive(true);
            DescpanelRoot.localScale = Vector3.zero;
            // DescCG is assigned only here, so DescOnExit relies on DescOnEnter having run first.
            DescCG = descPanel.GetOrAddComponent<CanvasGroup>();
            DescCG.DOKill();
            DescCG.alpha = 0;
            DescCG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
            DescpanelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
            DescClosing = false;
        }

        public void DescOnExit()
        {
            // Clicks during the 0.2 s close are ignored; DescClosing clears when the scale-down
            // completes.
            if (DescClosing)
            {
                return;
            }
            DescClosing = true;
            DescCG.DOKill();
            DescCG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
            DescpanelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
            {
                descPanel.SetActive(false);
                DescClosing = false;
            });
        }
        /// <summary>
        /// 获取奖励进入
        /// </summary>
        public void getrewardOnEnter()
        {
            getrewardPanel.SetActive(true);
            getrewardpanelRoot.localScale = Vector3.zero;
            getrewardCG = getrewardPanel.GetOrAddComponent<CanvasGroup>();
            getrewardCG.DOKill();
            getrewardCG.alpha = 0;
            getrewardCG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
            getrewardpanelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
            getrewardClosing = false;
            // Only the rewards entry whose index matches the gift's numeric value stays active.
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i].SetActive((int)lotteryGift == i);
            }

        }
        /// <summary>
        /// 获取奖励离开
        /// </summary>
        public void getrewardOnExit()
        {
            // The gift is granted when the popup is dismissed, not when the wheel stops. The guard
            // is set right after GetReward, so a second click during the fade grants nothing.
            if (getrewardClosing)
            {
                return;
            }
            GetReward();
            getrewardClosing = true;
            getrewardCG.DOKill();
            getrewardCG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
            getrewardpanelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
            {
                getrewardPanel.SetActive(false);
                getrewardClosing = false;
            });
        }

        /// <summary>
        /// 消耗钻石开始抽奖
        /// </summary>
        private void RewardBtnClick()
        {
            if (Closing)
            {
                return;
            }
            // With fewer than 5 diamonds a tip is shown and nothing is spent.
            if (GameData.Instance.diamondsNum < 5)
            {
                TipManager.ins.ShowText("钻石不足");
                return;
            }
            GameData.Instance.diamondsNum -= 5;
            SoundControl.Instance.PlaySoundUI("GetAward");
            StartLottery();
            MrAdManager.Event("diaturnz");
        }

        private void DoubleBtnClick()
        {
            if (Closing)
            {
                return;
            }
            // A free play needs a positive count. The count drops only inside the ShowIncent
            // callback, and SyncCount then starts the restore countdown.
            if (GameData.Instance.freeLotteryCount <= 0)
            {
                TipManager.ins.ShowText("免费次数不足");
                return;
            }
            MrAdManager.Instance.ShowIncent(() =>
            {
                GameData.Instance.freeLotteryCount--;
                RedPointManager.Instance.SyncPointState(RedPointManager.PointType.freeLottery);
                SyncCount();
                SoundControl.Instance.PlaySoundUI("GetAward");
                StartLottery();
                MrAdManager.Event("advturnz");
            });
        }
        /// <summary>
        /// 转盘开始转动
        /// </summary>
        public void StartLottery()
        {
            // Hiding every button prevents a second spin or a close until GetReward shows them
            // again. StopLottery runs after a random 0.2 to 0.5 s delay.
            RecoverPosY();
            rewardBtn.gameObject.SetActive(false);
            doubleBtn.gameObject.SetActive(false);
            closeBtn.gameObject.SetActive(false);
            openDescBtn.gameObject.SetActive(false);
            TimerManager.AddDelayTimer("WaitStopLottery", UnityEngine.Random.Range(0.2f, 0.5f), (object[] args) => { StopLottery(); });
        }

        /// <summary>
        /// 转盘停在哪个格子
        /// </summary>
        public void StopLottery()
        {
            // The integer Random.Range excludes 100, so every roll hits one branch: 1% oneDayCoin,
            // 35% CarX4, 30% SpeedUpX5, 2% forHoursCoin, 2% diamond20, 30% SpeedUpX2.
            int randNum = UnityEngine.Random.Range(0, 100);

            if (randNum >= 0 && randNum < 1)
            {
                lotteryGift = LotteryGift.oneDayCoin;
            }
            else if (randNum >= 1 && randNum < 36)
            {
                lotteryGift = LotteryGift.CarX4;
            }
            else if (randNum >= 36 && randNum < 66)
            {
                lotteryGift = LotteryGift.SpeedUpX5;
            }
            else if (randNum >= 66 && randNum < 68)
            {
                lotteryGift = LotteryGift.forHoursCoin;
            }
            else if (randNum >= 68 && randNum < 70)
            {
                lotteryGift = LotteryGift.diamond20;
            }
            else if (randNum >= 70 && randNum < 100)
            {
                lotteryGift = LotteryGift.SpeedUpX2;
            }

            // The strip moves one 12-cell loop plus the gift's index, and the duration grows by
            // 2/12 s per index. Example: CarX4 (1) gives moveY 270 * 13 = 3510, a target Y of 2430
            // - 3510 = -1080, and about 2.17 s. oneDayCoin lands at -810 after 2 s.
            float moveY = gridHigh * (int)(gridNum + lotteryGift);
            rewardImg.DOAnchorPosY(-moveY + startPosY, moveTime + moveTime / gridNum * (int)lotteryGift).SetUpdate(true).OnComplete(() =>
            {
                getrewardOnEnter();
                SoundControl.Instance.PlaySoundUI("GetAward");
            });
        }
        /// <summary>
        /// 根据停的位置奖励不同的礼物
        /// </summary>
        private void GetReward()
        {
            // Coin gifts add the value from SlotPanel.UpdateOutccputSpeed times 86400 (24*60*60)
            // or 14400 (4*60*60). For example, a value of 10 adds 864000 or 144000 coins.
            SoundControl.Instance.PlaySoundUI("GetAward");
            switch (lotteryGift)
            {
                case LotteryGift.oneDayCoin:
                    double speed = (double)SlotPanel.Instance.UpdateOutccputSpeed();
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero);
                    GameData.Instance.coinNum += speed * 24 * 60 * 60;
                    break;
                case LotteryGift.CarX4:
                    GameController.Instance.AddFreeCar(4, 4);
                    break;
                case LotteryGift.SpeedUpX5: GameController.Instance.Addup5SpeedTime(); break;
                case LotteryGift.forHoursCoin:
                    double speed4Hour = (double)SlotPanel.Instance.UpdateOutccputSpeed();
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero);
                    GameData.Instance.coinNum += speed4Hour * 4 * 60 * 60;
                    break;
                case LotteryGift.diamond20:
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 20, Vector3.zero);
                    GameData.Instance.diamondsNum += 20;

                    MrAdManager.Event("dia_get", "fromturn", 20.ToString());

                    break;
                case LotteryGift.SpeedUpX2: GameController.Instance.AddupSpeedTime(); break;
            }
            // Passes the gift to mainPanel and shows the buttons again, the ad-backed one through
            // AdObjActive.
            mainPanel.lotteryGift = lotteryGift;
            rewardBtn.gameObject.SetActive(true);
            GameController.Instance.AdObjActive(doubleBtn.gameObject);
            openDescBtn.gameObject.SetActive(true);
            closeBtn.gameObject.SetActive(true);
        }


    }
}
