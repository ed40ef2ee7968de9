// Stand-in for Unity's Localization package. There are no string tables here: a localized string is its entry
// key followed by its arguments (for example "storageBoxCountKey 5"). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] private string table = "";
        [SerializeField] private string entry = "";

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference tableEntryReference)
        {
            table = tableReference.name;
            entry = tableEntryReference.key;
        }

        public delegate void ChangeHandler(string value);

        /// <summary>
        /// Subscribing does nothing here until RefreshString is called; in Unity, adding a handler
        /// loads the string and calls the handler.
        /// </summary>
        public event ChangeHandler StringChanged;

        /// <summary>
        /// These two references are write-only here; Unity's can also be read.
        /// </summary>
        public TableReference TableReference { set => table = value.name; }

        public TableEntryReference TableEntryReference { set => entry = value.key; }

        public IList<object> Arguments { get; set; }

        public string GetLocalizedString()
        {
            IEnumerable<string> arguments = (Arguments ?? new object[0]).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture));
            return string.Join(" ", new[] { entry }.Concat(arguments));
        }

        public void RefreshString() => StringChanged?.Invoke(GetLocalizedString());
    }
}

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        internal string name;

        public static implicit operator TableReference(string tableName) => new TableReference { name = tableName };
    }

    public struct TableEntryReference
    {
        internal string key;

        public static implicit operator TableEntryReference(string entryKey) => new TableEntryReference { key = entryKey };
    }
}
