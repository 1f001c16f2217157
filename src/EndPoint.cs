using UnityEngine;

public class EndPoint : MonoBehaviour
{
    bool isGet;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("赛车触发器："+other.attachedRigidbody.name);
        if (other.attachedRigidbody.name.Contains("CarParent")&&isGet == false)
        {
            isGet = true;
            EndLessMapCreater.Instance.PassRemoveTrigger(EndLessMapCreater.Instance.mapRoot[0]);
            EndLessMapCreater.Instance.UpdateWeather();
        }
    }
}
