/*
 * Moves a car by writing its rigidbody velocity and yaw directly each frame. Holding Space shifts
 * speed from the x axis toward negative z while turning the yaw up toward 90 degrees, and
 * releasing it shifts both back.
 */
using UnityEngine;

public class GameCar : MonoBehaviour
{

    public float SpeedMax = 0f;
    public Rigidbody m_rigidbody;
    public Vector3 tempSpeed;
    public float rotateOffset;
    public float rotateSpeed;
    public float speedRate;
    public float maxSpeedRate;

    public float lerpRate;
    // Use this for initialization
    void Start()
    {
        tempSpeed = Vector3.right * 0;
        rotateOffset = 0f;
    }

    private Vector3 tempRotation;
    void Update()
    {
        if (Input.GetKey(KeyCode.R))
        {
            // R reloads the first scene in the build.
            Application.LoadLevel(0);
        }
        if (Input.GetKey(KeyCode.Space))//让赛车速度越来越小
        {
            rotateOffset += rotateSpeed * Time.deltaTime;
            tempSpeed.x -= speedRate * Time.deltaTime;
            if (tempSpeed.x <= 0)
            { tempSpeed.x = 0; }
            tempSpeed.z -= speedRate * Time.deltaTime;
            // z is bounded below by -SpeedMax*maxSpeedRate, mirroring the upper bound on x, so the
            // speed swings between the two axes at speedRate per second.
            if (tempSpeed.z <= -SpeedMax * maxSpeedRate)
            { tempSpeed.z = -SpeedMax * maxSpeedRate; }
        }
        else //让赛车速度越来越大
        {
            rotateOffset -= rotateSpeed * Time.deltaTime;
            tempSpeed.x += speedRate * Time.deltaTime;
            if (tempSpeed.x >= SpeedMax * maxSpeedRate)
            { tempSpeed.x = SpeedMax * maxSpeedRate; }
            tempSpeed.z += speedRate * Time.deltaTime;
            if (tempSpeed.z >= 0)
            { tempSpeed.z = 0; }
        }

        // Yaw stays between 0 and 90 degrees; pitch and roll are kept from the current transform.
        if (rotateOffset >= 90)
        {
            rotateOffset = 90;
        }
        else if (rotateOffset <= 0)
        {
            rotateOffset = 0;
        }
        tempRotation = transform.eulerAngles;
        tempRotation.y = rotateOffset;

        m_rigidbody.rotation = Quaternion.Euler(tempRotation);
        m_rigidbody.velocity = tempSpeed;

    }
}
