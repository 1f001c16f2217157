/*
 * Shows the triple-reward button on the main panel one second after start, once the player has
 * reached level 3. The level is read through a lazily cached GameData.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class NewAdPlanManager : MonoBehaviour
{
    private GameController gameController;
    public GameController GameContrl
    {
        get
        {
            // Both properties search for the object named "Scripts" only on first use, then cache
            // the component.
            if (gameController == null)
            {
                gameController = GameObject.Find("Scripts").GetComponent<GameController>();
            }
            return gameController;
        }
    }
    private GameData gameDt;
    public GameData GameDt
    {
        get
        {
            if (gameDt == null)
            {
                gameDt = GameObject.Find("Scripts").GetComponent<GameData>();
            }
            return gameDt;
        }
    }
    void Start()
    {
        // The one-second delay runs through TimerManager under the key "waitCheckOffline".
        TimerManager.AddDelayTimer("waitCheckOffline", 1f, (args) =>
        {
            OpenThreeReward();
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void OpenThreeReward()
    {
        // 从3开始开启三倍领取
        if (GameDt.currentUserLevel>=3)
        {
            MainPanel mainPanel = UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel;
            mainPanel.ActiveThreeRewardBtn();
        }
    }
}
