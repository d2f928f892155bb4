/*
 * xUnit tests drive PasswordForm through reflection, calling its private handlers and reading its
 * private controls. Settings files are encrypted through the form's own EncryptFile with the key
 * "asdf" before each run. Tests share one settings path and the process-wide Application.OpenForms
 * list, so each begins by closing every form. The last test builds native stubs with gcc and runs
 * the built exe under mono.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UsbStealth.Tests
{
    public class PasswordFormTests
    {
        // the program's own place for the settings file: the drive's .cfg folder
        static readonly string CfgDir = AppDomain.CurrentDomain.BaseDirectory.Substring(0, 3) + ".cfg";
        static readonly string CfgPath = Path.Combine(CfgDir, "SetStealth.cfg");

        /// <summary>
        /// Reflection lookup; a renamed or public handler makes GetMethod return null and the
        /// Invoke throws.
        /// </summary>
        static object Call(PasswordForm form, string name, params object[] args)
        {
            return typeof(PasswordForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }

        /// <summary>
        /// Reads a private control field, such as textBox1 or label1, and casts it to the expected
        /// control type.
        /// </summary>
        static T Field<T>(PasswordForm form, string name)
        {
            return (T)typeof(PasswordForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// The old file is deleted first, so the new encrypted text replaces the file rather than
        /// being mixed with it.
        /// </summary>
        static void WriteCfg(string text)
        {
            Directory.CreateDirectory(CfgDir);
            File.Delete(CfgPath);
            new PasswordForm().EncryptFile(text, CfgPath, "asdf");
        }

        static UsbStealthForm MainForm()
        {
            return Application.OpenForms.OfType<UsbStealthForm>().FirstOrDefault();
        }

        static void CloseAll()
        {
            // ToArray copies the list first, because disposing a form removes it from OpenForms
            // while it is being enumerated.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
        }

        static PasswordForm Start()
        {
            CloseAll();
            var form = new PasswordForm();
            form.Show();
            return form;
        }

        static void Enter(PasswordForm form, string text)
        {
            Field<TextBox>(form, "textBox1").Text = text;
            // Simulates pressing Return in the password box, the second way to submit besides the
            // OK button.
            Call(form, "textBox1_KeyDown", null, new KeyEventArgs(Keys.Return));
        }

        static void Ok(PasswordForm form, string text)
        {
            Field<TextBox>(form, "textBox1").Text = text;
            Call(form, "button1_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void FirstStartWritesSettingsLabelsLoginAndOpensMainWindowWithoutPassword()
        {
            // With no settings file, startup must create one and open the main window with no
            // password prompt.
            if (File.Exists(CfgPath)) File.Delete(CfgPath);
            var form = Start();

            Assert.True(File.Exists(CfgPath));
            Assert.DoesNotContain("set_password", Encoding.UTF8.GetString(File.ReadAllBytes(CfgPath)));
            Assert.Equal("Login", form.Text);
            Assert.Equal("Password", Field<Label>(form, "lblPassword").Text);
            Assert.Equal("OK", Field<Button>(form, "button1").Text);
            var main = MainForm();
            Assert.NotNull(main);
            Assert.Equal("UsbStealth", main.Text);

            main.Close();
            Assert.Empty(Application.OpenForms.Cast<Form>());
        }

        [Fact]
        public void LoginCountsMissesOpensOnRightPasswordAndRefusesAfterLimit()
        {
            // password_Miss=3 sets the limit; label1 shows the miss count and msg001 the error
            // text.
            WriteCfg("set_password=secret\r\nuser_Password=0\r\nadmin_Password=0\r\npassword_Miss=3\r\nmsg001=Password Error\r\nform_main=UsbStealth\r\nappVer=1.0.0\r\n");
            var form = Start();
            Assert.Null(MainForm());

            // An empty entry is not counted: label1 stays empty.
            Enter(form, "");
            Assert.Equal("", Field<Label>(form, "label1").Text);
            Enter(form, "wrong");
            // One wrong entry by Return and one by OK give a count of "2", and each miss clears
            // the box.
            Ok(form, "wrong");
            Assert.Equal("2", Field<Label>(form, "label1").Text);
            Assert.Equal("", Field<TextBox>(form, "textBox1").Text);
            Assert.Equal("Password Error", Field<Label>(form, "lblMessage").Text);
            Assert.Null(MainForm());
            Enter(form, "secret");
            Assert.NotNull(MainForm());

            // A fresh form starts with no misses, so the right password opens the main window at
            // once.
            form = Start();
            Ok(form, "secret");
            Assert.NotNull(MainForm());

            form = Start();
            Enter(form, "wrong");
            Enter(form, "wrong");
            Ok(form, "wrong");
            // Three misses reach the limit of 3, after which even the right password, by either
            // route, opens nothing.
            Assert.Equal("3", Field<Label>(form, "label1").Text);
            Ok(form, "secret");
            Enter(form, "secret");
            Assert.Null(MainForm());
            CloseAll();
        }

        [Fact]
        public void OtherAppVerRewritesDefaults()
        {
            // Stored version 0.9.0 differs from 1.0.0, so the stored password and title are
            // replaced by defaults.
            WriteCfg("set_password=secret\r\nform_main=Old\r\nappVer=0.9.0\r\n");
            Start();

            Assert.Equal("1.0.0", GlobalInfo.AppVer);
            Assert.Equal("", GlobalInfo.Set_password);
            Assert.Equal("UsbStealth", MainForm().Text);
            CloseAll();
        }

        [Fact]
        public void SettingsFileDecryptsWholeAndTamperedToNothing()
        {
            // 500 folder names make the text long enough that decryption must return all of it,
            // not just a first part.
            string text = "set_password=secret\r\nset_exclude_file_and_filder=" + string.Join("|", Enumerable.Range(0, 500).Select(i => "Folder" + i)) + "\r\nappVer=1.0.0\r\n";
            WriteCfg(text);
            var form = new PasswordForm();
            Assert.Equal(text, (string)Call(form, "DecryptFile", CfgPath, "asdf"));

            byte[] data = File.ReadAllBytes(CfgPath);
            // Flipping one bit 20 bytes from the end must make DecryptFile return an empty string
            // instead of altered text.
            data[data.Length - 20] ^= 1;
            File.WriteAllBytes(CfgPath, data);
            Assert.Equal("", (string)Call(form, "DecryptFile", CfgPath, "asdf"));
            File.Delete(CfgPath);
        }

        [Fact]
        public void LauncherStartSwitchesWriteProtectionOff()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string stubs = Path.Combine(root, "stubs");
            Directory.CreateDirectory(Path.Combine(stubs, "bin"));
            Directory.CreateDirectory(CfgDir);
            // The stub library is built into the settings folder, and LD_LIBRARY_PATH below points
            // there so the launcher loads it.
            Process.Start("gcc", "-shared -fPIC -o " + CfgDir + "/UsbWriteProtect.dll " + stubs + "/UsbWriteProtect.c").WaitForExit();
            Process.Start("gcc", "-o " + stubs + "/bin/UsbStart " + stubs + "/UsbStart.c").WaitForExit();
            if (File.Exists(CfgPath)) File.Delete(CfgPath);

            var info = new ProcessStartInfo(stubs + "/bin/UsbStart", "mono " + root + "/src/bin/Release/net48/UsbStealth.exe")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = CfgDir;
            var stderr = new StringBuilder();
            var launcher = Process.Start(info);
            launcher.ErrorDataReceived += (s, e) => { lock (stderr) stderr.AppendLine(e.Data); };
            launcher.BeginErrorReadLine();
            try
            {
                // Polls up to 300 times at 100 ms, about 30 seconds, until the file exists and the
                // stub has written its message.
                for (int i = 0; i < 300 && !(File.Exists(CfgPath) && stderr.ToString().Contains("write protection off")); i++)
                    Thread.Sleep(100);
                Assert.Contains("write protection off", stderr.ToString());
                Assert.True(File.Exists(CfgPath));
            }
            finally
            {
                // pkill -P ends the launcher's children, so the mono process closes and
                // launcher.WaitForExit can return.
                Process.Start("pkill", "-P " + launcher.Id).WaitForExit();
                launcher.WaitForExit();
            }
        }
    }
}
