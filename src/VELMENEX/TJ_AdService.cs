/*
 * Ad event kinds, screen placement codes, and a Chinese-named event list in matching order.
 */
using UnityEngine;


namespace VELMENEX
{
	public enum EventType
	{
		Click,     //点击
		Close,     //关闭
		Expose,    //曝光
		NoAds,     //该区域无广告
		Reward,    //发奖
		NoReward,  //不发奖励
		Success,   //成功
		Failure,   //失败
		Error,     //错误
		Cancel,    //取消
		Complete,  //结束
		Statistic, //统计
	}
}

namespace VELMENEX.ADS
{
	public enum Place
	{
		LEFT = 3,
		RIGHT = 5,
		CENTER = 17,
		TOP = 48,
		BOTTOM = 80,
	}
}

namespace VELMENEX.DevKit
{
	/// <summary>
	/// Members are in the same order as the other EventType, so casting by number maps each event
	/// to its counterpart.
	/// </summary>
	public enum EventType
	{
		点击,
		关闭,
		曝光,
		没有广告,
		发放奖励,
		不发奖励,
		成功,
		失败,
		错误,
		取消,
		结束,
		统计,
	}
}
