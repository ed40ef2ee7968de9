/*
 * Shows recent log messages in an on-screen text box that a key toggles. Unity's threaded log
 * callback can fire on any thread, so the handler only filters and queues entries. Update drains
 * that queue on the main thread, formats each entry, trims the list to the newest maxEntries and
 * redraws the text only when something arrived. Messages keep being collected while the panel is
 * hidden.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class RuntimeErrorConsoleUI : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private GameObject root;
    [SerializeField] private TextMeshProUGUI outputText;

    [Header("Settings")]
    [SerializeField] private bool showOnStart;
    [SerializeField] private bool captureWarnings = true;
    [SerializeField] private bool captureLogs;
    [SerializeField] private bool includeStackTrace = true;
    [SerializeField] private int maxEntries = 50;
    [SerializeField] private KeyCode toggleKey = KeyCode.BackQuote;

    /// <summary>
    /// Filled from any thread by HandleLogThreaded and emptied only in Update.
    /// </summary>
    private readonly ConcurrentQueue<LogEntry> pendingLogs = new ConcurrentQueue<LogEntry>();
    private readonly Queue<string> renderedEntries = new Queue<string>();
    private readonly StringBuilder builder = new StringBuilder(4096);

    private void Awake()
    {
        // Without a root the text's own object is shown and hidden: this object has to stay active for Update.
        if (root == null && outputText != null && outputText.gameObject != gameObject)
        {
            root = outputText.gameObject;
        }

        if (root != null)
        {
            root.SetActive(showOnStart);
        }
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so messages logged while this component is disabled are
        // not captured.
        Application.logMessageReceivedThreaded += HandleLogThreaded;
    }

    private void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLogThreaded;
    }

    private void Update()
    {
        if (Input.GetKeyDown(toggleKey) && root != null)
        {
            root.SetActive(!root.activeSelf);
        }

        bool hasUpdates = false;
        while (pendingLogs.TryDequeue(out LogEntry entry))
        {
            hasUpdates = true;
            renderedEntries.Enqueue(FormatEntry(entry));

            // At least one entry is always kept, since a maxEntries of 0 or below acts as 1; with
            // 50, the 51st entry drops the oldest.
            while (renderedEntries.Count > Mathf.Max(1, maxEntries))
            {
                renderedEntries.Dequeue();
            }
        }

        if (hasUpdates)
        {
            RedrawText();
        }
    }

    public void Clear()
    {
        // Entries still waiting in pendingLogs are not removed and appear on the next Update.
        renderedEntries.Clear();
        if (outputText != null)
        {
            outputText.text = string.Empty;
        }
    }

    [Serializable]
    private struct LogEntry
    {
        public DateTime time;
        public string condition;
        public string stackTrace;
        public LogType type;
    }

    private void HandleLogThreaded(string condition, string stackTrace, LogType type)
    {
        if (!ShouldCapture(type))
        {
            return;
        }

        // The time is stamped when the message is logged, not when Update shows it.
        pendingLogs.Enqueue(new LogEntry
        {
            time = DateTime.Now,
            condition = condition,
            stackTrace = stackTrace,
            type = type
        });
    }

    private bool ShouldCapture(LogType type)
    {
        // Errors, exceptions and asserts are always kept; warnings follow captureWarnings, and
        // every other type follows captureLogs.
        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
            case LogType.Assert:
                return true;
            case LogType.Warning:
                return captureWarnings;
            default:
                return captureLogs;
        }
    }

    private string FormatEntry(LogEntry entry)
    {
        string header = $"[{entry.time:HH:mm:ss}] {entry.type}: ";
        // The stack trace goes on its own line only when it is enabled and not blank.
        if (!includeStackTrace || string.IsNullOrWhiteSpace(entry.stackTrace))
        {
            return header + entry.condition;
        }

        return header + entry.condition + "\n" + entry.stackTrace;
    }

    private void RedrawText()
    {
        if (outputText == null)
        {
            return;
        }

        builder.Clear();
        foreach (string line in renderedEntries)
        {
            builder.AppendLine(line);
            // An empty line separates entries.
            builder.AppendLine();
        }

        outputText.text = builder.ToString();
    }
}
