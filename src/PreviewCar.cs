using UnityEngine;

public class PreviewCar : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(Vector3.up, -40 * Time.deltaTime);
    }
}
