// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown,
        English_USA,
        German,
        Spanish,
        French,
        Italian
    }

    /// <summary>
    /// The running Revit as seen at startup: its language and build.
    /// </summary>
    public class ControlledApplication
    {
        public ControlledApplication(LanguageType language, string versionBuild)
        {
            Language = language;
            VersionBuild = versionBuild;
        }

        public LanguageType Language { get; }

        public string VersionBuild { get; }
    }

    /// <summary>
    /// The running Revit as seen by a command. Opening a file gives a document named after it, with
    /// an element for each line "PipeType: name", "FlexPipeType: name" or "ViewSchedule: name" of
    /// the file; the stand-in reads no Revit file.
    /// </summary>
    public class Application : ControlledApplication
    {
        public Application(LanguageType language, string versionBuild)
            : base(language, versionBuild)
        {
        }

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new Exceptions.FileNotFoundException("The file " + fileName + " does not exist.");
            }

            var document = new Document(Path.GetFileNameWithoutExtension(fileName));
            foreach (var line in File.ReadAllLines(fileName))
            {
                var name = line.Substring(line.IndexOf(':') + 1).Trim();
                if (line.StartsWith("PipeType:"))
                {
                    new PipeType(document, name);
                }
                else if (line.StartsWith("FlexPipeType:"))
                {
                    new FlexPipeType(document, name);
                }
                else if (line.StartsWith("ViewSchedule:"))
                {
                    new ViewSchedule(document, name);
                }
            }

            return document;
        }
    }
}
