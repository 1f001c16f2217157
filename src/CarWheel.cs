/*
 * Spins its own transform about its local X axis each frame while turning is on. UpdateSpeed sets
 * the rate to 54 degrees per second per unit of speed, so a speed of 2 gives 108 degrees per
 * second.
 */
using UnityEngine;

public class CarWheel : MonoBehaviour {
    private float m_fTurnSpeed;
    private bool isTuring;

    private Transform m_Trans;

    // Use this for initialization
    public void Awake () {
		m_fTurnSpeed = 180 * 0.3f;
        m_Trans = this.transform;
    }

	public void UpdateSpeed(float Speed)
	{
		m_fTurnSpeed = 180 * Speed * 0.3f;
	}

    public void StartTurn()
    {
        isTuring = true;
    }

    public void StopTurn()
    {
        isTuring = false;
    }

    // Update is called once per frame
    private void Update () {
        if (isTuring)
        {
            m_Trans.Rotate(m_fTurnSpeed * Time.deltaTime , 0, 0,Space.Self);
        }
    }
}
