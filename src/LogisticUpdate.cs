/*
 * A form that, once shown, walks the FileList entries of a supplied XML manifest and updates each
 * file whose whoupdate matches this install's "whoupdate" setting (or is "0") and whose version
 * differs from the one stored in app settings. Each such file is downloaded into a temp folder,
 * copied over the file beside the executable, and its new version recorded through Util.SetValue.
 * Any exception shows a message and ends the process.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace logisticUpdate
{
    public class LogisticUpdate : Form
    {
        /// <summary>
        /// getInstance creates the form once; later calls return it and ignore their doc argument.
        /// </summary>
        private static LogisticUpdate instance;
        private XmlDocument doc;
        private Label label = new Label();
        private ProgressBar bar = new ProgressBar();

        private LogisticUpdate(XmlDocument doc)
        {
            this.doc = doc;
            Text = "程序更新";
            ClientSize = new System.Drawing.Size(320, 80);
            StartPosition = FormStartPosition.CenterScreen;
            label.SetBounds(12, 12, 296, 20);
            bar.SetBounds(12, 40, 296, 24);
            Controls.Add(label);
            Controls.Add(bar);
        }

        public static LogisticUpdate getInstance(XmlDocument doc)
        {
            if (instance == null)
            {
                instance = new LogisticUpdate(doc);
            }
            return instance;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // If Program.isRun reports true, the process exits before any file is touched.
            if (Program.isRun())
            {
                Environment.Exit(0);
            }
            try
            {
                string url = ConfigurationManager.AppSettings["url"];
                string me = ConfigurationManager.AppSettings["whoupdate"];
                XmlNodeList list = doc.SelectSingleNode("Product/FileList").ChildNodes;
                bar.Maximum = list.Count;
                using (WebClient wc = new WebClient())
                {
                    foreach (XmlNode nd in list)
                    {
                        string name = nd.SelectSingleNode("name").InnerText.Trim();
                        string version = nd.SelectSingleNode("version").InnerText.Trim();
                        string whoupdate = nd.SelectSingleNode("whoupdate").InnerText.Trim();
                        // The text after the first '/' is both the local path and the settings
                        // key, e.g. "bin/a.dll" gives "a.dll"; with no '/', IndexOf returns -1 and
                        // the whole name is kept.
                        string path = name.Substring(name.IndexOf('/') + 1);
                        if ((me.Equals(whoupdate) || whoupdate.Equals("0")) && !version.Equals(ConfigurationManager.AppSettings[path]))
                        {
                            label.Text = "正在更新 " + path;
                            // Lets the label repaint before the blocking download.
                            Application.DoEvents();
                            string temp = Application.StartupPath + "/temp/" + path;
                            wc.DownloadFile(new Uri(new Uri(url), name), temp);
                            File.Copy(temp, Application.StartupPath + "/" + path, true);
                            Util.SetValue(path, version);
                        }
                        // Advances for skipped entries too, so the bar ends at Maximum.
                        bar.Value++;
                    }
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show("网络异常！程序更新失败！" + e1.Message);
                Environment.Exit(0);
            }
            Close();
        }
    }
}
