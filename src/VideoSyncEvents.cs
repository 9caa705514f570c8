/*
 * Names the kinds of video moment, and the positions on one long video timeline where each clip
 * and its still-frame padding begin.
 */
using UnityEngine;
using CommandLibrary;

public enum VideoEvents
{
	Goal,
	PointLeft,
	PointRight,
	Miss,
	Instruct,
	Idle

}
/// <summary>
/// Each clip is followed by a StillFramePadding entry that sits 100 below the next clip's start,
/// for example 1164 then 1264. Declaration order is not value order: idle04_nodialogue (428) comes
/// after kickthefootball01 (400).
/// </summary>
public enum VideoEventTimes
{
	idle04_nodialogue = 428,
	
	kickthefootball01 = 400,
	StillFramePadding = 1164,

	kickthefootball02 = 1264,
	StillFramePadding1 = 1800,

	kickthefootball03 = 1900,
	StillFramePadding2 = 2268,

	kickthefootytome01 = 2368,
	StillFramePadding3 = 3144,

	flickthefooty01 = 3244,
	StillFramePadding4 = 3811,

	flickthefooty02 = 3911,
	StillFramePadding5 = 4440,

	greatgoal01 = 4540,
	StillFramePadding6 = 4780,

	thatswhatimtalkingabout01 = 4880,
	StillFramePadding7 = 5232,

	justmissed = 5332,
	StillFramePadding8 = 5532,

	justmissed02_new = 5632,
	StillFramePadding9 = 6060,

	giveitanothershot01 = 6160,
	StillFramePadding10 = 6412,

	soclose = 6512,
	StillFramePadding11 = 6904,

	goal01 = 7004,
	StillFramePadding12 = 7228,

	goal02 = 7328,
	StillFramePadding13 = 7676,

	justmissed01 = 7776,
	StillFramePadding14 = 7908,

	goal02_withflag_new = 8008,
	StillFramePadding15 = 8864,

	idle_padding_start = 8964,
	idle_smoothloop = 9048,
	idle_padding_end = 9900, 

	End = 10488,
}
