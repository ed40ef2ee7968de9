/*
 * Raises the end-of-day event and sets the end-day button's state and label. CheckButtonEnable
 * picks one of three cases from GameTime's ended flag and whether BuyerSpawner reports buyers in
 * the market. It changes the label by swapping the entry key on a single LocalizedString.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

public class Time_end_day : MonoBehaviour
{
    [SerializeField] private UnityEvent EndDayEvent;
    [SerializeField] private BuyerSpawner Spawner;

    [SerializeField] private GameTime gameTime;
    [SerializeField] private GameObject EndDayButton;
    [SerializeField] private TextMeshProUGUI EndDayText;
    [SerializeField] private LocalizedString endDayLocalString;

    [SerializeField] private string endDayKey;
    [SerializeField] private string buyerInMarketKey;
    [SerializeField] private string dayIsNotOverKey;

    public void EndDay()
    {
        EndDayEvent.Invoke();
    }

    public void CheckButtonEnable()
    {
        // Only an ended day with no buyers left enables the button. An ended day with buyers still
        // inside, or a day still running, disables it and shows its own message.
        if (!Spawner.IsBuyersInMarket() && gameTime.isDayEnded)
        {
            EndDayButton.GetComponent<Button>().interactable = true;
            endDayLocalString.TableEntryReference = endDayKey;
            EndDayText.text = endDayLocalString.GetLocalizedString();
        }
        else if (Spawner.IsBuyersInMarket() && gameTime.isDayEnded)
        {
            EndDayButton.GetComponent<Button>().interactable = false;
            endDayLocalString.TableEntryReference = buyerInMarketKey;
            EndDayText.text = endDayLocalString.GetLocalizedString();
        }
        else if (!gameTime.isDayEnded)
        {
            EndDayButton.GetComponent<Button>().interactable = false;
            endDayLocalString.TableEntryReference = dayIsNotOverKey;
            EndDayText.text = endDayLocalString.GetLocalizedString();
        }
    }
}
