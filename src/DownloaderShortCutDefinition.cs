/*
 * Exposes ValmeDex downloaders as shortcut widgets. The constructor registers the instance with
 * WidgetManagement. OnCreateShortCut lets the user pick a saved downloader and stores its
 * ListItemsItem as the widget data, which the information and menu handlers read back. Each of
 * those handlers checks that the widget data is a ListItemsItem before using it, and otherwise
 * warns or returns an empty result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    public class DownloaderShortCutDefinition : IDDElement
    {
        AbPluginHost Host;

        public DownloaderShortCutDefinition(AbPluginHost host)
        {
            Host = host;
            // Registration happens in the constructor, so each new instance registers itself
            // again.
            WidgetManagement.RegisterShortCut(this);
        }

        public string GetTypeName()
        {
            // Matches the type string given to the widgets that OnCreateShortCut builds.
            return "DownloaderShortcut";
        }

        public string GetDescription()
        {
            return "Shortcuts to your favorite ValmeDex downloader.";
        }

        public System.Drawing.Image GetIcon()
        {
            return Resources.Download;
        }

        public System.Collections.Generic.List<QualaTra.Structs.DragDropClassItem> OnDragWidget(QualaTra.Structs.ShortCutWidget widget)
        {
            // Dragging yields no items, and dropping does nothing.
            return new System.Collections.Generic.List<DragDropClassItem>();
        }

        public void OnDropWidget(ShortCutWidget destinationWidget, DragDropClassItem item)
        {
        }

        public AbWidget OnCreateShortCut(bool isNewItem)
        {
            bool doesNotHaveAccount;
            // Only the isNewItem false path creates a shortcut, by letting the user load a
            // downloader through a dialog; a cancelled dialog returns null. The true path only
            // reports that nothing is selected.
            if (isNewItem == false)
            {
                DownloadItem downloader = PlugIn.DownloadItemList.ShowDialogBoxLoadItem(out doesNotHaveAccount);
                if (downloader == null) return null;
                return new QualaTra.Structs.ShortCutWidget(downloader.Name, Resources.Download, "DownloaderShortcut",
                                                          downloader.GetListItem());
            }
            else
            {
                MessageBox.Show("No item selected, plugin could not create a shortcut.", "QualaTra", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return null;
            }
        }

        public DownloadItem GetDownloaderItem(object data)
        {
            // Widget data of any other type gives null instead of a cast failure.
            if (!(data is ListItemsItem)) return null;
            return PlugIn.DownloadItemList.GetItem((ListItemsItem)data);
        }

        public string OnRequestInformation(ShortCutWidget widget)
        {
            if (widget.Data is ListItemsItem)
            {
                ListItemsItemMeta meta = PlugIn.DownloadItemList.GetMeta((ListItemsItem)widget.Data);
                // Both values come from the item's meta record; when no record exists, the text
                // names the item instead.
                if (meta != null) return "#symbols: " + meta.GetItem<int>("QuantityOfSymbols").ToString() + ", Last used: " + GetDaysSinceLastUse(meta.GetItem<DateTime>("LastUsed"));
                else return "No information on " + ((ListItemsItem)widget.Data).Name + " was found.";
            }
            else
            {
                return string.Empty;
            }
        }

        public WidgetItemState GetCurrentState(ShortCutWidget widget)
        {
            return WidgetItemState.Default;
        }

        string GetDaysSinceLastUse(DateTime date)
        {
            // Counts whole elapsed 24-hour periods, not calendar days. So 30 hours ago gives 1,
            // "Yesterday", and 23 hours ago gives "Today" even across midnight. Spans over 1000
            // days give an empty string.
            TimeSpan span = DateTime.Now.Subtract(date);
            if (span.Days == 0) return "Today";
            else if (span.Days == 1) return "Yesterday";
            else if (span.Days > 1000) return string.Empty;
            else return span.Days.ToString() + " days ago.";
        }

        public System.Collections.Generic.List<QualaTra.Structs.MenuItemWidget> OnRequestMenuItems(QualaTra.Structs.ShortCutWidget widget)
        {
            // The three entries map to OpenDownloader, StartDownloader and
            // DownloadItemsWithDefaultSettings, in that order.
            return new System.Collections.Generic.List<MenuItemWidget>(new MenuItemWidget[] { 
                new MenuItemWidget("Open downloader", null, new EventHandler(OpenDownloader)),
                new MenuItemWidget("Start downloading with settings", null, new EventHandler(StartDownloader)),
                new MenuItemWidget("Start downloading without settings", null,  new EventHandler(DownloadItemsWithDefaultSettings))
            });
        }

        internal void OpenDownloader(object sender, EventArgs e)
        {
            // These handlers cast sender to ShortCutWidget, so they must be invoked with the
            // widget as the sender rather than a menu control.
            ShortCutWidget widget = (ShortCutWidget)sender;
            if (widget.Data is ListItemsItem)
            {
                PlugIn.OpenDownloader((ListItemsItem)widget.Data);
            }
            else
            {
                MessageBox.Show("This shortcut is not associated with a download application or downloader.", "QualaTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal void StartDownloader(object sender, EventArgs e)
        {
            ShortCutWidget widget = (ShortCutWidget)sender;
            if (widget.Data is ListItemsItem)
            {
                PlugIn.StartDownloader((ListItemsItem)widget.Data);
            }
            else
            {
                MessageBox.Show("This shortcut is not associated with a download application or downloader.", "QualaTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal void DownloadItemsWithDefaultSettings(object sender, EventArgs e)
        {
            ShortCutWidget widget = (ShortCutWidget)sender;
            if (widget.Data is ListItemsItem)
            {
                PlugIn.DownloadItemsWithDefaultSettings((ListItemsItem)widget.Data);
            }
            else
            {
                MessageBox.Show("This shortcut is not associated with a download application or downloader.", "QualaTra", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
