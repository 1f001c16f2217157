/*
 * Relays a guide step to the left or right hint, shown either on the game panel found through
 * UIManager or on an assigned GuidePanel.
 */
using UnityEngine;

public class GuideTrigger : MonoBehaviour
{
    public GuidePanel guidePanel;
    public bool ChangeRight;
    public bool isGamePanelGuide;
    public void CheckGuide()
    {
        // The trigger hides itself first, so each one fires once until it is reactivated.
        this.gameObject.SetActive(false);
        if (isGamePanelGuide)
        {
            if (ChangeRight)
            {
                (UIManager.Instance.GetPanel(PanelType.GamePanel) as GamePanel).ChangeGuideToRight();
            }
            else
            {

                (UIManager.Instance.GetPanel(PanelType.GamePanel) as GamePanel).ChangeGuideToLeft();
            }
        }
        else
        {
            if (ChangeRight)
            {
                guidePanel.ChangeGuideToRight();
            }
            else
            {
                guidePanel.ChangeGuideToLeft();
            }
        }
    }
}
