/*
 * Defines a two-member enum whose members have explicit values 0 and 1.
 */
using BelmeZa;

public enum ECameraAnimEvent
{
    OpenZoneGate = 0,                   //打开区域之门
    ShowChallengeConfirm = 1,           //显示挑战确认框
}
