/*
 * Flies a handful of currency icons from a screen point to a counter, then refreshes the counter's
 * text once they land. The static PlayEffect picks the coin or diamond instance held by the main
 * panel and hands the call to _PlayEffect. _PlayEffect spawns up to ten icons under EffectRoot and
 * moves them with staggered DOTween tweens. The label is written from GameData either at once,
 * when no icon is spawned, or when the last icon arrives, so the shown total does not jump ahead
 * of the animation. NumToString shortens large totals with k, m, b and t suffixes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyEffect : MonoBehaviour
{
    public enum CurrencyType
    {
        coin,
        diamond,
    }

    /// <summary>
    /// Label that SyncCoin rewrites with the formatted total of whichever currency this instance
    /// shows.
    /// </summary>
    public Text coinText;
    /// <summary>
    /// Template cloned for each flying icon; each clone is activated after cloning, so the template
    /// itself may stay inactive in the scene.
    /// </summary>
    public GameObject coinPrefab;
    public CurrencyType currencyType;
    public Transform targetPos;
    public Transform EffectRoot;

    /// <summary>
    /// Both branches fetch the main panel the same way and differ only in which of its two effect
    /// components receives the call.
    /// </summary>
    public static void PlayEffect(CurrencyType _currencyType,int _coinCount,Vector3 startPos,float delayTime = 0)
    {
        if (_currencyType == CurrencyType.coin)
        {
            MainPanel mp = UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel;
            mp.coinCurrencyEffect._PlayEffect(_currencyType, _coinCount, startPos,delayTime);
	    }

        if (_currencyType == CurrencyType.diamond)
        {
            MainPanel mp = UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel;
            mp.diamondCurrencyEffect._PlayEffect(_currencyType, _coinCount, startPos,delayTime);
        }
    }

    void SyncCoin()
    {
        if (currencyType == CurrencyType.coin)
        {
            coinText.text = NumToString(GameData.Instance.coinNum);
        }
        if (currencyType == CurrencyType.diamond)
        {
            coinText.text = NumToString(GameData.Instance.diamondsNum);
        }
    }

    public void _PlayEffect(CurrencyType _currencyType, int _coinCount, Vector3 startPos,float delayTime)
    {
        currencyType = _currencyType;
        int count = 0;
        if (_currencyType == CurrencyType.coin)
        {
            // Coins spawn one icon per three units, truncated: 50 coins gives 16, which the cap
            // below cuts to 10, and 2 coins gives 0. Diamonds spawn one icon per unit.
            count = (int) (_coinCount /3f);  
        }
        else
        {
            count = _coinCount;
        }

        if (count > 10)
        {
            count = 10;
        }
        // Too few coins for one to fly: the label is set at once.
        if (count == 0)
        {
            SyncCoin();
        }

        //防止加完总数，动画还没播完
        int tempCount = 0;

        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(coinPrefab);
            go.gameObject.SetActive(true);
            // Passing false keeps the prefab's local layout under the root; the world position is
            // then set directly to startPos.
            go.transform.SetParent(EffectRoot,false);
            go.transform.position = startPos;
            // Icon i waits 0.1*i plus delayTime seconds, then flies for 0.3 seconds; with three
            // icons and no delay they land at 0.3, 0.4 and 0.5 seconds.
            go.GetComponent<RectTransform>().DOMove(targetPos.position, 0.3f).OnComplete(() =>
            {
                float duration = Random.Range(0.4f, 0.8f);
                go.transform.DOScale(0.5f, duration).OnComplete(() =>
                {
                    Destroy(go);
                });

                // tempCount is one variable shared by every icon's callback, so only the last
                // arrival reaches count and triggers the single label refresh, while its own
                // shrink tween is still running.
                tempCount++;
                if (tempCount == count)
                {
                    SyncCoin();
                }
            }).SetDelay(0.1f * i + delayTime);
        }
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    string NumToString(decimal num)
    {
        string outStr = string.Empty;
        
        // Each band divides by its lower bound and keeps two decimals, so 1234567 gives "1.23m".
        // The L suffix makes the trillion bounds long arithmetic, so they do not overflow int.
        // Anything at or above 1e15 is shown as "999.00t".
        if (num < 1000)
        {
            outStr = num.ToString("f0");
        }
        else if (num < 1000 * 1000)
        {
            outStr = (num / 1000).ToString("f2") + "k";
        }
        else if (num < 1000 * 1000 * 1000)
        {
            outStr = (num / (1000 * 1000)).ToString("f2") + "m";
        }
        else if (num < 1000 * 1000 * 1000 * 1000L)
        {
            outStr = (num / (1000 * 1000 * 1000)).ToString("f2") + "b";
        }
        else if (num < 1000 * 1000 * 1000 * 1000L * 1000)
        {
            outStr = (num / (1000 * 1000 * 1000 * 1000L)).ToString("f2") + "t";
        }
        else
        {
            outStr = 999.ToString("f2") + "t";
        }
        return outStr;
    }

    string NumToString(double num)
    {
        string outStr = string.Empty;

        if (num < 1000)
        {
            outStr = num.ToString("f0");
        }
        else if (num < 1000 * 1000)
        {
            outStr = (num / 1000).ToString("f2") + "k";
        }
        else if (num < 1000 * 1000 * 1000)
        {
            outStr = (num / (1000 * 1000)).ToString("f2") + "m";
        }
        else if (num < 1000 * 1000 * 1000 * 1000L)
        {
            outStr = (num / (1000 * 1000 * 1000)).ToString("f2") + "b";
        }
        else if (num < 1000 * 1000 * 1000 * 1000L * 1000)
        {
            outStr = (num / (1000 * 1000 * 1000 * 1000L)).ToString("f2") + "t";
        }
        else
        {
            outStr = 999.ToString("f2") + "t";
        }
        return outStr;
    }
}
