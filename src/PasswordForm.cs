/*
 * Puts a USB-drive tool behind a password dialog and keeps its settings in an encrypted file
 * inside a hidden ".cfg" folder at the root of the drive the program runs from. On load, the form
 * exits if another copy of the program is running. It may call a native write-protect routine,
 * creates the settings file if it is missing or rebuilds it when its version is not "1.0.0", and
 * then parses it into static GlobalInfo fields. Those fields hold the form's labels and the
 * password settings. EncryptFile writes the file and DecryptFile reads it back, both through
 * CreateRijndael with one passphrase and a salt stored in the file. Pressing Enter and clicking OK
 * run the same password check: a match opens UsbStealthForm, and each miss is counted up to a
 * limit.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Threading;
using System.Management;
using System.Text.RegularExpressions;

namespace UsbStealth
{
    public partial class PasswordForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// P/Invoke loads the native library the first time WriteProtectOff is called, not when the
        /// form is built, so the current directory and the file check in passwordForm_Load are
        /// already in effect by then.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@".cfg\UsbWriteProtect.dll")]
        public static extern int WriteProtectOff();

        /// <summary>
        /// Counts wrong passwords for the life of this form instance. It starts at 0, and the two
        /// password handlers only ever increment it.
        /// </summary>
        int iMissCount;

        /// <summary>
        /// These are the setting keys. CreatCfg writes them as "key=value" lines, and getCfg
        /// matches them case-insensitively against each decrypted line.
        /// </summary>
        string form_password_check = "form_password_check";
        string label_password = "label_password";
        string form_main = "form_main";
        string label_target_driver = "label_target_driver";
        string title = "title";
        string help_url = "help_url";
        string button_exit = "button_exit";
        string button_password = "button_password";
        string button_setting = "button_setting";
        string msg001 = "msg001";
        string msg002 = "msg002";
        string msg003 = "msg003";
        string msg004 = "msg004";
        string set_password = "set_password";
        string user_Password = "user_password";
        string admin_Password = "admin_password";
        string password_Miss = "password_miss";
        string set_exclude_file_and_filder = "set_exclude_file_and_filder";
        string form_password_set = "form_password_set";
        string chk_All_On_OFF = "chk_All_On_OFF";
        string button_ok = "button_ok";
        string form_setting_set = "form_setting_set";
        string button_up = "button_up";
        string button_cancel = "button_cancel";
        string usb_pid = "usb_pid";
        string sharedfolder= "sharedfolder";
        string appVer = "appVer";
        /// <summary>
        /// This is the miss limit. passwordForm_Load replaces it with the parsed password_miss
        /// value, and it stays 20 when that value does not parse.
        /// </summary>
        int iMaxCount = 20;
        string UsbStealth_Getinfo = "UsbStealth_Getinfo.exe";

        /// <summary>
        /// This marker is encrypted right after the plaintext length. DecryptFile compares it
        /// before reading any content, so a wrong passphrase or a foreign file is rejected early.
        /// </summary>
        private const UInt64 FC_TAG = 18158797384510146255;
        /// <summary>
        /// Chunk size used by DecryptFile. For example, a 5000-byte plaintext is read as one
        /// 3072-byte chunk plus 1928 leftover bytes.
        /// </summary>
        private const int BUFFER_SIZE = 3072;

        /// <summary>
        /// One shared cryptographic random source supplies the IV and salt for every EncryptFile
        /// call.
        /// </summary>
        static RandomNumberGenerator rand = new RNGCryptoServiceProvider();


        public PasswordForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once when the form loads. Its order matters: the duplicate-instance exit comes
        /// first, the settings file must exist before getCfg reads it, and labels are set only
        /// after parsing.
        /// </summary>
        private void passwordForm_Load(object sender, EventArgs e)
        {
            // Any exception that escapes the inner steps is swallowed here, so the form still
            // shows with whatever labels were already set.
            try
            {
                string sFlg = "0";

                string sExe;
                sExe = Application.ExecutablePath;
                string sExeName;
                // Takes the file name after the last backslash. For example, "E:\Tools\App.exe"
                // gives "App.exe".
                sExeName = sExe.Substring(sExe.LastIndexOf("\\") + 1);

                // Process names carry no extension, so ".exe" or ".EXE" is stripped before the
                // lookup. The count includes this process, so more than one means another copy is
                // already running.
                System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName(sExeName.Replace(".exe", "").Replace(".EXE", ""));
                if (ps.Length > 1)
                {
                    sFlg = "1";
                    Hide();
                    ShowInTaskbar = false;
                   // Environment.Exit ends the process at once, so any run that reaches the later
                   // sFlg check still has sFlg equal to "0".
                   System.Environment.Exit(0);
                }

                // The write-protect step runs only when exactly one process named "UsbStart"
                // exists. Zero or several such processes skip it.
                if (GetProcessesByNameNum("UsbStart")==1)
                {
                    string ss;
                    // Substring(0, 3) keeps just the drive root of the base directory. For
                    // example, "E:\Tools\" becomes "E:\", giving "E:\.cfg\UsbWriteProtect.dll".
                    ss = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + @".cfg\UsbWriteProtect.dll";
                    if (!File.Exists(ss))
                    {
                        MessageBox.Show("UWP file is not found!!");
                        Hide();
                        ShowInTaskbar = false;
                        System.Environment.Exit(0);
                    }
                    else 
                    {
                        try
                        {
                            string DriveName;
                            DriveName = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3);
                            string sUdrive;
                            sUdrive = DriveName + ".cfg";
                            // The current directory is switched to the drive's .cfg folder before
                            // the native call, which is the point at which the library is loaded.
                            Directory.SetCurrentDirectory(sUdrive);

                            WriteProtectOff();
                            // Gives the native routine a short pause before the settings file is
                            // touched.
                            System.Threading.Thread.Sleep(100);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            Hide();
                            ShowInTaskbar = false;
                            System.Environment.Exit(0);
                        }
                    }
                }
                    //cfgファイルの生成
                string sPath;
                // The settings file always sits in the ".cfg" folder at the drive root, whatever
                // subfolder the program runs from.
                sPath= AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + @".cfg\SetStealth.cfg";
                if (!File.Exists(sPath))
                {
                    CreatCfg(sPath);
                }
                getCfg();//cfgの読込む
                
                // A parsed version other than "1.0.0" makes the code delete and rebuild the file
                // with defaults and parse it again. CreatCfg always writes appVer=1.0.0, so the
                // second pass matches. The Normal attribute is set first so that a read-only or
                // hidden file can still be deleted.
                if (!GlobalInfo.AppVer.Equals("1.0.0"))
                {
                    try
                    {
                        File.SetAttributes(sPath, FileAttributes.Normal);
                        File.Delete(sPath);
                        CreatCfg(sPath);
                        getCfg();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }

                if (!GlobalInfo.Usb_pid.Trim().Equals(""))
                {
                    if (GlobalInfo.Usb_pid.Trim().Equals("NoCheck"))
                    {
                    }
                }
                try {
                    // A value that does not parse throws, and the empty catch keeps the previous
                    // limit.
                    iMaxCount = Convert.ToInt32(GlobalInfo.Password_Miss);
                }
                catch { }
                if (sFlg.Equals("0"))
                {
                    setlblvalue();
                }
                // An empty set_password means no login is needed. The main form opens at once and
                // this form hides itself instead of closing.
                if (GlobalInfo.Set_password.Trim().Equals(""))
                {
                    UsbStealthForm frm = new UsbStealthForm();
                    frm.Show();
                    TopMost = false;
                    Hide();
                    ShowInTaskbar = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Tests whether the .cfg folder accepts new files. It creates a timestamp-named file and
        /// writes one space to it. The result is true when creation or writing throws, and false
        /// when they succeed.
        /// </summary>
        private bool isProtect()
        {
            bool bFlg = true;
            // The name is "ABC", the date as yyyyMMdd, the time as HHmmss, then "987". Because it
            // changes every second, repeated checks rarely reuse an existing name.
            String strDat = "ABC" + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HHmmss") + "987";

            string dllFilePath = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + @".cfg\" + strDat;
            
            FileStream fs = null;
            StreamWriter sw =null;
            try
            {
                //ファイルの作成
                fs = new FileStream(dllFilePath, FileMode.Create);

                //作成したファイルに書き込む
                sw = new StreamWriter(fs);
                sw.Write(" ");

                //ファイルを閉じる
                sw.Flush();
                sw.Close();
                fs.Close();
                
                // bFlg is cleared before the delete, so the result stays false even if File.Delete
                // then throws into the catch.
                bFlg = false;
                File.Delete(dllFilePath);
            }
            catch 
            {
                //FileStreamの開放
                if (sw != null)
                { sw.Close(); }
                // The catch closes whichever streams were opened before the failure. The writer is
                // closed first because it sits on top of the file stream.
                if (fs != null)
                {   fs.Close(); }
            }
            return bFlg;
        }
        private int GetProcessesByNameNum(string strExeName)
        {
            // Returns how many running processes have this name after lowercasing it and removing
            // ".exe". For example, "UsbStart" gives the count of processes named "usbstart".
            return System.Diagnostics.Process.GetProcessesByName(strExeName.ToLower().Replace(".exe", "")).Length;
        }
        private string getUserPassword()
        {
            // Always returns an empty string.
            return "";
        }

        /// <summary>
        /// Switches the current directory to the drive's .cfg folder as a side effect and returns
        /// an empty string.
        /// </summary>
        private string getAdminPassword()
        {
            string password = "";
            string sDCT;
            sDCT = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3);
            string sCfg;
            sCfg = sDCT + @".cfg";
            Directory.SetCurrentDirectory(sCfg);
            return password;
        }
        private string getPassWordMiss()
        {
            // Always returns the fixed text "0,20".
            return "0,20";
        }
        /// <summary>
        /// Reads a binary value from a fixed subkey under HKEY_CURRENT_USER and decodes it as text.
        /// The result is empty when the key or the value is missing, because the resulting null
        /// reference is caught.
        /// </summary>
        private string GetPassword(string ValueName)
        {
            string password = "";

            string subKey = @"SOFTWARE\ContentGuard";

            try {
                Microsoft.Win32.RegistryKey rkey =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    subKey);
                byte[] crypt = (byte[])rkey.GetValue(ValueName);
                byte[] passw = new byte[crypt.Length];
                rkey.Close();
                for (int i = 0; i < crypt.Length; i++)
                {
                    // Each byte is XORed with 0x55 and stored in mirrored position, so the byte
                    // order is reversed. For example, input bytes [a, b, c] become [c^0x55,
                    // b^0x55, a^0x55].
                    passw[crypt.Length - i - 1] = (byte)(crypt[i] ^ 0x55);
                }
                // GetEncoding(0) uses the system's default ANSI code page, so the decoded text
                // depends on the machine's locale.
                password = System.Text.Encoding.GetEncoding(0).GetString(passw);
                // Cuts the text at the first NUL. With no NUL, IndexOf returns -1 and Substring
                // throws. The catch then shows the message, but password already holds the full
                // decoded string and is returned.
                password = password.Substring(0, password.IndexOf('\0'));
            }
            catch
            {
                MessageBox.Show("エラーが発生しました。");
            }
            return password;
        }
        //----------Main Code Statr----------
        private void CreatCfg(string strFileCfgPath)
        {
            // Builds the default settings as CRLF-terminated "key=value" lines in the order getCfg
            // expects. The empty entries become blank lines, which getCfg skips because they
            // contain no key.
            StringBuilder WriteCfg = new StringBuilder();
            WriteCfg.Append(getString(set_password + "="));
            WriteCfg.Append(getString(set_exclude_file_and_filder + "="));
            WriteCfg.Append(getString(sharedfolder + "="+ "Document|top"));
            // Keys here are written in mixed case, such as "user_Password". getCfg lowercases both
            // sides, so they still match the lowercase key fields.
            WriteCfg.Append(getString("user_Password=0"));
            WriteCfg.Append(getString("admin_Password=0"));
            WriteCfg.Append(getString("password_Miss=20"));
            WriteCfg.Append(getString(""));
            WriteCfg.Append(getString(title + "=UsbStealth Ver 3.0"));
            WriteCfg.Append(getString(help_url + "=http://www.usbtools.example/memory/usb_stealth_help.html"));
            WriteCfg.Append(getString(form_password_check + "=Login"));
            WriteCfg.Append(getString(label_password + "=Password"));
            WriteCfg.Append(getString(""));
            WriteCfg.Append(getString(form_main + "=UsbStealth"));
            WriteCfg.Append(getString("label_stealth_mode=Stealth MODE"));
            WriteCfg.Append(getString(label_target_driver + "=Target Drive"));
            WriteCfg.Append(getString(button_ok + "=OK"));
            WriteCfg.Append(getString(""));
            WriteCfg.Append(getString(button_exit + "=EXIT"));
            WriteCfg.Append(getString(button_password + "=Password"));
            WriteCfg.Append(getString(button_setting + "=Stealth Setting"));
            WriteCfg.Append(getString(form_password_set + "=Password Setting"));
            WriteCfg.Append(getString(form_setting_set + "=Stealth Setting"));
            WriteCfg.Append(getString(chk_All_On_OFF + "=ALL-ON/ALL-OFF"));
            WriteCfg.Append(getString(""));
            WriteCfg.Append(getString(button_up + "=UP"));
            WriteCfg.Append(getString(button_cancel + "=CANCEL"));
            WriteCfg.Append(getString(""));
            WriteCfg.Append(getString(msg001 + "=Password Error"));
            WriteCfg.Append(getString(msg002 + "=Success"));
            WriteCfg.Append(getString(msg003 + "=ERROR"));
            WriteCfg.Append(getString(msg004 + "=USB Infomation Error"));
            WriteCfg.Append(getString(appVer + "=1.0.0"));
            // usb_pid takes GlobalInfo.SrgsPID when it is not blank. Otherwise it defaults to
            // "5100".
            if (GlobalInfo.SrgsPID.Trim().Equals(""))
            {
                WriteCfg.Append(getString(usb_pid + "=5100"));
            }
            else
            {
                WriteCfg.Append(getString(usb_pid + "=" + GlobalInfo.SrgsPID));
            }
            string strDir;
            strDir = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + @".cfg";
            // The .cfg folder is created only when missing. It is then marked System and Hidden by
            // adding those flags to its current attributes.
            if (!Directory.Exists(strDir))
            {

                Directory.CreateDirectory(strDir);
                FileAttributes att = File.GetAttributes(strDir);
                File.SetAttributes(strDir, att | FileAttributes.System | FileAttributes.Hidden);
            }

            string strPass = "asdf";
            // NUL characters are removed before encryption. getCfg decrypts with the same
            // passphrase, so the two must stay identical.
            EncryptFile(WriteCfg.ToString().Replace("\0", ""), strFileCfgPath, strPass);//暗号化して上記で作成したパスで保存します。パスワードはasdfとします。    
        }
        /// <summary>
        /// Returns the string with CRLF appended. An empty input yields a lone CRLF, which becomes
        /// a blank line.
        /// </summary>
        private string getString(string str)
        {
            StringBuilder WriteCfg = new StringBuilder();
            WriteCfg.Append(str);
            WriteCfg.Append("\r\n");

            return WriteCfg.ToString();
        }

        /// <summary>
        /// Searches WMI for USB controller-device links and takes the product ID from each device
        /// ID. It stops at the first ID that equals GlobalInfo.Usb_pid. If none matches, it returns
        /// the last ID seen, or "0000" when no entry matches the VID/PID pattern.
        /// </summary>
        private string GetUPID()
        {
            string uPID = "0000";
            
            ManagementObjectCollection collection;
            
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice");
            collection = searcher.Get();

            foreach (ManagementObject device in collection)
            {
                try
                {
                    // The Dependent reference has the form "...DeviceID=\"...\"", so the text
                    // after the first '=' holds the device ID that the regex then searches.
                    string deviceId = (device["Dependent"] as string).Split('=')[1];
                    Match m = Regex.Match(deviceId, @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");
                    
                    if (m.Success)
                    {
                        string[] ss = m.Value.Split('&');
                        // For example, a match of "VID_1234&PID_5100" splits into "VID_1234" and
                        // "PID_5100", leaving uPID as "5100".
                        uPID = ss[1].Replace("PID_", "");
                        if (uPID.Equals(GlobalInfo.Usb_pid.Trim()))
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one device is shown to the user, and the loop goes on with the
                    // next device.
                    MessageBox.Show(ex.Message);
                }
                
            }
            collection.Dispose();
            searcher.Dispose();

            return uPID;
        }
        private void setlblvalue()
        {
            // The form title comes from the form_password_check setting, with any "1.0" in it
            // replaced by "2.0".
            this.Text = GlobalInfo.Form_password_check.Trim().Replace("1.0", "2.0");
            lblPassword.Text = GlobalInfo.Label_password;
            button1.Text = GlobalInfo.Button_ok;
            lblMessage.Text = "";
        }

        /// <summary>
        /// Decrypts the settings file and assigns each recognised line to its GlobalInfo field. An
        /// empty decrypt result, whether from a missing file, a wrong passphrase or a failed check,
        /// shows an error and asks the application to exit. Every exception is swallowed.
        /// </summary>
        private void getCfg()
        {
            try
            {
                string strFilePath = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + @".cfg\SetStealth.cfg";
                string strPass = "asdf";
                string strWriteCfg = DecryptFile(strFilePath, strPass);

                if (!strWriteCfg.Trim().Equals(""))
                {
                    // Split on '\n' leaves a trailing '\r' on each CRLF line, which the Replace
                    // calls in each branch remove.
                    foreach (string str in strWriteCfg.Split('\n'))
                    {
                        // Each line goes to the first key in this chain that it contains anywhere,
                        // so the order of checks matters whenever one key appears inside another
                        // line. The value starts at the key's length plus one, which assumes the
                        // key begins the line and is followed by '='. For example,
                        // "msg001=Password Error" gives i = 7 and the value "Password Error".
                        if (str.Trim().ToLower().Contains(form_password_check.ToLower()))
                        {
                            int i = form_password_check.Length + 1;
                            GlobalInfo.Form_password_check = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(label_password.ToLower()))
                        {
                            int i = label_password.Length + 1;
                            GlobalInfo.Label_password = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(form_main.ToLower()))
                        {
                            int i = form_main.Length + 1;
                            GlobalInfo.Form_main = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(label_target_driver.ToLower()))
                        {
                            int i = label_target_driver.Length + 1;
                            GlobalInfo.Label_target_driver = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(button_exit.ToLower()))
                        {
                            int i = button_exit.Length + 1;
                            GlobalInfo.Button_exit = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(button_password.ToLower()))
                        {
                            int i = button_password.Length + 1;
                            GlobalInfo.Button_password = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(button_setting.ToLower()))
                        {
                            int i = button_setting.Length + 1;
                            GlobalInfo.Button_setting = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(form_password_set.ToLower()))
                        {
                            int i = form_password_set.Length + 1;
                            GlobalInfo.Form_password_set = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(button_ok.ToLower()))
                        {
                            int i = button_ok.Length + 1;
                            GlobalInfo.Button_ok = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(chk_All_On_OFF.ToLower()))
                        {
                            int i = chk_All_On_OFF.Length + 1;
                            GlobalInfo.Chk_All_On_OFF = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(sharedfolder.ToLower()))
                        {
                            int i = sharedfolder.Length + 1;
                            GlobalInfo.Sharedfolder = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(appVer.ToLower()))
                        {
                            int i = appVer.Length + 1;
                            GlobalInfo.AppVer = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(msg001.ToLower()))
                        {
                            int i = msg001.Length + 1;
                            GlobalInfo.Msg001 = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(msg002.ToLower()))
                        {
                            int i = msg002.Length + 1;
                            GlobalInfo.Msg002 = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(msg003.ToLower()))
                        {
                            int i = msg003.Length + 1;
                            GlobalInfo.Msg003 = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(msg004.ToLower()))
                        {
                            int i = msg004.Length + 1;
                            GlobalInfo.Msg004 = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(set_password.ToLower()))
                        {
                            int i = set_password.Length + 1;
                            GlobalInfo.Set_password = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(set_exclude_file_and_filder.ToLower()))
                        {
                            int i = set_exclude_file_and_filder.Length + 1;
                            GlobalInfo.Set_exclude_file_and_filder = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(user_Password.ToLower()))
                        {
                            int i = user_Password.Length + 1;
                            GlobalInfo.User_Password = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(admin_Password.ToLower()))
                        {
                            int i = admin_Password.Length + 1;
                            GlobalInfo.Admin_Password = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(password_Miss.ToLower()))
                        {
                            int i = password_Miss.Length + 1;
                            GlobalInfo.Password_Miss = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(button_up.ToLower()))
                        {
                            int i = button_up.Length + 1;
                            GlobalInfo.Button_up = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(button_cancel.ToLower()))
                        {
                            int i = button_cancel.Length + 1;
                            GlobalInfo.Button_cancel = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(form_setting_set.ToLower()))
                        {
                            int i = form_setting_set.Length + 1;
                            GlobalInfo.Form_setting_set = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(title.ToLower()))
                        {
                            int i = title.Length + 1;
                            GlobalInfo.Title = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(help_url.ToLower()))
                        {
                            int i = help_url.Length + 1;
                            GlobalInfo.Help_url = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                        else if (str.Trim().ToLower().Contains(usb_pid.ToLower()))
                        {
                            int i = usb_pid.Length + 1;
                            GlobalInfo.Usb_pid = str.Substring(i, (str.Length - i)).Replace("\r", "");
                        }
                    }
                }
                else
                {
                    // Application.Exit lets the message loop end rather than stopping the process
                    // at once, so Load continues after getCfg returns.
                    MessageBox.Show("cfg file is not found", "ERROR");
                    Hide();
                    ShowInTaskbar = false;
                    Application.Exit();
                }
            }
            catch (Exception)
            {
            }
        }

        //ファイルを復号化して、文字列として返す
        private string DecryptFile(string inFile, string password)
        {
            // Reads a file in the layout written by EncryptFile: a 16-byte IV and a 16-byte salt
            // in clear text, then an encrypted 8-byte length, an 8-byte marker, the plaintext and
            // its 32-byte SHA-256 hash. It returns the plaintext as UTF-8, or an empty string when
            // any check or read fails.
            FileStream inFs = null;
            try
            {
                //入力ファイルを開く
                inFs = System.IO.File.OpenRead(inFile);

                byte[] buffer = new byte[BUFFER_SIZE];
                MemoryStream plain = new MemoryStream();

                int bytesRead = -1;
                int totalBytesRead = 0;
                int totalBytesWritten = 0;
                //復号化ストリーム
                //まずはじめに、16バイトのIVを読み込む
                byte[] iv = new byte[16];
                // The IV and salt are read before any decryption because the key is derived from
                // the salt and the decryptor needs the IV.
                inFs.Read(iv, 0, 16);
                //16バイトのソルトを読み込む
                byte[] salt = new byte[16];
                inFs.Read(salt, 0, 16);
                //RijndaelManagedオブジェクトの作成
                //復号化の場合は、IVは事前にわかる必要がある
                SymmetricAlgorithm sa = CreateRijndael(password, salt);
                sa.IV = iv;

                totalBytesRead = 32;

                long plainTextSize = -1;
                //ハッシュ作成
                HashAlgorithm hash = SHA256.Create();
                //SHA256を作成する

                //CryptoStreamの作成
                //NullStreamクラスは、空のストリーム
                CryptoStream outStream =
                    new CryptoStream(inFs, sa.CreateDecryptor(), CryptoStreamMode.Read);
                CryptoStream hashStream = new CryptoStream(Stream.Null, hash, CryptoStreamMode.Write);

                //復号化されたバイトを読み込む長さを取得
                BinaryReader decReader = new BinaryReader(outStream);
                // The first decrypted 8 bytes give the plaintext length, which sets how many
                // chunks to read before the hash begins.
                plainTextSize = decReader.ReadInt64();
                ulong tag = decReader.ReadUInt64();
                // A marker mismatch usually means the passphrase or salt produced the wrong key.
                // The empty result still passes through finally, which closes the file.
                if (FC_TAG != tag)
                {
                    return "";
                }
                // The length is split into whole chunks plus a remainder. For example, 5000 bytes
                // give numReads = 1 and slop = 1928.
                long numReads = plainTextSize / BUFFER_SIZE;
                long slop = plainTextSize % BUFFER_SIZE;

                int i = 0;
                for (i = 0; i < numReads; i++)
                {
                    // Each decrypted chunk goes both into the hash and into the plaintext buffer.
                    // A short read leaves totalBytesWritten below plainTextSize, and the check
                    // after the hash then rejects the file.
                    bytesRead = outStream.Read(buffer, 0, buffer.Length);
                    hashStream.Write(buffer, 0, bytesRead);
                    plain.Write(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                    totalBytesWritten += bytesRead;
                }
                if (slop > 0)
                {
                    bytesRead = outStream.Read(buffer, 0, (int)slop);
                    hashStream.Write(buffer, 0, bytesRead);
                    plain.Write(buffer, 0, bytesRead);
                    totalBytesRead += bytesRead;
                    totalBytesWritten += bytesRead;
                }

                //ハッシュ値の計算を終了
                hashStream.Flush();
                // The hash stream must be closed before hash.Hash is read, because closing it
                // finalises the digest.
                hashStream.Close();

                byte[] rhash = hash.Hash;
                //ストリームから、ファイルの最後からドキュメントハッシュを読み込み、
                //検証する
                byte[] shash = new byte[hash.HashSize / 8];
                // The stored hash follows the plaintext inside the encrypted stream. It must be
                // read in full and equal the recomputed hash.
                bytesRead = outStream.Read(shash, 0, shash.Length);
                if (shash.Length != bytesRead || !CheckByteArrays(shash, rhash))
                {
                    return "";
                }
                if (totalBytesWritten != plainTextSize)
                {
                    //失敗した場合
                    return "";
                }

                if (inFs != null) { inFs.Close(); }

                return System.Text.Encoding.UTF8.GetString(plain.ToArray());
            }
            catch
            {
                return "";
            }
            finally
            {
                if (inFs != null) { inFs.Close(); }
            }
        }
        //2つのバイト型配列が等しいかどうか確認する
        private static bool CheckByteArrays(byte[] b1, byte[] b2)
        {
            if (b1.Length == b2.Length)
            {
                for (int i = 0; i < b1.Length; i++)
                {
                    //違う場合は、Falseを返す
                    if (b1[i] != b2[i])
                        return false;
                }
                //等しい場合、Trueを返す
                return true;
            }
            else
            {
                return false;
            }
        }

        //ハッシュ値を計算するとき、文字列から暗号化オブジェクトを得る
        private SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
        {
            //PasswordDeriveBytesでパスフレーズとソルトからバイト配列を生成する
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(
                password, salt, "SHA256", 1000);

            //RijndaelManagedオブジェクトを作成
            SymmetricAlgorithm sa = Rijndael.Create();

            //RijndaelManagedの共通鍵を
            //PasswordDeriveByteから生成する
            sa.KeySize = 256;
            sa.Key = pdb.GetBytes(32);
            // PKCS7 padding lets the plaintext length be any size. DecryptFile uses this same
            // method, so both sides agree on the padding.
            sa.Padding = PaddingMode.PKCS7;

            //暗号化オブジェクトを返す
            return sa;
        }

        //ファイルを暗号化して、保存する
        public void EncryptFile(string plainText, string outFile, string password)
        {
            // The length stored below is the UTF-8 byte count, not the character count, because
            // DecryptFile counts bytes.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(plainText);
            long plainTextSize = data.Length;

            //出力ファイルを開く
            FileStream outFst = System.IO.File.OpenWrite(outFile);

            int bytesRead = -1;
            int totalBytesWritten = 0;
            // A fresh random IV and salt on every call mean the same settings text encrypts
            // differently each time.
            byte[] iv = GenerateRandomBytes(16);
            byte[] salt = GenerateRandomBytes(16);
            //SymmetrirAlgorithmを作成
            SymmetricAlgorithm sa = CreateRijndael(password, salt);
            sa.IV = iv;
            //初期ベクタをファイルに書き込む
            outFst.Write(iv, 0, iv.Length);
            //ソルトをファイルに書き込む
            outFst.Write(salt, 0, salt.Length);

            //ハッシュ作成
            HashAlgorithm hash = SHA256.Create();
            //SHA256を作成する

            //CryptoStreamの作成
            //暗号化されたデータのためのストリーム
            using (CryptoStream outStream = new CryptoStream(
                outFst, sa.CreateEncryptor(),
                CryptoStreamMode.Write))
            {
                //ハッシュ作成の際のデータを作成するストリーム
                using (CryptoStream hashStream = new CryptoStream(Stream.Null,
                    hash, CryptoStreamMode.Write))
                {
                    //復号化した時のバイト数を得るためのストリーム

                    BinaryWriter encWriter = new BinaryWriter(outStream);
                    // BinaryWriter writes the long and the ulong as 8 bytes each, matching
                    // ReadInt64 and ReadUInt64 in DecryptFile.
                    encWriter.Write(plainTextSize);
                    encWriter.Write(FC_TAG);

                    //インプットファイルから、暗号化ストリームにバイトを読み込む
                    if (data.Length > 0)
                    {
                        bytesRead = data.Length;
                        outStream.Write(data, 0, bytesRead);
                        hashStream.Write(data, 0, bytesRead);
                        totalBytesWritten += bytesRead;
                    }

                    //ハッシュを閉じる
                    hashStream.Flush();
                    // Closing the hash stream finalises the digest, so hash.Hash can be read next.
                    // Its target is Stream.Null, so nothing else is written.
                    hashStream.Close();

                    //ハッシュ値を取得
                    byte[] docHash = hash.Hash;
                    //ファイルの最後にハッシュ値を書き込む
                    outStream.Write(docHash, 0, docHash.Length);
                    // FlushFinalBlock writes the last padded block. Closing the crypto stream then
                    // closes the file stream beneath it by default.
                    outStream.FlushFinalBlock();
                    
                    outStream.Flush();
                    outStream.Close();
                }
            }
        }

        //ランダムなデータを指定された数だけ作成して、返す
        private static byte[] GenerateRandomBytes(int count)
        {
            byte[] buffer = new byte[count];
            //乱数を作成
            rand.GetBytes(buffer);
            return buffer;
        }
        //----------Main Code Last----------

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {

            // Only the Enter key runs the password check. The logic matches button1_Click, so the
            // two must be changed together.
            if (e.KeyCode == Keys.Return)
            {
                // Once the miss count reaches the limit, every further entry is cleared without
                // being compared. With a limit of 20, the twenty-first entry is refused after
                // twenty misses.
                if (iMissCount >= iMaxCount)
                {
                    textBox1.Text = "";
                    textBox1.Focus();
                    return;
                }
                // Leading and trailing spaces are trimmed before comparing, and an empty entry
                // does not count as a miss.
                string password = textBox1.Text.Trim();
                if (password.Equals(""))
                {
                    textBox1.Focus();
                    return;
                }

                // The mode is chosen by the flags. When both are "1", either stored value is
                // accepted. When one is "1", only that value is accepted. When neither is,
                // set_password is compared.
                if (GlobalInfo.User_Password.Equals("1") && GlobalInfo.Admin_Password.Equals("1"))
                {
                    if (password.Equals(GlobalInfo.User_Password_Value) || password.Equals(GlobalInfo.Admin_Password_Value))
                    {
                        lblMessage.Text = "Loading...";
                        // Update repaints the label at once, so "Loading..." appears before the
                        // main form is built.
                        lblMessage.Update();
                        UsbStealthForm frm = new UsbStealthForm();
                        frm.Show();
                        // This form is hidden, not closed, so it stays alive while the main form
                        // is shown.
                        Hide();
                    }
                    else
                    {
                        lblMessage.Text = GlobalInfo.Msg001;
                        textBox1.Text = "";
                        textBox1.Focus();
                        iMissCount++;
                        // label1 shows the running miss count next to the OK button.
                        label1.Text = iMissCount.ToString();
                    }
                }
                else if (GlobalInfo.User_Password.Equals("1"))
                {
                    if (password.Equals(GlobalInfo.User_Password_Value))
                    {
                        lblMessage.Text = "Loading...";
                        lblMessage.Update();
                        UsbStealthForm frm = new UsbStealthForm();
                        frm.Show();
                        Hide();
                    }
                    else
                    {
                        lblMessage.Text = GlobalInfo.Msg001;
                        textBox1.Text = "";
                        textBox1.Focus();
                        iMissCount++;
                        label1.Text = iMissCount.ToString();
                    }
                }
                else if (GlobalInfo.Admin_Password.Equals("1"))
                {
                    if (password.Equals(GlobalInfo.Admin_Password_Value))
                    {
                        lblMessage.Text = "Loading...";
                        lblMessage.Update();
                        UsbStealthForm frm = new UsbStealthForm();
                        frm.Show();
                        Hide();
                    }
                    else
                    {
                        lblMessage.Text = GlobalInfo.Msg001;
                        textBox1.Text = "";
                        textBox1.Focus();
                        iMissCount++;
                        label1.Text = iMissCount.ToString();
                    }
                }
                else
                {
                    if (password.Equals(GlobalInfo.Set_password))
                    {
                        lblMessage.Text = "Loading...";
                        lblMessage.Update();
                        UsbStealthForm frm = new UsbStealthForm();
                        frm.Show();
                        Hide();
                    }
                    else
                    {
                        lblMessage.Text = GlobalInfo.Msg001;
                        textBox1.Text = "";
                        textBox1.Focus();
                        iMissCount++;
                       label1.Text = iMissCount.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same check as the Enter key in textBox1_KeyDown, including the lock at the miss
        /// limit, the skip on empty input and the same precedence of password modes.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (iMissCount >= iMaxCount)
            {
                textBox1.Text = "";
                textBox1.Focus();
                return;
            }
            string password = textBox1.Text.Trim();
            if (password.Equals(""))
            {
                textBox1.Focus();
                return;
            }
            // When both flags are "1", either the user or the admin value opens the main form. Any
            // other entry counts as one miss.
            if (GlobalInfo.User_Password.Equals("1") && GlobalInfo.Admin_Password.Equals("1"))
            {
                if (password.Equals(GlobalInfo.User_Password_Value) || password.Equals(GlobalInfo.Admin_Password_Value))
                {
                    lblMessage.Text = "Loading...";
                    lblMessage.Update();
                    UsbStealthForm frm = new UsbStealthForm();
                    frm.Show();
                    Hide();
                }
                else
                {
                    lblMessage.Text = GlobalInfo.Msg001;
                    textBox1.Text = "";
                    textBox1.Focus();
                    iMissCount++;
                    label1.Text = iMissCount.ToString();
                }
            }
            else if (GlobalInfo.User_Password.Equals("1"))
            {
                if (password.Equals(GlobalInfo.User_Password_Value))
                {
                    lblMessage.Text = "Loading...";
                    lblMessage.Update();
                    UsbStealthForm frm = new UsbStealthForm();
                    frm.Show();
                    Hide();
                }
                else
                {
                    lblMessage.Text = GlobalInfo.Msg001;
                    textBox1.Text = "";
                    textBox1.Focus();
                    iMissCount++;
                    label1.Text = iMissCount.ToString();
                }
            }
            else if (GlobalInfo.Admin_Password.Equals("1"))
            {
                if (password.Equals(GlobalInfo.Admin_Password_Value))
                {
                    lblMessage.Text = "Loading...";
                    lblMessage.Update();
                    UsbStealthForm frm = new UsbStealthForm();
                    frm.Show();
                    Hide();
                }
                else
                {
                    lblMessage.Text = GlobalInfo.Msg001;
                    textBox1.Text = "";
                    textBox1.Focus();
                    iMissCount++;
                    label1.Text = iMissCount.ToString();
                }
            }
            else
            {
                // When neither flag is "1", the entry must equal the set_password setting.
                // passwordForm_Load has already skipped this form when that setting is empty.
                if (password.Equals(GlobalInfo.Set_password))
                {
                    lblMessage.Text = "Loading...";
                    lblMessage.Update();
                    UsbStealthForm frm = new UsbStealthForm();
                    frm.Show();
                    Hide();
                }
                else
                {
                    lblMessage.Text = GlobalInfo.Msg001;
                    textBox1.Text = "";
                    textBox1.Focus();
                    iMissCount++;
                    label1.Text = iMissCount.ToString();
                }
            }
        }
    }
}
