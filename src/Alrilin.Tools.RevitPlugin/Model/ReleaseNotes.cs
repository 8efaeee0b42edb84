using System.Collections.Generic;

namespace Alrilin.Tools.RevitPlugin.Model
{
    /// <summary>
    /// The newest plugin version on the storage, with its notes in each UI language.
    /// </summary>
    public class ReleaseNotes
    {
        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        public int BuildVersion { get; set; }

        public List<string> NotesDE { get; set; }

        public List<string> NotesFR { get; set; }

        public List<string> NotesIT { get; set; }
    }
}
