// Stand-in for the host program's lists of stored items (downloaders, scripts): items kept as
// files under the host's app folder, each with its meta data, and the host's symbol filters,
// shortcut widgets and please-wait window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QualaTra.Structs
{
    /// <summary>Base of the items the host stores in its lists.</summary>
    [Serializable]
    public partial class ABListItems
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }

        /// <summary>The item's key in its list: category and name.</summary>
        public string Directory
        {
            get { return GetListItem().Directory; }
        }

        public ListItemsItem GetListItem()
        {
            return new ListItemsItem(Category, Name, Description);
        }

        public virtual IAfterDownloadInformation GetAfterDownloadInformation()
        {
            return null;
        }
    }

    [Serializable]
    public partial class ListItemsItem
    {
        public ListItemsItem(string category, string name, string description)
        {
            Category = category ?? string.Empty;
            Name = name;
            Description = description;
        }

        public string Category { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string Directory
        {
            get { return Category + "\\" + Name; }
        }
    }

    [Serializable]
    public partial class ListItemsItemMeta
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public T GetItem<T>(string key)
        {
            object value;
            return items.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public void SetItem(string key, object value)
        {
            items[key] = value;
        }
    }

    /// <summary>A list of items of one kind, stored in a folder of the host's app folder.</summary>
    public partial class ListItems<T> where T : ABListItems
    {
        private readonly string folder;
        private readonly string extension;

        public event UpdatedItem UpdatedItem;
        public event RenamedItem RenamedItem;

        private ListItems(string folder, string extension)
        {
            this.folder = folder;
            this.extension = extension;
        }

        public static ListItems<T> Create(string folder, string name, string extension, double version, Image image, bool a, bool b, bool c)
        {
            return new ListItems<T>(folder + "_" + name, extension);
        }

        private string Root
        {
            get { return Path.Combine(TickerManagement.GetAppPath(), folder); }
        }

        private string FileOf(string category, string name)
        {
            return Path.Combine(Path.Combine(Root, category ?? string.Empty), name + extension);
        }

        public List<ListItemsItem> GetListItems()
        {
            List<ListItemsItem> list = new List<ListItemsItem>();
            if (!System.IO.Directory.Exists(Root))
                return list;
            foreach (string file in System.IO.Directory.GetFiles(Root, "*" + extension, SearchOption.AllDirectories))
            {
                T item = Read(file);
                if (item != null)
                    list.Add(item.GetListItem());
            }
            list.Sort((x, y) => string.Compare(x.Directory, y.Directory, StringComparison.InvariantCultureIgnoreCase));
            return list;
        }

        public T GetItem(ListItemsItem item)
        {
            return item == null ? null : GetItem(item.Category, item.Name);
        }

        public T GetItem(string category, string name)
        {
            return Read(FileOf(category, name));
        }

        public ListItemsItemMeta GetMeta(ListItemsItem item)
        {
            return Store.Read<ListItemsItemMeta>(FileOf(item.Category, item.Name) + ".meta");
        }

        public void SetMeta(ListItemsItem item, ListItemsItemMeta meta)
        {
            Store.Write(FileOf(item.Category, item.Name) + ".meta", meta);
        }

        public void SaveItem(T item)
        {
            bool exists = File.Exists(FileOf(item.Category, item.Name));
            Store.Write(FileOf(item.Category, item.Name), item);
            if (UpdatedItem != null)
                UpdatedItem(item.GetListItem(), exists ? ItemChange.Updated : ItemChange.Added);
        }

        public void UpdateItem(T item)
        {
            SaveItem(item);
        }

        /// <summary>Asks for a name; false when the user cancels.</summary>
        public bool ShowDialogBoxSaveItemAs(T item)
        {
            string name = AskName("Save as", item.Name);
            if (string.IsNullOrEmpty(name))
                return false;
            item.Name = name;
            item.Category = item.Category ?? string.Empty;
            SaveItem(item);
            return true;
        }

        /// <summary>Lets the user pick a stored item; cancel is true when none was picked.</summary>
        public T ShowDialogBoxLoadItem(out bool cancel)
        {
            using (Form form = new Form())
            {
                ListBox list = new ListBox();
                list.Dock = DockStyle.Fill;
                list.Items.AddRange(GetListItems().ConvertAll(i => (object)i.Directory).ToArray());
                Button ok = new Button();
                ok.Text = "OK";
                ok.Dock = DockStyle.Bottom;
                ok.DialogResult = DialogResult.OK;
                form.Text = "Load";
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                cancel = form.ShowDialog() != DialogResult.OK || list.SelectedIndex < 0;
                if (cancel)
                    return null;
                return GetItem(GetListItems()[list.SelectedIndex]);
            }
        }

        internal static string AskName(string title, string name)
        {
            using (Form form = new Form())
            {
                TextBox box = new TextBox();
                box.Text = name ?? string.Empty;
                box.Dock = DockStyle.Top;
                Button ok = new Button();
                ok.Text = "OK";
                ok.Dock = DockStyle.Bottom;
                ok.DialogResult = DialogResult.OK;
                form.Text = title;
                form.Height = 100;
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog() == DialogResult.OK ? box.Text.Trim() : null;
            }
        }

        private static T Read(string file)
        {
            try
            {
                return Store.Read<T>(file);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>A set of symbols chosen by the user.</summary>
    [Serializable]
    public abstract class FilterItem
    {
        public abstract List<string> GetSymbols();
    }

    [Serializable]
    public class FilterItemCustomList : FilterItem
    {
        private readonly List<string> symbols;

        public FilterItemCustomList(bool include, List<string> symbols)
        {
            this.symbols = symbols;
        }

        public override List<string> GetSymbols()
        {
            return new List<string>(symbols);
        }
    }

    /// <summary>The host's please-wait window.</summary>
    public class PleaseWait : Form
    {
        private readonly Label label = new Label();

        public PleaseWait()
        {
            Text = "Please wait";
            Width = 360;
            Height = 100;
            label.Dock = DockStyle.Fill;
            Controls.Add(label);
        }

        public string Message
        {
            get { return label.Text; }
            set { label.Text = value; }
        }
    }

    public abstract partial class AbWidget
    {
        public object Data;
    }

    public partial class ShortCutWidget : AbWidget
    {
        public ShortCutWidget(string name, Image image, string typeName, object data)
        {
            Name = name;
            Image = image;
            TypeName = typeName;
            Data = data;
        }

        public string Name;
        public Image Image;
        public string TypeName;
    }

    public partial class MenuItemWidget
    {
        public MenuItemWidget(string text, Image image, EventHandler click)
        {
            Text = text;
            Image = image;
            Click = click;
        }

        public string Text;
        public Image Image;
        public EventHandler Click;
    }

    public partial class DragDropClassItem { }

    public partial interface IDDElement
    {
        string GetTypeName();
        string GetDescription();
        Image GetIcon();
        List<DragDropClassItem> OnDragWidget(ShortCutWidget widget);
        void OnDropWidget(ShortCutWidget destinationWidget, DragDropClassItem item);
        AbWidget OnCreateShortCut(bool isNewItem);
        string OnRequestInformation(ShortCutWidget widget);
        WidgetItemState GetCurrentState(ShortCutWidget widget);
        List<MenuItemWidget> OnRequestMenuItems(ShortCutWidget widget);
    }

    public static class WidgetManagement
    {
        public static readonly List<IDDElement> ShortCuts = new List<IDDElement>();

        public static void RegisterShortCut(IDDElement element)
        {
            ShortCuts.Add(element);
        }
    }
}
