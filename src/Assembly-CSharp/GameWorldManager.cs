/*
 * Runs an in-game clock that only the server advances. Start rolls a random starting hour and
 * period, then Update adds one hour each time _dayNightCycleInterval seconds of frame time have
 * built up. Hours count from 1 to 12, the AM/PM flag flips when the count passes 11, day begins at
 * 6 AM and night begins at 8 PM.
 */
using System;
using Mirror;
using UnityEngine;

public class GameWorldManager : MonoBehaviour
{

    public static GameWorldManager _current;
    [Header("Day/Night Cycle")]
    public WorldTime _worldTime = WorldTime.DAY;
    public ClockSetting _clockSetting = ClockSetting.AM;
    public int _timeDisplay = 7;
    public float _dayNightCycleInterval = 285.9f;
    public float _dayNightCycleSmooth = 0.1f;
    float _currentDayNightCycleBuffer;

    public AudioClip _rooster;
    public AudioClip _wolf;
    [Header("Day/Night Audio")]
    public AudioSource _dayNightASrc = null;

    void Awake()
    {
        _current = this;
    }

    void Start()
    {
        // Range's int upper bound is exclusive, so this is a coin flip: night starts between 6 and
        // 10 PM, day between 7 and 11 AM.
        int RNGnum = UnityEngine.Random.Range(0, 2);

        if (RNGnum == 1)
        {
            _worldTime = WorldTime.NIGHT;
            _timeDisplay = UnityEngine.Random.Range(6, 11);
            _clockSetting = ClockSetting.PM;
            return;
        }
        _worldTime = WorldTime.DAY;
        _timeDisplay = UnityEngine.Random.Range(7, 12);
        _clockSetting = ClockSetting.AM;

    }

    void Update()
    {
        Server_DayNightCycleRuntime();
    }

    void Server_DayNightCycleRuntime()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // An interval of zero or less stops the clock.
        if (_dayNightCycleInterval <= 0f)
        {
            return;
        }

        if (_currentDayNightCycleBuffer < _dayNightCycleInterval)
        {
            _currentDayNightCycleBuffer += Time.deltaTime;
            return;
        }

        // Trace from 11 PM at night: the count reaches 12, which passes 11, so the flag flips to
        // AM (12 AM). The next tick gives 13, which wraps to 1 AM, and at 6 AM the world switches
        // to day.
        _currentDayNightCycleBuffer = 0f;
        _timeDisplay++;

        // if time of day is over 11xx and its currently am, switch to pm.
        if (_timeDisplay > 11 && _clockSetting == ClockSetting.AM && _worldTime == WorldTime.DAY)
        {
            _clockSetting = ClockSetting.PM;
        }

        // if time of day is over 11xx and its currently pm, switch to am.
        else if (_timeDisplay > 11 && _clockSetting == ClockSetting.PM && _worldTime == WorldTime.NIGHT)
        {
            _clockSetting = ClockSetting.AM;
        }

        if (_timeDisplay > 12)
        {
            _timeDisplay = 1;
        }

        if (_timeDisplay == 6 && _clockSetting == ClockSetting.AM)
        {
            _worldTime = WorldTime.DAY;
            return;
        }

        if (_timeDisplay == 8 && _clockSetting == ClockSetting.PM)
        {
            _worldTime = WorldTime.NIGHT;
            return;
        }
    }
}
