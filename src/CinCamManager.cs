/*
 * Gives a lazily found singleton: the first read of Instance looks up the GameObject named
 * "Scripts", takes its CinCamManager and caches it. The read throws if no such object exists.
 */
using Cinemachine;
using UnityEngine;

public class CinCamManager : MonoBehaviour
{
    private static CinCamManager _instance;

    public Camera mainPanelCam;
    public CinemachineVirtualCamera mainPanelCinCam;

    public Camera gamePanelCam;
    public CinemachineVirtualCamera gamePanelCinCam;

    public static CinCamManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = GameObject.Find("Scripts").GetComponent<CinCamManager>();
            }
            return _instance;
        }
    }

    public void SetCams(bool isMainPanel)
    {
        if (!isMainPanel)
        {

        }
    }

   
}
