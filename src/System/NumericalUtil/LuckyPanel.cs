/*
 * Shows and hides a plain panel by toggling its GameObject's active state, with the close button
 * wired to OnExit in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace System.NumericalUtil
{
    public class LuckyPanel : BasePanel
    {
        public Button closeBtn;
        private void Awake()
        {
            closeBtn.onClick.AddListener(CloseBtnClick);
        }

        private void CloseBtnClick()
        {
            OnExit();
        }

        public override void OnEnter()
        {
            gameObject.SetActive(true);
        }

        public override void OnExit()
        {
            gameObject.SetActive(false);

        }
    }
}
