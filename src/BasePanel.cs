/*
 * Base class for the UI panels: every virtual hook (enter, exit, refresh, coin update, show, hide)
 * does nothing, so subclasses override only the ones they need.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{

    /// <summary>
    /// 进入面板
    /// </summary>
    public virtual void OnEnter()
    {

    }
    /// <summary>
    /// 退出
    /// </summary>
    public virtual void OnExit()
    {

    }

    /// <summary>
    /// 更新
    /// </summary>
    public virtual void UpdatePanel()
    {

    }

    /// <summary>
    /// 更新金币
    /// </summary>
    /// <param name="coin"></param>
    public virtual void UpdateCoin(double coin)
    {
    }

    public virtual void ShowPanel()
    {
    }

    public virtual void HidePanel()
    {
    }
}
