/*
 * Car motion states, with Invalid as -1 so Move is 0, and per-corner road data for edges, width,
 * turn type, slope and boost.
 */
using DG.Tweening;
using UnityEngine;

public enum CarState
{
    Invalid = -1,
    Move, DriftLeft, DriftRight, Fly, Die, Finish
}


public struct RoadCorner
{
    public Vector3 insidePoint;
    public Vector3 outsidePoint;
    //拐角处的宽度
    public float roadWidth;
    //拐角处是左拐还是右拐还是直线还是U弯在弯头的那一边
    public int turnCornerType;
    //判定赛道的前一段是否有斜坡
    public bool isSlope;
    //是否是加速的地方
    public bool isAddSpeedPot;
}
