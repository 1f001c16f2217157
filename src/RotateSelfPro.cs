/*
 * Spins a prize wheel and wiggles its pointer. AddSpeed eases speed up to targetSpeed over one
 * second, and StopSpeed stores a target angle and a callback. FixedUpdate waits until the wheel's
 * z angle is within 5 degrees of that target, then decelerates by 4 per second until speed reaches
 * 0 and runs the callback once. Each time the angle enters a new 60-degree sector, the pointer
 * tips to -15 degrees and back.
 */
using DG.Tweening;
using UnityEngine;

//转盘转动
public class RotateSelfPro : MonoBehaviour
{
    public float speed=2;
    public float targetSpeed = 2f;
    public float reducespeed;
    public Transform zhizhen;

    bool startStop;
    Vector3 start;
    System.Action action;
    float degree;
    int lastZhizhen;

    Sequence sequence;
    // Start is called before the first frame update
    void Start()
    {
        lastZhizhen = -1;
    }
    private void OnEnable()
    {
        zhizhen.eulerAngles = Vector3.zero;
        // Each enable restarts at a slow crawl with the pointer reset to upright.
        speed =0.02f;
    }

    public void AddSpeed()
    {
        DOTween.To(() => speed, x => speed = x, targetSpeed, 1).SetEase(Ease.InCubic).OnComplete(()=> 
        {
        });
        
    }
    public void StopSpeed(float _degree,System.Action _action)
    {
        startStop = true;
        // The target is shifted back by 260 degrees and wrapped into 0 to 360, e.g. 100 becomes
        // 200.
        degree = _degree-(260);
        if (degree < 0)
        {
            degree += 360;
        }
        action = _action;
    }

    private void FixedUpdate()
    {
        if (startStop)
        {
            if (this.transform.eulerAngles.z < degree + 5)
            {
                if (this.transform.eulerAngles.z > degree - 5)
                {
                    start = this.transform.eulerAngles;
                    startStop = false;
                    reducespeed = 4;
                }
            }
        }
        // Speed is the rotation in degrees per fixed step; reducespeed stays 0 until the stop
        // window is hit, so until then speed does not change.
        speed -= reducespeed * Time.fixedDeltaTime;
        if (speed<=0&&reducespeed!=0)
        {
            speed = 0;
            reducespeed = 0;
            action.Invoke();
        }
        this.transform.Rotate(Vector3.forward * speed );
        // The 30-degree offset centres the sectors on multiples of 60, e.g. 29 degrees gives
        // sector 0 and 31 gives sector 1.
        if(lastZhizhen!= (int)(this.transform.eulerAngles.z+30) /60)
        {
            if(sequence != null)
            {
                sequence.Kill();
            }
            sequence = DOTween.Sequence();
            
            sequence.Append(zhizhen.DORotate(new Vector3(0,0,-15), 0.2f));
            sequence.Append(zhizhen.DORotate(new Vector3(0, 0, 0), 0.2f));
            sequence.Play();            
            lastZhizhen = (int)((this.transform.eulerAngles.z + 30) / 60);
        }
    }
}
