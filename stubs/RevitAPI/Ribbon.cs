// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public ImageSource ToolTipImage { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }
    }

    public class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name)
            : base(name)
        {
        }
    }

    public class ComboBoxMemberData : ButtonData
    {
        public ComboBoxMemberData(string name, string text)
            : base(name, text)
        {
        }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = (data as ButtonData)?.Text;
            ToolTip = data.ToolTip;
        }

        public string Name { get; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        public bool Enabled { get; set; } = true;
    }

    public class PushButton : RibbonItem
    {
        public PushButton(PushButtonData data)
            : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();

        public PulldownButton(PulldownButtonData data)
            : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _buttons.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => _buttons.ToList();
    }

    public class ComboBoxMember : RibbonItem
    {
        public ComboBoxMember(ComboBoxMemberData data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// Choosing another member raises CurrentChanged.
    /// </summary>
    public class ComboBox : RibbonItem
    {
        private readonly List<ComboBoxMember> _members = new List<ComboBoxMember>();
        private ComboBoxMember _current;

        public ComboBox(ComboBoxData data)
            : base(data)
        {
        }

        public event EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged;

        public ComboBoxMember Current
        {
            get => _current;
            set
            {
                if (_current != value)
                {
                    _current = value;
                    CurrentChanged?.Invoke(this, new ComboBoxCurrentChangedEventArgs(value));
                }
            }
        }

        public ComboBoxMember AddItem(ComboBoxMemberData memberData)
        {
            var member = new ComboBoxMember(memberData);
            _members.Add(member);
            return member;
        }

        public IList<ComboBoxMember> GetItems() => _members.ToList();
    }

    /// <summary>
    /// A panel keeps its items, which a host can list.
    /// </summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        public RibbonPanel(string name)
        {
            Name = name;
            Title = name;
        }

        public string Name { get; }

        public string Title { get; set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // This stub accepts only push button, pulldown and combo box data and rejects other
            // kinds, such as split buttons and text boxes, which Revit adds.
            RibbonItem item = itemData switch
            {
                PushButtonData pushButtonData => new PushButton(pushButtonData),
                PulldownButtonData pulldownButtonData => new PulldownButton(pulldownButtonData),
                ComboBoxData comboBoxData => new ComboBox(comboBoxData),
                _ => throw new Exceptions.ArgumentException("Unknown ribbon item " + itemData.Name)
            };
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// This stub does nothing, so later items stay among the panel's items, while in Revit
        /// items added after this call go to the panel's slide-out.
        /// </summary>
        public void AddSlideOut()
        {
        }

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    /// <summary>
    /// What an application sees of Revit at startup: its language and build, and the ribbon tabs
    /// with their panels, which a host can list.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
        }

        public ControlledApplication ControlledApplication { get; }

        public IList<string> RibbonTabNames => _tabs.Keys.ToList();

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName))
            {
                throw new Exceptions.ArgumentException("The tab " + tabName + " exists already.");
            }

            _tabs[tabName] = new List<RibbonPanel>();
        }

        /// <summary>
        /// This stub lets two panels of one name be created, while Revit throws when the tab
        /// already holds a panel of that name.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.TryGetValue(tabName, out var panels))
            {
                throw new Exceptions.ArgumentException("The tab " + tabName + " does not exist.");
            }

            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => _tabs[tabName].ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ComboBoxCurrentChangedEventArgs : EventArgs
    {
        public ComboBoxCurrentChangedEventArgs(ComboBoxMember newValue)
        {
            NewValue = newValue;
        }

        public ComboBoxMember NewValue { get; }
    }
}
