/*
 * Garage preview. ChangeCar destroys any previously shown car, loads the CarItem's prefab from
 * Resources and attaches it under this transform.
 */
using UnityEngine;

public class NewPreviewCar : MonoBehaviour {
    GameObject showingCar;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ChangeCar(CarItem carItem)
    {
        if(showingCar != null)
        {
            GameObject.Destroy(showingCar);
        }
        showingCar = GameObject.Instantiate(LoadCarItem(carItem));
        showingCar.transform.AttachTo(transform, true);
    }

    public GameObject LoadCarItem(CarItem carItem)
    {
        // For example, a car_path of "Red" gives "Cars/Red/Red".
        string path = "Cars/" + carItem.car_path + "/" + carItem.car_path;
        return Resources.Load<GameObject>(path);
    }
}
