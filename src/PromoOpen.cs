/*
 * Activates the assigned target object whenever OnClick is called.
 */
using UnityEngine;

public class PromoOpen : MonoBehaviour
{
    public GameObject target;

    public void OnClick()
    {
        target.SetActive(true);
    }
}
