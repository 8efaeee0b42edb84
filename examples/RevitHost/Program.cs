// Plays Revit's part for the add-in, with the Revit API stand-in: starts it through
// AlrilinPlugin.OnStartup, lists the ribbon it builds and, given a button's name, runs that
// button's command over an empty document as a click in Revit does, then lists the document's
// elements. A disabled button is not run, as in Revit.
// Usage: RevitHost [language] [Revit build] [button name]
using System;
using System.Linq;
using System.Reflection;
using Alrilin.Tools.RevitPlugin;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var language = args.Length > 0 ? Enum.Parse<LanguageType>(args[0], true) : LanguageType.German;
            var versionBuild = args.Length > 1 ? args[1] : "25.0.2.419";

            // Revit runs the add-in inside a WPF application, which resolves its pack:// images.
            new System.Windows.Application();

            var application = new UIControlledApplication(new ControlledApplication(language, versionBuild));
            new AlrilinPlugin().OnStartup(application);

            foreach (var tab in application.RibbonTabNames)
            {
                Console.WriteLine(tab);
                foreach (var panel in application.GetRibbonPanels(tab))
                {
                    Console.WriteLine("  " + panel.Title);
                    foreach (var item in panel.GetItems())
                    {
                        Console.WriteLine($"    {item.Name}: {item.ItemText}{(item.Enabled ? "" : " (disabled)")}");
                        var members = item is PulldownButton pulldown ? pulldown.GetItems().Cast<RibbonItem>()
                            : item is Autodesk.Revit.UI.ComboBox comboBox ? comboBox.GetItems() : Enumerable.Empty<RibbonItem>();
                        foreach (var member in members)
                        {
                            Console.WriteLine($"      {member.Name}: {member.ItemText}");
                        }
                    }
                }
            }

            if (args.Length < 3)
            {
                return 0;
            }

            var button = application.RibbonTabNames
                .SelectMany(application.GetRibbonPanels)
                .SelectMany(panel => panel.GetItems())
                .SelectMany(item => item is PulldownButton pulldown ? pulldown.GetItems() : new[] { item as PushButton })
                .Single(b => b != null && b.Name == args[2]);

            if (!button.Enabled)
            {
                Console.WriteLine($"{button.Name} is disabled.");
                return 1;
            }

            var command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
            var document = new Document("Project");
            var commandData = new ExternalCommandData(new UIApplication(new Application(language, versionBuild), new UIDocument(document)));
            string message = null;
            var result = command.Execute(commandData, ref message, new ElementSet());
            Console.WriteLine($"{button.Name}: {result}");
            foreach (var element in new FilteredElementCollector(document))
            {
                Console.WriteLine($"  {element.GetType().Name}: {element.Name}");
            }

            return 0;
        }
    }
}
