/*
 * Shows the clock as minutes and seconds, and shows the day through a localized string whose
 * single argument is the day number. The day text also refreshes whenever the localized string
 * changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class GameTimeUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI dayText;
    [SerializeField] private TextMeshProUGUI timeText;
    [SerializeField] private LocalizedString localStringDay;


    private void OnEnable()
    {
        // UpdateDayText writes Arguments[0], so this one-slot array must exist before that method
        // is called.
        if (localStringDay.Arguments == null)
        {
            localStringDay.Arguments = new object[] { 0 };
        }

        localStringDay.StringChanged += UpdateText;
    }

    private void OnDisable()
    {
       localStringDay.StringChanged -= UpdateText;
    }

    private void UpdateText(string value) => dayText.text = value;

    public void UpdateTimeText(int time)
    {
        // Total seconds split into minutes and two-digit seconds, so 125 shows as 2:05.
        int min = time / 60;
        int sec = time % 60;

        timeText.text = min.ToString("0") + ":" + sec.ToString("00");
    }

    public void UpdateDayText(int day)
    {
        localStringDay.Arguments[0] = day;
        localStringDay.RefreshString();

        dayText.text = localStringDay.GetLocalizedString();
    }
}
