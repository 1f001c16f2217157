/*
 * Shows merge hints to players of user level 30 or below while GameController.isGuide is 1. After
 * 5 seconds without a hint it checks the slots. It loops a hand between two matching slots, shows
 * the quick-buy hint when a slot is empty, or otherwise moves the hand from the lowest car's slot
 * to the trash. Any mouse release resets the timer, kills the loop and hides both hints.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class GuideCompos : MonoBehaviour
{
    /// <summary>
    /// 合成指示箭头
    /// </summary>
    public Transform composHand;
    /// <summary>
    /// 快速购买指示箭头
    /// </summary>
    public GameObject quickBuy;

    /// <summary>
    /// 是否开始指引
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// 引导计时器
    /// </summary>
    private float timer;
    /// <summary>
    /// 相同槽列表
    /// </summary>
    private List<Slot> composList;
    private Tweener handTweener;

    Sequence sequence;

    private void Start()
    {

    }

    private void Update()
    {
        // The timer only advances while no hint is playing. isPlaying is cleared only by a mouse
        // release, so a hint stays up until the player touches the screen.
        if (GameData.Instance.currentUserLevel <= 30 && !isPlaying)
        {
            if (GameController.Instance.isGuide != 1)
                return;
            timer += Time.deltaTime;
            if (timer >= 5)
            {
                timer = 0;
                CheckSameSlot();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            timer = 0;
            if (sequence != null)
                sequence.Kill();
            isPlaying = false;
            composHand.gameObject.SetActive(false);
            quickBuy.SetActive(false);
        }
    }

    /// <summary>
    /// 检测相同槽
    /// </summary>
    private void CheckSameSlot()
    {
        composList = SlotPanel.Instance.FindSameSlot();
        // Two matching slots are needed to draw a move, and the first two in the returned list are
        // used.
        if (composList.Count > 1)
        {
            PlayComposAnim(composList[0].transform.position, composList[1].transform.position);
        }
        else if (SlotPanel.Instance.IsHaveEmptySlot())
        {
            PlayQuickAnim();
        }
        else
        {
            PlayDestroyCarAnim();
        }
    }

    /// <summary>
    /// 执行合成动画
    /// </summary>
    private void PlayComposAnim(Vector3 startPos, Vector3 endPos)
    {
        isPlaying = true;
        if (!composHand.gameObject.activeInHierarchy)
        {
            composHand.gameObject.SetActive(true);
        }
        composHand.position = startPos;

        // The hand moves for 1 s, pauses 0.5 s and restarts forever (-1 loops), so the sequence
        // must be killed on release.
        sequence = DOTween.Sequence();
        sequence.Append(composHand.DOMove(endPos, 1).SetEase(Ease.InOutQuart));
        sequence.AppendInterval(0.5f);
        sequence.SetLoops(-1, LoopType.Restart);

        quickBuy.SetActive(false);
    }

    /// <summary>
    /// 执行快速购买动画
    /// </summary>
    private void PlayQuickAnim()
    {
        if (sequence != null)
            sequence.Kill();
        isPlaying = true;
        composHand.gameObject.SetActive(false);
        quickBuy.SetActive(true);
    }

    /// <summary>
    /// 执行自动回收汽车动画
    /// </summary>
    private void PlayDestroyCarAnim()
    {
        // Reuses the merge animation, with the lowest car's slot as the start and the trash object
        // as the end.
        PlayComposAnim(SlotPanel.Instance.FindMinCarSlot().transform.position, SlotPanel.Instance.trashObj.transform.position);
    }
}
