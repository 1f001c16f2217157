/*
 * Fills one car picker entry from a car level and handles its tap. SetInfo loads the car's sprite
 * and greys it out with a lock when the car is locked. One selection marker is passed to every
 * entry and moved on each tap. SetInfo must run before Click, because the panel and marker are
 * only set there.
 */
using UnityEngine;
using UnityEngine.UI;
public class SelectCarItem : MonoBehaviour
{
    private int carLevel;
    public Text LevelText;
    public Image carImg;
    public SelectCarPanel selectCarPanel;
    public GameObject lockIMG;
    public GameObject usingImage;
    private GameObject selectedIMG;
	public void SetInfo(int _carLevel,SelectCarPanel _selectCarPanel,GameObject _selectedIMG)
    {
        selectCarPanel = _selectCarPanel;
       carLevel = _carLevel;
             LevelText.text = carLevel.ToString();

        CarItem _carConfig =    SlotManager.Instance.GetCarItemById(carLevel);
        carImg.sprite = Resources.Load<Sprite>(_carConfig.SpritePath);
        carImg.SetNativeSize();
        // Levels up to and including maxCarLevel are unlocked; with maxCarLevel 3, level 3 shows
        // white and level 4 shows black with the lock.
        if (carLevel <= GameData.Instance.maxCarLevel)
        {
            lockIMG.SetActive(false);
            carImg.color = Color.white;

        }
        else
        {
            lockIMG.SetActive(true);
            carImg.color = Color.black;
        }
        selectedIMG = _selectedIMG;
    }
    public void Click()
    {
      selectedIMG.transform.AttachTo(transform, true);
        selectedIMG.transform.SetAsLastSibling();
        selectCarPanel.currentCarIndex = carLevel;
        selectCarPanel.UpdateCarInfo();
    }
    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
