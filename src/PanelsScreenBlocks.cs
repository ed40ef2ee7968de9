/*
 * Keeps a stack of open blocking panels with the newest last. Each Escape press pops only the top
 * panel and calls its CloseBlockPanel. AddPanel and RemovePanel keep the stack in step with panels
 * opened or closed by other means.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelsScreenBlocks : MonoBehaviour
{
    public static PanelsScreenBlocks instance;

    private readonly List<IBlockPanel> openPanels = new List<IBlockPanel>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && openPanels.Count > 0)
        {
            IBlockPanel lastPanel = openPanels[openPanels.Count - 1];
            // The panel is popped before CloseBlockPanel, so a RemovePanel call made from inside
            // that method finds nothing left to remove.
            openPanels.RemoveAt(openPanels.Count - 1);
            lastPanel.CloseBlockPanel();
        }
    }

    public void AddPanel(IBlockPanel panel)
    {
        // A panel shown again moves to the top instead of being kept twice.
        openPanels.Remove(panel);
        openPanels.Add(panel);
    }

    public void RemovePanel(IBlockPanel panel)
    {
        openPanels.Remove(panel);
    }
}
