/*
 * Runs a day clock on the host and mirrors it on clients. FixedUpdate turns scaled frame time into
 * whole game seconds, AddSecond ends the day at the end time and calls Time_end_day, and
 * ExecuteStartNewDay moves on to the next day. Clients never tick: they ask the host to start a
 * day and take the host's values through ApplyNetworkTime. Save loading and network sync both push
 * the day and time to GameTimeUI.
 */
using UnityEngine;

public class GameTime : MonoBehaviour, IDataLoad
{
    [SerializeField] private int time;
    [SerializeField] private int day = 1;
    [SerializeField] private float timeSpeed;
    [SerializeField] private int dayStartTime;
    [SerializeField] private int dayEndTime;

    [SerializeField] private GameTimeUI UI;
    [SerializeField] private Time_end_day DayEnded;

    private float localtime;

    public bool isDayEnded { get; private set; }

    private bool IsBlockTime;

    private void Start()
    {
        UI.UpdateTimeText(time);
        UI.UpdateDayText(day);
    }

    private void FixedUpdate()
    {
        if (CoopLanRuntime.IsClient)
        {
            return;
        }

        if (!isDayEnded && !IsBlockTime)
        {
            // Each fixed step adds the fixed time multiplied by timeSpeed, and once the sum passes
            // 1 a game second is added and the remainder dropped. With a 0.02 step and timeSpeed 3
            // the sum first passes 1 at 1.02 on the 17th step, giving one game second per 17
            // steps.
            localtime += Time.deltaTime * timeSpeed;
            if (localtime > 1f)
            {
                AddSecond();
                localtime = 0f;
            }
        }
    }

    private void AddSecond()
    {
        time++;
        if (time >= dayEndTime)
        {
            // Setting the flag stops FixedUpdate from ticking, so EndDay fires once per day from
            // here.
            isDayEnded = true;
            DayEnded.EndDay();
        }
        UI.UpdateTimeText(time);
    }

    public void StartNewDay()
    {
        if (CoopLanRuntime.IsClient)
        {
            DayTaxCommandPacket packet = new DayTaxCommandPacket
            {
                action = "startNewDay"
            };

            CoopLanRuntime.SendClientMessage?.Invoke("DTC|" + JsonUtility.ToJson(packet));
            return;
        }

        ExecuteStartNewDay();
    }

    public void ExecuteStartNewDay()
    {
        day++;
        UI.UpdateDayText(day);
        time = dayStartTime;
        isDayEnded = false;
        UI.UpdateTimeText(time);
    }

    public TimeData GetTimeData()
    {
        return new TimeData(day, time, isDayEnded);
    }

    public void Load(GameData gameData)
    {
        time = gameData.marketData.timeData.time;
        day = gameData.marketData.timeData.day;
        isDayEnded = gameData.marketData.timeData.isDayEnded;

        UI.UpdateTimeText(time);
        UI.UpdateDayText(day);

        // A save made after the day ended restores the end-of-day state by firing EndDay again.
        if (isDayEnded)
        {
            DayEnded.EndDay();
        }
    }

    public int GetInitPlace()
    {
        return 750;
    }

    public void BlockTime()
    {
        IsBlockTime = true;
    }

    public void UnBlockTime()
    {
        IsBlockTime = false;
    }

    public void ApplyNetworkTime(int networkDay, int networkTime, bool networkIsDayEnded)
    {
        bool wasDayEnded = isDayEnded;

        day = networkDay;
        time = networkTime;
        isDayEnded = networkIsDayEnded;

        UI.UpdateTimeText(time);
        UI.UpdateDayText(day);

        // EndDay is raised only on the change from running to ended, so repeated syncs of an ended
        // day do not fire it again.
        if (!wasDayEnded && isDayEnded)
        {
            DayEnded.EndDay();
        }
    }
}
