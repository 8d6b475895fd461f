/*
 * Turns captured POST data into a name/value dictionary and shows it in a DetectPostFields popup.
 * It keeps at most one popup from this controller open by closing the previous one first. Each
 * popup is owned by the parent form and placed so that its bottom-right corner meets the parent's.
 */
using System;
using System.Collections.Generic;
using QualaTra.Structs;
using System.Windows.Forms;

namespace QualaTra.ValmeDex
{
    public class DetectionController
    {
        #region Members
        private IDetectFieldInterface myParent;
        private DownloadItem item;
        /// <summary>
        /// The popup opened last, kept so that the next call can close it.
        /// </summary>
        DetectPostFields detectPostFields;
        #endregion Members

        #region Constructors

        public DetectionController(IDetectFieldInterface myParent, DownloadItem item)
        {
            this.myParent = myParent;
            this.item = item;
        }

        #endregion Constructors
        #region Properties

        public IDetectFieldInterface MyParent
        {
            get { return myParent; }
            set { myParent = value; }
        }

        public DownloadItem Item
        {
            get { return item; }
            set { item = value; }
        }
        #endregion Properties
        
        #region Events
        /// <summary>
        /// Unlike the string overload, an empty dictionary shows nothing and leaves any earlier
        /// popup open. No headers are passed to the popup.
        /// </summary>
        internal void AddValues(Dictionary<string, string> fields, string url)
        {
            if (fields.Count > 0)
            {
                if (detectPostFields != null && !detectPostFields.IsDisposed)
                    detectPostFields.Close();

                DetectPostFields frm = new DetectPostFields(fields, url, myParent);
                frm.Owner = myParent.GetForm();
                System.Drawing.Rectangle bounds = myParent.GetBounds();
                frm.StartPosition = FormStartPosition.Manual;
                // Example: parent bounds at (100, 50) sized 1080x696 with a 300x200 popup give
                // (100+1080-300, 50+696-200) = (880, 546).
                frm.Location = new System.Drawing.Point(bounds.Width + bounds.X - frm.Width, bounds.Height + bounds.Y - frm.Height);
                frm.Show();
                detectPostFields = frm;
            }
        }

        /// <summary>
        /// A null or empty body shows nothing. A non-empty body with no pairs still replaces the
        /// popup with an empty one.
        /// </summary>
        internal void AddValues(string postData, string url, string headers)
        {
            if (!string.IsNullOrEmpty(postData))
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();

                // Example: "a=1&b=&a=2&c" gives a="2" and b="". Each pair is split at its first
                // '=', later duplicates overwrite earlier ones, and parts without '=' are dropped.
                // Keys and values keep their URL encoding.
                string[] parameters = postData.Split(new char[] { '&' });
                foreach (string parameter in parameters)
                {
                    int idx = parameter.IndexOf('=');
                    if (idx >= 0)
                    {
                        string key = parameter.Substring(0, idx);
                        string value = string.Empty;
                        if (parameter.Length > idx + 1)
                            value = parameter.Substring(idx + 1);

                        if (fields.ContainsKey(key))
                            fields[key] = value;
                        else
                            fields.Add(key, value);
                    }
                }

                if (detectPostFields != null && !detectPostFields.IsDisposed)
                    detectPostFields.Close();

                DetectPostFields frm = new DetectPostFields(fields, url, myParent);
                frm.Headers = headers;
                frm.Owner = myParent.GetForm();
                System.Drawing.Rectangle bounds = myParent.GetBounds();
                frm.StartPosition = FormStartPosition.Manual;
                frm.Location = new System.Drawing.Point(bounds.Width + bounds.X - frm.Width, bounds.Height + bounds.Y - frm.Height);
                frm.Show();
                detectPostFields = frm;
            }
        }
        #endregion Events
    }
}
