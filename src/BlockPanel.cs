/*
 * Shows and hides one panel object and keeps a PanelsScreenBlocks registry in step with it.
 * Showing activates the panel and registers this component; closing deactivates the panel,
 * unregisters it and then raises the configured close event.
 */
using UnityEngine;
using UnityEngine.Events;

public class BlockPanel : MonoBehaviour, IBlockPanel
{
    private PanelsScreenBlocks panelsScreenBlocks;
    [SerializeField] private GameObject panel;
    [SerializeField] private UnityEvent closeEvent;

    public void CloseBlockPanel()
    {
        panel.SetActive(false);
        if (panelsScreenBlocks != null)
        {
            panelsScreenBlocks.RemovePanel(this);
        }

        closeEvent.Invoke();
    }

    public void SetPanelsScreenBlock(PanelsScreenBlocks blocker)
    {
        panelsScreenBlocks = blocker;
    }

    public void ShowBlockPanel()
    {
        panel.SetActive(true);

        // With no injected blocker the shared instance is used and kept, so a later close removes
        // the panel from that same registry.
        if (panelsScreenBlocks == null)
        {
            panelsScreenBlocks = PanelsScreenBlocks.instance;
        }

        IBlockPanel blockPanel = gameObject.GetComponent<BlockPanel>();
        panelsScreenBlocks.AddPanel(blockPanel);
    }
}
