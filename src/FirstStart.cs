/*
 * Shows the terms panel until the player accepts: a stored nonzero FirstStart flag hides it at
 * start, and accepting with the toggle on saves that flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstStart : MonoBehaviour
{
    public Toggle hasRead;
    void Start()
    {
        if (PlayerPrefs.GetInt("FirstStart", 0) != 0)
        {
            gameObject.SetActive(false);
        }
    }
    public void FirstStartGame()
    {
        if (hasRead.isOn)
        {
            gameObject.SetActive(false);
            PlayerPrefs.SetInt("FirstStart", 1);
        }
        else
        {
            // Without the toggle, the panel stays open and a tip is shown.
            TipManager.ins.ShowText("需要先同意用户协议和隐私政策");
        }
    }
    public void yhxy() //打开协议界面
    {
            VELMENEX.APP.Api.UserAgreement();//用户协议
    }

    public void yszc()//打开政策网页
    {
        VELMENEX.APP.Api.PrivacyPolicy();
    }
}
