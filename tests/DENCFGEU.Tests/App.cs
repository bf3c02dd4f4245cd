using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DENCFGEU;
using Xunit;

namespace DENCFGEU.Tests
{
    /// <summary>
    /// Installs the shipped settings files where the program reads them: the data folder, and a program folder
    /// (relative to the working folder) with the host stand-in under the host names, linked as run.sh links it.
    /// The files it replaces in the data folder are put back as they were afterwards.
    /// </summary>
    public sealed class Installed : IDisposable
    {
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public static readonly string Xml = ALMEVIKUtils.DenNoSinDataFolder;
        public static readonly string Ini = Path.Combine(Xml, "DenSoundCtl.ini");
        public static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "run", "DALMEZA", "DEN", "EXE");
        private static readonly string[] Own = { "DENNOSIN.XML", "DENCFGEU.XML", "bakDENCFGEU.XML", "DenSoundCtl.ini" };
        private readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();

        public Installed()
        {
            Directory.CreateDirectory(Xml);
            foreach (string name in Own)
            {
                string path = Path.Combine(Xml, name);
                saved[name] = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            Reinstall();

            Directory.CreateDirectory(Path.Combine(Exe, "DEFAULT"));
            File.Copy(Path.Combine(Data, "EXE", "DEFAULT", "_DENCFGEU.XML"), Path.Combine(Exe, "DEFAULT", "_DENCFGEU.XML"), true);
            foreach (string name in new[] { "DENSYSCTL.EXE", "DENCOMEBACK.exe", "DENCFGSP.EXE" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostProgram.exe"), Path.Combine(Exe, name), true);
            }
            string run = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "run");
            Link("DALMEZA/DEN/EXE", Path.Combine(run, @"DALMEZA\DEN\EXE"));
            Link(".", Path.Combine(Exe, @"DALMEZA\DEN\EXE"));
            Link("DEFAULT/_DENCFGEU.XML", Path.Combine(Exe, @"DEFAULT\_DENCFGEU.XML"));
            Directory.SetCurrentDirectory(run);
        }

        /// <summary>The shipped system settings, DENCFGEU.XML and sound settings file, as the start step installs them.</summary>
        public static void Reinstall()
        {
            File.Copy(Path.Combine(Data, "XML", "DENNOSIN.XML"), Path.Combine(Xml, "DENNOSIN.XML"), true);
            File.Copy(Path.Combine(Data, "XML", "DENCFGEU.XML"), Path.Combine(Xml, "DENCFGEU.XML"), true);
            File.Copy(Path.Combine(Data, "XML", "DenSoundCtl.ini"), Ini, true);
        }

        private static void Link(string target, string link)
        {
            Process ln = Process.Start(new ProcessStartInfo("ln", "-sfn \"" + target + "\" \"" + link + "\"") { UseShellExecute = false });
            ln.WaitForExit();
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, byte[]> file in saved)
            {
                string path = Path.Combine(Xml, file.Key);
                if (file.Value == null)
                {
                    File.Delete(path);
                }
                else
                {
                    File.WriteAllBytes(path, file.Value);
                }
            }
        }
    }

    [CollectionDefinition("DENCFGEU")]
    public class DencfgeuCollection : ICollectionFixture<Installed>
    {
    }

    /// <summary>
    /// The settings program as Program.Main starts it (the settings singleton, then SettingAPForm shown),
    /// with the stand-ins' logs, its panel's buttons to click, and the host's switch to answer its boxes.
    /// </summary>
    public sealed class App : IDisposable
    {
        public readonly SettingAPForm Form;
        public readonly string HostLog = Path.GetTempFileName();
        public readonly string User32Log = Path.GetTempFileName();
        /// <summary>The text of each message box that came up, in order.</summary>
        public readonly List<string> Boxes = new List<string>();
        private readonly Queue<bool> answers = new Queue<bool>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private Form lastBox;
        private DialogResult? plainBoxAnswer;

        /// <param name="prepare">runs on the installed files before the settings are read</param>
        public App(Action prepare = null)
        {
            Installed.Reinstall();
            if (prepare != null)
            {
                prepare();
            }
            Environment.SetEnvironmentVariable("HOST_STUB_LOG", HostLog);
            Environment.SetEnvironmentVariable("USER32_STUB_LOG", User32Log);
            ConfigInfo.Instance.ResetSettings();
            Form = new SettingAPForm();
            Form.Show();
            Application.DoEvents();
            timer.Tick += Tick;
            timer.Start();
        }

        public ConfigInfo Config { get { return ConfigInfo.Instance; } }

        public ALMEVIKButtonPanel Panel { get { return (ALMEVIKButtonPanel)Field(Form, "almevikButtonPanelMain"); } }

        /// <summary>What the form shows in its upper panel.</summary>
        public Control Upper { get { return ((SplitContainer)Field(Form, "splitContainer1")).Panel1.Controls[0]; } }

        public static object Field(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null)
                {
                    return f.GetValue(owner);
                }
            }
            throw new MissingFieldException(name);
        }

        /// <summary>The cells of one column of the grid that the upper panel shows.</summary>
        public string[] Column(int index)
        {
            DataGridView grid = (DataGridView)Field(Upper, "dataGridView1");
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[index].Value).ToArray();
        }

        public int SelectedRow
        {
            get { return ((DataGridView)Field(Upper, "dataGridView1")).SelectedRows.Cast<DataGridViewRow>().Single().Index; }
        }

        public void Click(string text)
        {
            Panel.Controls.OfType<ALMEVIKButton>().First(b => b.Visible && b.Button.Text == text).Button.PerformClick();
            Application.DoEvents();
        }

        /// <summary>Answers the next message boxes as the switch user would: true is the first button (はい), false the second.</summary>
        public void Answer(params bool[] yes)
        {
            foreach (bool y in yes)
            {
                answers.Enqueue(y);
            }
        }

        /// <summary>Answers the next plain Windows Forms message box.</summary>
        public void AnswerPlainBox(DialogResult result)
        {
            plainBoxAnswer = result;
        }

        public void Host(ALMEVIKUtils.ALMEVIKGenericCommand command)
        {
            KEDAPControl ap = ALMEVIKUtils.GetApControl();
            Message m = Message.Create(ap.Handle, ALMEVIKUtils.almevikGenericMessage, new IntPtr((int)command), IntPtr.Zero);
            typeof(KEDAPControl).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ap, new object[] { m });
            Application.DoEvents();
        }

        private void Tick(object sender, EventArgs e)
        {
            Form plain = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (plain != null && plainBoxAnswer.HasValue)
            {
                Boxes.Add(plain.Text);
                plain.DialogResult = plainBoxAnswer.Value;
                plainBoxAnswer = null;
            }
            ALMEVIKMessageBox box = System.Windows.Forms.Application.OpenForms.OfType<ALMEVIKMessageBox>().FirstOrDefault(b => b.Visible);
            if (box == null || box == lastBox)
            {
                return;
            }
            lastBox = box;
            Boxes.Add(box.Description);
            if (answers.Count == 0)
            {
                box.Close();   // not expected: the test fails instead of waiting for ever
                return;
            }
            // Without a window manager the main form takes the activation back: select the box as its
            // activation does, then scan to the wanted button and decide.
            KEDAPControl ap = ALMEVIKUtils.GetApControl();
            ap.SelectForm(box);
            object wanted = Field(box, answers.Dequeue() ? "button1" : "button2");
            for (int i = 0; i < 4 && ap.GetActiveControl() != wanted; i++)
            {
                Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
            }
            Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
        }

        public static string[] Lines(string file)
        {
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        /// <summary>Waits for a started host stand-in to log its line.</summary>
        public bool Started(string line)
        {
            for (int i = 0; i < 100 && !Lines(HostLog).Any(l => l.Trim() == line); i++)
            {
                Thread.Sleep(100);
            }
            return Lines(HostLog).Any(l => l.Trim() == line);
        }

        public void Dispose()
        {
            timer.Stop();
            if (!Form.IsDisposed)
            {
                Form.flag_supportset = true;   // closes without the questions
                Form.Close();
            }
            Form.Dispose();
            Application.DoEvents();
            Environment.SetEnvironmentVariable("HOST_STUB_LOG", null);
            Environment.SetEnvironmentVariable("USER32_STUB_LOG", null);
            File.Delete(HostLog);
            File.Delete(User32Log);
        }
    }
}
