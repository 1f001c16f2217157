/*
 * Sound and music switches. The toggles take GameData.SoundOpen/MusicOpen when the panel is
 * created (only this panel changes them afterwards). A change writes the setting and saves it;
 * the music switch also stops the background music or starts the garage tune again, since the
 * panel opens from the garage only. SoundControl reads both settings before playing anything.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : BasePanel
{
    public Transform panelRoot;
    public Toggle soundToggle;
    public Toggle musicToggle;
    public Button closeBtn;

    CanvasGroup CG;

    private void Awake()
    {
        soundToggle.isOn = GameData.SoundOpen != (int)GameData.OpenOrClose.Close;
        musicToggle.isOn = GameData.MusicOpen != (int)GameData.OpenOrClose.Close;
        soundToggle.onValueChanged.AddListener(SoundToggleChanged);
        musicToggle.onValueChanged.AddListener(MusicToggleChanged);
        closeBtn.onClick.AddListener(CloseBtnClick);
    }

    void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
        OnExit();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
    }

    public override void OnExit()
    {
        CG.DOKill();
        CG.DOFade(0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    void SoundToggleChanged(bool isOn)
    {
        GameData.SoundOpen = (int)(isOn ? GameData.OpenOrClose.Open : GameData.OpenOrClose.Close);
        GameData.Instance.SaveData();
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
    }

    void MusicToggleChanged(bool isOn)
    {
        GameData.MusicOpen = (int)(isOn ? GameData.OpenOrClose.Open : GameData.OpenOrClose.Close);
        GameData.Instance.SaveData();
        if (isOn)
        {
            SoundControl.Instance.PlaySoundBG("bensound-dance");
        }
        else
        {
            SoundControl.Instance.StopBG();
        }
    }
}
