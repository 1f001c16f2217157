/*
 * Keeps the input field, the saved name and GameController.Instance.playName in step. Submit
 * rejects an empty name or one containing a banned word with a tip, then restores the saved name.
 * An accepted name is saved, copied to the controller and followed by
 * MrAdManager.Instance.ShowInsert. RandomName does the same with one pool name.
 */
using Cinemachine.Utility;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 名字生成器
/// </summary>
public class NamePanel:MonoBehaviour {
    public InputField inputField;
    public void Start() {
        inputField.text = NameCreater.GetPlayerName();
        Debug.Log("-----------------------------------" + inputField.text);
        GameController.Instance.playName = inputField.text;
    }
    public void Submit() {
        if(string.IsNullOrEmpty(inputField.text)) {
            TipManager.ins.ShowText("名字不能为空");
            inputField.text = NameCreater.GetPlayerName();
            GameController.Instance.playName = inputField.text;
            return;
        }
        if(!string.IsNullOrEmpty(inputField.text)) {
            if(NameCreater.CheckInSensitiveList(inputField.text)) {
                TipManager.ins.ShowText("名字包含敏感词汇");
                inputField.text = NameCreater.GetPlayerName();
                GameController.Instance.playName = inputField.text;
                return;
            }
            NameCreater.SetPlayerName(inputField.text);
            GameController.Instance.playName = inputField.text;
            MrAdManager.Instance.ShowInsert();
        }
    }
    public void RandomName() {
        // GetName(1, 0) draws one pool name and generates none, so the pool must not be empty.
        // This name goes straight to PlayerPrefs without passing through CheckInSensitiveList.
        var name = NameCreater.GetName(1,0)[0];
        inputField.text = name;
        NameCreater.SetPlayerName(name);
        GameController.Instance.playName = inputField.text;
        MrAdManager.Instance.ShowInsert();
    }
}
