/*
 * Runs before the main logistic.exe program to update it. It makes a temp folder beside the
 * executable and checks for a network connection through wininet. It then downloads an XML
 * manifest from the "url" app setting and compares each listed file's version with a local app
 * setting. If an entry for this machine or for everyone has a different version, it shows the
 * LogisticUpdate form with the whole manifest. It then starts logistic.exe and exits; errors
 * appear in a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Configuration;
using System.Runtime.InteropServices;

namespace logisticUpdate
{
    static class Program
    {

        public static bool IsConnectedToInternet()
        {
            ConnectionState flags = 0;
            // Only the boolean result is used; the connection-type flags the call writes into
            // flags are ignored.
            return InternetGetConnectedState(ref flags, 0);
        }

        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState", CharSet = CharSet.Auto)]
        private extern static bool InternetGetConnectedState(ref ConnectionState lpdwFlags, int dwReserved);
        /// <summary>
        /// Bit values match the wininet connection flags, so several can be set together.
        /// </summary>
        enum ConnectionState
        {
            INTERNET_CONNECTION_MODEM = 1,
            INTERNET_CONNECTION_LAN = 2,
            INTERNET_CONNECTION_PROXY = 4,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // The folder is created before the network check, so it exists even when the
                // updater stops because the machine is offline.
                if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + "/temp"))
                {
                    System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "/temp");
                }
                // When offline, the updater returns without starting logistic.exe.
                if (!IsConnectedToInternet())
                {
                    System.Windows.Forms.MessageBox.Show(null, "您的电脑没有连接到网络，请检查网络连接是否正常！", "网络异常",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                checkUpdate();
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("程序更新失败！" + e1.Message);
            }
        }

        public static void checkUpdate()
        {
            WebClient wc = new WebClient();
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the downloaded manifest from loading external DTDs or
            // entities.
            doc.XmlResolver = null;
            try
            {
                using (wc)
                using (Stream stream = wc.OpenRead(ConfigurationManager.AppSettings["url"]))
                {
                    doc.Load(stream); //执行文件或DLL文件下载地址
                }
                XmlNode node = doc.SelectSingleNode("Product/FileList");
                foreach (XmlNode nd in node.ChildNodes)
                {
                    string name = nd.SelectSingleNode("name").InnerText.Trim();
                    string serverVersion = nd.SelectSingleNode("version").InnerText.Trim();
                    // Drops everything up to the first slash to form the local setting key:
                    // "bin/a.dll" gives "a.dll", "a.exe" stays "a.exe", "x/y/z.dll" gives
                    // "y/z.dll".
                    string path = name.Substring(name.IndexOf('/') == -1 ? 0 : name.IndexOf('/') + 1);
                    string whoupdate = nd.SelectSingleNode("whoupdate").InnerText.Trim();
                    string localVersion = ConfigurationManager.AppSettings[path];
                    string me = ConfigurationManager.AppSettings["whoupdate"];
                    // "0" targets every machine. Any string difference counts as an update, not
                    // only a newer version, and a missing local key is null, which also triggers
                    // it.
                    if ((me.Equals(whoupdate) || whoupdate.Equals("0")) && !serverVersion.Equals(localVersion))
                    {
                        // Application.Run blocks until the form closes; the break keeps it to one
                        // form, which receives the full manifest.
                        Application.Run(LogisticUpdate.getInstance(doc));
                        break;
                    }
                }
                // Reached whether or not an update ran.
                Process.Start(Application.StartupPath + "\\logistic.exe");
                Environment.Exit(0);
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("网络异常！程序更新失败！" + e1.Message);
            }
        }

public static bool isRun()
{
    Process[] arr = Process.GetProcessesByName("logistic");
    // Only the first matching process is checked.
    if (arr.Length >= 1)
    {
        arr[0].EnableRaisingEvents = true;
        if (!arr[0].HasExited)
        {
            MessageBox.Show("已有另一个程序正在运行中,请关闭后再运行!");
            return true;
        }
    }
    return false;
}
}
}
