/*
 * Game modes (normal, endless, versus) and the two package types.
 */
using UnityEngine;

public enum GameModel
{
    normal, //常规模式
    Infinite, //无尽模式
    Multiplayer //对战模式
}

public enum PackageType
{
    评测包,
    正常包
}
